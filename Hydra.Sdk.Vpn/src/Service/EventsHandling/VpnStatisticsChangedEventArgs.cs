/*
 * Event arguments that carry the VpnStatistics given with a StatisticsChanged event.
 */
using System;

namespace Hydra.Sdk.Vpn.Service.EventsHandling
{
    public class VpnStatisticsChangedEventArgs : EventArgs
    {
        public VpnStatisticsChangedEventArgs(VpnStatistics statistics)
        {
            Statistics = statistics;
        }

        public VpnStatistics Statistics { get; }
    }
}
