/*
 * Drives a VPN session by running the hydra process alongside the in-process HydraServer, which
 * holds hydra's configuration and reports state and byte counts. Connect installs the executables,
 * starts the server, builds a configuration that carries the server's port, then launches
 * hydra.exe with that port as its argument. Server events set IsConnected and Statistics and are
 * raised again as Connected, StatisticsChanged and Disconnected. An "exiting" state or an explicit
 * call runs Disconnect, which stops the server and signals a named exit event, and kills hydra
 * only if signalling fails.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Hydra.Sdk.Common.IoC;
using Hydra.Sdk.Common.Logger;
using Hydra.Sdk.Vpn.Config;
using Hydra.Sdk.Vpn.HydraExecutable;
using Hydra.Sdk.Vpn.Server;
using Hydra.Sdk.Vpn.Service.ErrorHandling;
using Hydra.Sdk.Vpn.Service.EventsHandling;

namespace Hydra.Sdk.Vpn.Service
{
    internal class VpnClient : IHydraVpnClient, IVpnClient
    {
        private readonly HydraConfig hydraConfig;
        private readonly HydraExecutablesInstaller hydraExecutablesInstaller;
        private readonly HydraServer hydraServer;
        /// <summary>
        /// Kept between Connect and Disconnect so Disconnect can kill the process; set back to null
        /// after each disconnect.
        /// </summary>
        private Process hydraProcess;

        public VpnClient()
        {
            hydraExecutablesInstaller = HydraIoc.Container.Resolve<HydraExecutablesInstaller>();
            hydraConfig = HydraIoc.Container.Resolve<HydraConfig>();
            hydraServer = HydraIoc.Container.Resolve<HydraServer>();

            // Subscribing here means events from the shared server reach this client from
            // construction onward, before Connect is called.
            SubscribeToStatisticsChanged();
            SubscribeToStateChanged();
        }

        public event EventHandler<VpnConnectedEventArgs> Connected;

        public event EventHandler<VpnDisconnectedEventArgs> Disconnected;

        public event EventHandler<VpnStatisticsChangedEventArgs> StatisticsChanged;

        public bool IsConnected { get; private set; }

        public VpnStatistics Statistics { get; private set; }

        /// <summary>
        /// Returns once hydra.exe has started, not once the tunnel is up; IsConnected turns true
        /// only when the server reports a connected state. Any exception along the way is logged
        /// and returns null instead of being thrown.
        /// </summary>
        public async Task<ConnectionInfo> Connect(HydraConfigParams parameters)
        {
            HydraLogger.Trace($"Attempting to connect to {parameters.DestinationIp}:{(parameters.DestinationPort > 0 ? parameters.DestinationPort : 443)}");

            try
            {
                await hydraExecutablesInstaller.InstallExecutablesAsync().ConfigureAwait(false);
                hydraServer.Run();

                var port = hydraServer.Port;

                // Works on a copy, because ManagementPort is set here and GetHydraConfig appends
                // bypass entries to Patch; the caller's object stays unchanged.
                var settings = new HydraConfigParams(parameters);
                settings.ManagementPort = port;

                var config = hydraConfig.GetHydraConfig(settings);
                // The configuration is stored on the server before hydra is launched with the same
                // port as its argument.
                hydraServer.Configuration = config;

                var startInfo = new ProcessStartInfo
                {
                    FileName = hydraExecutablesInstaller.HydraExecutablePath,
                    Arguments = port.ToString(),
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    Verb = "runas"
                };

                hydraProcess = Process.Start(startInfo);
                // Asynchronous reads keep the redirected output and error pipes drained, so a full
                // pipe buffer cannot stall hydra.
                hydraProcess.BeginOutputReadLine();
                hydraProcess.BeginErrorReadLine();

                return new ConnectionInfo();
            }
            catch (Exception ex)
            {
                HydraLogger.Error("Exception while launching hydra", ex);
                return null;
            }
        }

        /// <summary>
        /// A convenience overload; the default constructor also fills in ReconnectOnWakeUp and
        /// ExitEventName.
        /// </summary>
        public Task<ConnectionInfo> Connect(string destination)
        {
            var settings = new HydraConfigParams {DestinationIp = destination, DestinationPort = 443};
            return Connect(settings);
        }

        public async Task Disconnect()
        {
            HydraLogger.Trace("Disconnect request");

            // Runs on a worker thread. IsConnected is cleared before the server stops, so anything
            // reading it sees the disconnected state at once.
            await Task.Factory.StartNew(() =>
            {
                IsConnected = false;
                hydraServer.Stop();

                // Hydra is killed only when the exit event cannot be opened or set and the process
                // is still running; a successful signal skips the kill.
                if (!SignalExitEvent())
                {
                    if (hydraProcess != null)
                    {
                        if (!hydraProcess.HasExited)
                        {
                            hydraProcess.Kill();
                        }
                    }
                }

                hydraProcess = null;

                // Raised on every disconnect with an empty VpnError, including disconnects that
                // hydra starts through the exiting state.
                Disconnected?.Invoke(this, new VpnDisconnectedEventArgs(new VpnError()));
            });
        }

        private void SubscribeToStateChanged()
        {
            hydraServer.StateChanged += async (sender, args) =>
            {
                // Matching ignores case, so both Connected and CONNECTED match. A null State
                // throws at this line, and any other string throws ArgumentOutOfRangeException
                // inside this async handler.
                switch (args.State.ToLowerInvariant())
                {
                    case "connected":
                        HydraLogger.Trace("Hydra VPN connected");
                        IsConnected = true;
                        Connected?.Invoke(this, new VpnConnectedEventArgs
                        {
                            Info = new ConnectionInfo()
                        });
                        break;
                    case "exiting":
                        HydraLogger.Trace("Hydra VPN disconnected");
                        // Sends an exit that hydra starts through the same teardown as an explicit
                        // Disconnect.
                        await Disconnect();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("State", args.State);
                }
            };
        }

        private void SubscribeToStatisticsChanged()
        {
            hydraServer.BytesCountChanged += (sender, args) =>
            {
                // BytesOut maps to BytesSent and BytesIn to BytesReceived; subscribers get a
                // separate instance from the one stored in Statistics.
                Statistics = new VpnStatistics
                {
                    BytesSent = args.BytesOut,
                    BytesReceived = args.BytesIn
                };

                StatisticsChanged?.Invoke(this, new VpnStatisticsChangedEventArgs(
                    new VpnStatistics
                    {
                        BytesSent = args.BytesOut,
                        BytesReceived = args.BytesIn
                    }));
            };
        }

        private static bool SignalExitEvent()
        {
            // Uses the same provider whose name the default HydraConfigParams constructor writes
            // into the configuration.
            var exitEventNameProvider = HydraIoc.Container.Resolve<Common.Provider.IExitEventNameProvider>();
            try
            {
                using (var eventWaitHandle = EventWaitHandle.OpenExisting(exitEventNameProvider.ExitEventName))
                {
                    return eventWaitHandle.Set();
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
