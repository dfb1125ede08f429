/*
 * Event data for Connected; VpnClient sets Info to a new, empty ConnectionInfo.
 */
using System;

namespace Hydra.Sdk.Vpn.Service.EventsHandling
{
    public class VpnConnectedEventArgs : EventArgs
    {
        public ConnectionInfo Info { get; set; }
    }
}
