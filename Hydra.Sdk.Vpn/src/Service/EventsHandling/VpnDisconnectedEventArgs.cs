/*
 * Event data for Disconnected; the error is fixed at construction, and VpnClient passes an empty
 * VpnError.
 */
using System;
using Hydra.Sdk.Vpn.Service.ErrorHandling;

namespace Hydra.Sdk.Vpn.Service.EventsHandling
{
    public class VpnDisconnectedEventArgs : EventArgs
    {
        public VpnDisconnectedEventArgs(VpnError error)
        {
            Error = error;
        }

        public VpnError Error { get; }
    }
}
