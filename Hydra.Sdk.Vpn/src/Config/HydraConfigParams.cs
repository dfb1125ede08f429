/*
 * Carries the values that fill the hydra configuration template. The default constructor sets port
 * 443, turns on reconnect on wake-up and takes the exit event name from the registered provider.
 * The copy constructor lets Connect mutate Patch and ManagementPort without touching the caller's
 * object.
 */
using System.Collections.Generic;
using Hydra.Sdk.Common.IoC;
using Hydra.Sdk.Common.Provider;

namespace Hydra.Sdk.Vpn.Config
{
    public class HydraConfigParams
    {
        public HydraConfigParams()
        {
            DestinationPort = 443;
            ReconnectOnWakeUp = true;
            var exitEventNameProvider = HydraIoc.Container.Resolve<IExitEventNameProvider>();
            ExitEventName = exitEventNameProvider.ExitEventName;
        }

        public HydraConfigParams(HydraConfigParams configuration)
        {
            Channel = configuration.Channel;
            ConnectionString = configuration.ConnectionString;
            DestinationIp = configuration.DestinationIp;
            DestinationPort = configuration.DestinationPort;

            ExitEventName = configuration.ExitEventName;
            ManagementPort = configuration.ManagementPort;

            Patch = configuration.Patch;
            UserHash = configuration.UserHash;
            Version = configuration.Version;

            // A fresh list, so edits to the copy's domains don't reach the original; null stays
            // null.
            BypassDomains = configuration.BypassDomains == null ? null : new List<string>(configuration.BypassDomains);
            ReconnectOnWakeUp = configuration.ReconnectOnWakeUp;
        }

        public string Channel { get; set; }

        public string ConnectionString { get; set; }

        public string DestinationIp { get; set; }

        public int DestinationPort { get; set; }

        internal string ExitEventName { get; set; }

        /// <summary>
        /// Set by VpnClient.Connect to the port of the running HydraServer, not by callers.
        /// </summary>
        internal int ManagementPort { get; set; }

        public string Patch { get; set; }

        public string UserHash { get; set; }

        public string Version { get; set; }

        public IEnumerable<string> BypassDomains { get; set; }

        public bool ReconnectOnWakeUp { get; set; }
    }
}
