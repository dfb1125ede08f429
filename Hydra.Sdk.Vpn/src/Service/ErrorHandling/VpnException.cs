/*
 * An exception wrapping a VpnError; no message is passed to the base class.
 */
using System;

namespace Hydra.Sdk.Vpn.Service.ErrorHandling
{
    public class VpnException : Exception
    {
        public VpnException(VpnError error)
        {
            Error = error;
        }

        public VpnError Error { get; }
    }
}
