/*
 * Event data holding the received (BytesIn) and sent (BytesOut) byte counts, which VpnClient maps
 * into its statistics.
 */
using System;

namespace Hydra.Sdk.Vpn.Server
{
    public class BytesCountChangedEventArgs : EventArgs
    {
        public BytesCountChangedEventArgs(long bytesIn, long bytesOut)
        {
            BytesIn = bytesIn;
            BytesOut = bytesOut;
        }

        public long BytesIn { get; set; }

        public long BytesOut { get; set; }
    }
}
