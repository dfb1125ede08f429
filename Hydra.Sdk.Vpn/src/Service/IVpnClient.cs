/*
 * The VPN client contract: connect by parameters or by destination, disconnect, read IsConnected
 * and Statistics, and subscribe to the connected, disconnected and statistics events.
 */
using System;
using System.Threading.Tasks;
using Hydra.Sdk.Vpn.Config;
using Hydra.Sdk.Vpn.Service.EventsHandling;

namespace Hydra.Sdk.Vpn.Service
{
    public interface IVpnClient
    {
        event EventHandler<VpnConnectedEventArgs> Connected;

        event EventHandler<VpnDisconnectedEventArgs> Disconnected;

        event EventHandler<VpnStatisticsChangedEventArgs> StatisticsChanged;

        bool IsConnected { get; }

        VpnStatistics Statistics { get; }

        Task<ConnectionInfo> Connect(HydraConfigParams parameters);

        Task<ConnectionInfo> Connect(string destination);

        Task Disconnect();
    }
}
