/*
 * Byte totals of a connection, one for sent and one for received.
 */
namespace Hydra.Sdk.Vpn.Service
{
    public class VpnStatistics
    {
        public long BytesSent { get; set; }

        public long BytesReceived { get; set; }
    }
}
