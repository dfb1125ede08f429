/*
 * Adds seven editable text properties for a rule on top of RuleData, apparently for use in a
 * dialog. Each property reads from its own private string field. Each setter hands the new value
 * to the Set helper along with a reference to that field and an expression naming the property. No
 * property depends on another, so they can be assigned in any order.
 */
namespace BridaRex.Models.Dialogs
{
    using System;
    using BridaRex.Models.Common.Firewall;

    public class RuleDataEx : RuleData
    {
        public bool updating = false;

        public String PathText
        {
            get { return pathText; }
            set
            {
                // Set receives the backing field by reference, so it is the call that stores the
                // value. The other six setters repeat this pattern, each with its own field and
                // property expression.
                Set(() => PathText, ref pathText, value);
            }
        }

        public String ActionText
        {
            get { return actionText; }
            set
            {
                Set(() => ActionText, ref actionText, value);
            }
        }

        public String ZoneText
        {
            get { return zoneText; }
            set
            {
                Set(() => ZoneText, ref zoneText, value);
            }
        }

        public String ProtocolText
        {
            get { return protocolText; }
            set
            {
                Set(() => ProtocolText, ref protocolText, value);
            }
        }

        public String PortsSourceText
        {
            get { return portsSourceText; }
            set
            {
                Set(() => PortsSourceText, ref portsSourceText, value);
            }
        }

        public String PortsDestText
        {
            get { return portsDestText; }
            set
            {
                Set(() => PortsDestText, ref portsDestText, value);
            }
        }

        public String AddressesText
        {
            get { return addressesText; }
            set
            {
                Set(() => AddressesText, ref addressesText, value);
            }
        }

        /// <summary>
        /// The fields start as empty strings rather than null, so each getter returns an empty
        /// string until its setter first runs.
        /// </summary>
        private string pathText = string.Empty;
        private string actionText = string.Empty;
        private string zoneText = string.Empty;
        private string protocolText = string.Empty;
        private string portsSourceText = string.Empty;
        private string portsDestText = string.Empty;
        private string addressesText = string.Empty;
    }
}
