/*
 * Holds one firewall rule as bindable properties, each setter going through the base class Set
 * method. SaveData writes the fields to a COM firewall object obtained from the console proxy. It
 * opens an existing rule by Guid or creates one and records its GUID, then calls the rule's
 * setters in a chain that stops at the first failing HRESULT, and finally hands the rule back with
 * SetNewRule. CompareTo orders rules by descending Priority. Clone copies every field and gives
 * the copy its own ICMP id list.
 */
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Utils;
using System;
using System.Collections.Generic;

namespace BridaRex.Models.Common.Firewall
{
    public class RuleData : ModelBase, System.IComparable
    {

        public bool IsFabric
        {
            get { return isFabric; }
            set { Set(() => IsFabric, ref isFabric, value); }
        }

        private bool isFabric = false;

        public string Descript
        {
            get { return descript; }
            set { Set(() => Descript, ref descript, value); }
        }

        public string Guid
        {
            get { return guid; }
            set { Set(() => Guid, ref guid, value); }
        }

        public uint Priority
        {
            get { return priority; }
            set { Set(() => Priority, ref priority, value); }
        }

        public int Action
        {
            get { return action; }
            set { Set(() => Action, ref action, value); }
        }

        public int Direction
        {
            get { return direction; }
            set { Set(() => Direction, ref direction, value); }
        }

        public int PathType
        {
            get { return pathType; }
            set { Set(() => PathType, ref pathType, value); }
        }

        public string Path
        {
            get { return path; }
            set { Set(() => Path, ref path, value); }
        }

        public string SourceIp
        {
            get { return sourceIp; }
            set { Set(() => SourceIp, ref sourceIp, value); }
        }

        public string DestinyIp
        {
            get { return destinyIp; }
            set { Set(() => DestinyIp, ref destinyIp, value); }
        }

        public string SourceMac
        {
            get { return sourceMac; }
            set { Set(() => SourceMac, ref sourceMac, value); }
        }

        public string DestinyMac
        {
            get { return destinyMac; }
            set { Set(() => DestinyMac, ref destinyMac, value); }
        }

        public int ZoneFlags
        {
            get { return zoneFlags; }
            set { Set(() => ZoneFlags, ref zoneFlags, value); }
        }

        public int ProtocolFlags
        {
            get { return protocolFlags; }
            set { Set(() => ProtocolFlags, ref protocolFlags, value); }
        }

        /// <summary>
        /// ICMP ids are sent to the rule only when ProtocolFlags is 1 and the list is not empty.
        /// </summary>
        public FastObservableCollection<int> ListICMPSelectedIds
        {
            get { return listICMPSelectedIds; }
            set { Set(() => ListICMPSelectedIds, ref listICMPSelectedIds, value); }
        }

        public string DestinyPort
        {
            get { return destinyPort; }
            set { Set(() => DestinyPort, ref destinyPort, value); }
        }

        /// <summary>
        /// Computed from destinyPort alone, with no backing field: a null or zero-length port
        /// string both mean every destination port.
        /// </summary>
        public bool allDestinyPorts
        {
            get { return (destinyPort == null || destinyPort.Length == 0); }
        }

        public string SourcePort
        {
            get { return sourcePort; }
            set { Set(() => SourcePort, ref sourcePort, value); }
        }

        /// <summary>
        /// Same rule as allDestinyPorts, applied to sourcePort.
        /// </summary>
        public bool allSourcePorts
        {
            get { return (sourcePort == null || sourcePort.Length == 0); }
        }

        private uint priority;
        private int action;
        private int pathType;
        private string sourceIp;
        private string destinyIp;
        private string sourceMac;
        private string destinyMac;
        private int zoneFlags;
        private string destinyPort;
        private string sourcePort;

        /// <summary>
        /// An empty guid makes SaveData create a new rule instead of updating an existing one.
        /// </summary>
        private string descript = "";
        private string guid = "";

        /// <summary>
        /// Starting values for a new rule; Clone overwrites them with the source's values.
        /// </summary>
        private int direction = 1;
        private string path = "";
        private int protocolFlags = 6;
        private FastObservableCollection<int> listICMPSelectedIds = new FastObservableCollection<int>();

        /// <summary>
        /// Compares the other rule's priority against this one, the reverse of the usual order, so
        /// sorting puts higher priorities first. For example, this = 5 and other = 10 gives
        /// 10.CompareTo(5) = 1, so this rule sorts after the other. A null or non-RuleData argument
        /// also returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            RuleData a = obj as RuleData;
            if (a != null)
            {
                return a.Priority.CompareTo(this.Priority);
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns true only when the firewall object is found, every chained setter succeeds and
        /// SetNewRule succeeds. In every other case it returns false, with nothing thrown, because
        /// each COM call goes through CallMethod.
        /// </summary>
        public bool SaveData()
        {
            bool blRetorno = false;
            var proxy = NDKProxy.getInstance("PSUAConsole.dat");
            var objFirewall = proxy.getObject("PSCCGUIUtils.Firewall") as PSCCGUIUtilsLib.ICCGUIFirewall;

            if (objFirewall != null)
            {
                PSCCGUIUtilsLib.ICCGUIRule objRule = null;
                int hr = COMUtils.S_OK;
                // A non-empty Guid selects update. An empty one selects insert.
                if (Guid.Length > 0)
                {
                    //Update rule.
                    hr = COMUtils.CallMethod(() => { objRule = objFirewall.GetRule(Guid) as PSCCGUIUtilsLib.ICCGUIRule; });
                }
                else
                {
                    //Insert rule.
                    hr = COMUtils.CallMethod(() => { objRule = objFirewall.CreateNewRule() as PSCCGUIUtilsLib.ICCGUIRule; });
                    // Storing the new GUID means a later SaveData on this object takes the update
                    // branch. This call's HRESULT is not checked. If CreateNewRule returned
                    // nothing, the lambda's exception becomes a discarded HRESULT.
                    COMUtils.CallMethod(() => { Guid = objRule.GetGUID() as string; });
                }

                // From here each setter runs only while hr is non-negative. The first failure
                // skips all later setters and SetNewRule, so the method returns false.
                if (COMUtils.SUCCEEDED(hr) && objRule != null)
                {
                    //Set values.
                    hr = COMUtils.CallMethod(() => { objRule.SetDescript(Descript); });
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetPriority(Priority); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetAction(Action); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetIPDestiny(DestinyIp); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetIPSource(SourceIp); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetMACDestiny(DestinyMac); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetMACSource(SourceMac); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetPortDestiny(DestinyPort); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetPortSource(SourcePort); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetZone(ZoneFlags); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetProtocolType(Convert.ToUInt32(ProtocolFlags)); });
                        // Protocol value 1 sends the ICMP list. Any other value clears the ICMP
                        // values with null.
                        if (ProtocolFlags == 1)
                        {
                            INDKList listICMP = proxy.getObject("Ndk.List") as INDKList;

                            // If the list object is missing or no ids are selected, SetICMPValues
                            // is skipped and hr keeps the SetProtocolType result.
                            if (listICMP != null && ListICMPSelectedIds.Count > 0)
                            {
                                foreach (int item in ListICMPSelectedIds)
                                {
                                    // Results of individual Add calls are ignored. Only
                                    // SetICMPValues decides hr.
                                    COMUtils.CallMethod(() => { listICMP.Add(item); });
                                }

                                hr = COMUtils.CallMethod(() => { objRule.SetICMPValues(listICMP); });
                            }
                        }
                        else
                        {
                            hr = COMUtils.CallMethod(() => { objRule.SetICMPValues(null); });
                        }
                    }
                    // Runs whatever hr holds, and its HRESULT is discarded, so it never changes
                    // the chain's outcome.
                    COMUtils.CallMethod(() => { objRule.SetProtocolType(Convert.ToUInt32(ProtocolFlags)); });
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetDirection(Direction); });
                    }
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetPathType(PathType); });
                    }
                    // Path is sent only when PathType is not 1. Otherwise the rule's path is left
                    // as the rule object has it.
                    if (COMUtils.SUCCEEDED(hr) && 1 != PathType)
                    {
                        hr = COMUtils.CallMethod(() => { objRule.SetPath(Path); });
                    }

                    //That's all.
                    if (COMUtils.SUCCEEDED(hr) && COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { object rule = objRule; objFirewall.SetNewRule(ref rule); })))
                    {
                        // Reached only when the chain and SetNewRule both return non-negative
                        // HRESULTs. SetNewRule receives the rule through a ref object variable.
                        blRetorno = true;
                    }
                }
            }

            return blRetorno;
        }

        /// <summary>
        /// Copies the backing fields directly instead of going through the property setters. The
        /// ICMP ids are copied through an array into the clone's own collection, so later changes
        /// to one list do not touch the other.
        /// </summary>
        public RuleData Clone()
        {
            var objRetorno = new RuleData();

            objRetorno.action = action;
            objRetorno.descript = descript;
            objRetorno.direction = direction;
            objRetorno.sourcePort = sourcePort;
            objRetorno.destinyIp = destinyIp;
            objRetorno.destinyMac = destinyMac;
            objRetorno.destinyPort = destinyPort;
            objRetorno.guid = guid;
            objRetorno.isFabric = isFabric;
            objRetorno.path = path;
            objRetorno.pathType = pathType;
            objRetorno.priority = priority;
            objRetorno.protocolFlags = protocolFlags;
            objRetorno.sourceIp = sourceIp;
            objRetorno.sourceMac = sourceMac;
            objRetorno.zoneFlags = zoneFlags;

            var array = new Int32[listICMPSelectedIds.Count];
            listICMPSelectedIds.CopyTo(array, 0);
            objRetorno.listICMPSelectedIds.SetItems(new List<int>(array));

            return objRetorno;
        }
    }
}
