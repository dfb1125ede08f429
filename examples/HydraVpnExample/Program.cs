// Example host for Hydra.Sdk.Vpn: bootstraps it, connects through the stand-in VPN engine, prints the events and
// statistics, disconnects, then shows a Connect whose engine cannot start.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Hydra.Sdk.Common.IoC;
using Hydra.Sdk.Common.Provider;
using Hydra.Sdk.Vpn.Config;
using Hydra.Sdk.Vpn.IoC;
using Hydra.Sdk.Vpn.Service;

namespace HydraVpnExample
{
    /// <summary>
    /// Implements both provider interfaces with constant values. Each registration below creates
    /// its own instance, and they all behave the same.
    /// </summary>
    internal class Providers : IExitEventNameProvider, IBackendConfigurationProvider
    {
        public string ExitEventName => "HydraVpnExampleExit";

        public string CarrierId => "example";
    }

    internal static class Program
    {
        private static async Task<int> Main()
        {
            Trace.Listeners.Add(new ConsoleTraceListener()); // shows the SDK's log lines
            // Bootstrap runs first, and both providers are registered before IVpnClient is
            // resolved.
            new HydraVpnBootstrapper().Bootstrap();
            HydraIoc.Container.RegisterSingleton<IExitEventNameProvider>(() => new Providers());
            HydraIoc.Container.RegisterSingleton<IBackendConfigurationProvider>(() => new Providers());

            var client = HydraIoc.Container.Resolve<IVpnClient>();
            // Each TaskCompletionSource turns an event into an awaitable task. TrySetResult lets
            // StatisticsChanged fire repeatedly without throwing.
            var connected = new TaskCompletionSource<bool>();
            var statistics = new TaskCompletionSource<bool>();
            var disconnected = new TaskCompletionSource<bool>();
            client.Connected += (s, e) =>
            {
                Console.WriteLine("Connected");
                connected.TrySetResult(true);
            };
            client.StatisticsChanged += (s, e) =>
            {
                Console.WriteLine($"Statistics: {e.Statistics.BytesReceived} bytes received, {e.Statistics.BytesSent} bytes sent");
                statistics.TrySetResult(true);
            };
            client.Disconnected += (s, e) =>
            {
                Console.WriteLine($"Disconnected (error category {e.Error.Category}, code {e.Error.Code})");
                disconnected.TrySetResult(true);
            };

            var parameters = new HydraConfigParams
            {
                DestinationIp = "127.0.0.1",
                DestinationPort = 8443,
                UserHash = "example-user-hash",
                BypassDomains = new[] { "intranet.example.test", "printer.example.test" }
            };
            // This program reads a null result as the engine not starting.
            var info = await client.Connect(parameters);
            Console.WriteLine(info != null ? "Connect: engine started" : "Connect: engine did not start");
            // Short-circuits: it returns 1 when there is no info, or when Connected or the first
            // statistics event does not arrive within 15 seconds.
            if (info == null || !await Within(connected.Task) || !await Within(statistics.Task))
            {
                return 1;
            }
            await Task.Delay(1200); // the engine reports its byte counts every half second
            Console.WriteLine($"IsConnected: {client.IsConnected}, statistics: {client.Statistics.BytesReceived} in, {client.Statistics.BytesSent} out");

            await client.Disconnect();
            // The result of Within is ignored here, so the program goes on even if no Disconnected
            // event arrives in time.
            await Within(disconnected.Task);
            Console.WriteLine($"After Disconnect: IsConnected {client.IsConnected}");

            // the engine file is held open by someone else, so the engine cannot be installed and started
            var enginePath = Path.Combine(Path.GetTempPath(), "Hydra_example", "hydra.exe");
            // FileShare.None holds the file exclusively for the duration of the second Connect;
            // File.Open throws if no file exists at that path.
            using (File.Open(enginePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                info = await client.Connect(parameters);
            }
            Console.WriteLine(info != null ? "Connect with a locked engine file: started" : "Connect with a locked engine file: failed, no connection");
            // Success here means the failure was observed: the exit code is 0 only when the
            // Connect with the locked file returned null.
            return info == null ? 0 : 1;
        }

        private static async Task<bool> Within(Task task)
        {
            // WhenAny returns whichever task finishes first, so the result is true only if task
            // finishes, including by faulting, within 15 seconds. The delay is not cancelled, and
            // a late task keeps running.
            return await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(15))) == task;
        }
    }
}
