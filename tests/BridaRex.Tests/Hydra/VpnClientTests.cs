using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Hydra.Sdk.Common.IoC;
using Hydra.Sdk.Common.Provider;
using Hydra.Sdk.Vpn.Config;
using Hydra.Sdk.Vpn.IoC;
using Hydra.Sdk.Vpn.Server;
using Hydra.Sdk.Vpn.Service;
using Hydra.Sdk.Vpn.Service.ErrorHandling;
using Hydra.Sdk.Vpn.Service.EventsHandling;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BridaRex.Tests.Hydra
{
    // VpnClient as HydraVpnBootstrapper wires it, running the stand-in engine (stubs/HydraEngine) in its own folder.
    public class VpnClientTests : IExitEventNameProvider, IBackendConfigurationProvider, IDisposable
    {
        private readonly IVpnClient client;
        /// <summary>
        /// Folder the client installs hydra.exe and afvpn.dll into, as the tests below read it; it
        /// is per instance because it is built from CarrierId.
        /// </summary>
        private readonly string engineFolder;

        public VpnClientTests()
        {
            // A new GUID in N format (32 hex digits, no dashes) makes the carrier id, and so the
            // engine folder, unique to each test instance.
            CarrierId = "tests-" + Guid.NewGuid().ToString("N");
            engineFolder = Path.Combine(Path.GetTempPath(), "Hydra_" + CarrierId);
            new HydraVpnBootstrapper().Bootstrap();
            // Both providers are registered after Bootstrap and before Resolve, so the client
            // resolved below can be given this instance for the exit event name and carrier id.
            HydraIoc.Container.RegisterSingleton<IExitEventNameProvider>(() => this);
            HydraIoc.Container.RegisterSingleton<IBackendConfigurationProvider>(() => this);
            client = HydraIoc.Container.Resolve<IVpnClient>();
        }

        /// <summary>
        /// The config test expects exactly this name under exit-event.
        /// </summary>
        public string ExitEventName => "HydraTestsExit";

        public string CarrierId { get; }

        public void Dispose()
        {
            // Runs even for tests that already disconnected; Wait blocks because Dispose is
            // synchronous, and the folder is removed only after the engine has been told to stop.
            client.Disconnect().Wait();
            if (Directory.Exists(engineFolder))
            {
                Directory.Delete(engineFolder, true);
            }
        }

        [Fact]
        public async Task ConnectRaisesConnectedAndFillsStatistics()
        {
            var connected = new TaskCompletionSource<VpnConnectedEventArgs>();
            var statistics = new TaskCompletionSource<VpnStatisticsChangedEventArgs>();
            // TrySetResult lets an event fire more than once without throwing; only the first
            // payload is kept.
            client.Connected += (s, e) => connected.TrySetResult(e);
            client.StatisticsChanged += (s, e) => statistics.TrySetResult(e);

            // Connect also accepts a bare address; a non-null result means success, as the null
            // case further down shows for failure.
            Assert.NotNull(await client.Connect("127.0.0.1"));

            Assert.NotNull((await Within(connected.Task)).Info);
            // StatisticsChanged must report received bytes, and after it the client's own
            // Statistics must already show sent bytes.
            Assert.True((await Within(statistics.Task)).Statistics.BytesReceived > 0);
            Assert.True(client.IsConnected);
            Assert.True(client.Statistics.BytesSent > 0);
        }

        [Fact]
        public async Task DisconnectRaisesDisconnected()
        {
            var connected = new TaskCompletionSource<bool>();
            var disconnected = new TaskCompletionSource<VpnDisconnectedEventArgs>();
            client.Connected += (s, e) => connected.TrySetResult(true);
            client.Disconnected += (s, e) => disconnected.TrySetResult(e);
            await client.Connect(Parameters());
            await Within(connected.Task);

            await client.Disconnect();

            // A disconnect the caller asked for reports error category None.
            Assert.Equal(VpnErrorCategory.None, (await Within(disconnected.Task)).Error.Category);
            Assert.False(client.IsConnected);
        }

        [Fact]
        public async Task DisconnectAfterTheEngineHasGoneRaisesDisconnectedAndConnectWorksAgain()
        {
            var connected = new TaskCompletionSource<bool>();
            var disconnected = new TaskCompletionSource<bool>();
            client.Connected += (s, e) => connected.TrySetResult(true);
            client.Disconnected += (s, e) => disconnected.TrySetResult(true);
            await client.Connect(Parameters());
            await Within(connected.Task);
            // The private hydraProcess field is read by reflection so the engine process can be
            // killed from outside the client.
            var engine = (Process)client.GetType().GetField("hydraProcess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            engine.Kill();
            engine.WaitForExit();
            await Task.Delay(500); // lets the server see the engine's connection close

            // Disconnect must still raise Disconnected when the process is already gone, and must
            // leave the client able to connect again.
            await client.Disconnect();

            await Within(disconnected.Task);
            Assert.NotNull(await client.Connect(Parameters()));
        }

        [Fact]
        public async Task ConfigTemplateGetsEveryPlaceholderAndOneBypassRulePerDomain()
        {
            await client.Connect(Parameters());

            var server = HydraIoc.Container.Resolve<HydraServer>();
            // No $template marker may remain once every placeholder has been filled.
            Assert.DoesNotContain("$template", server.Configuration);
            var config = JObject.Parse(server.Configuration);
            var transport = config["modules"]["transport"];
            Assert.Equal("127.0.0.1", (string)transport["server"]["address"]);
            Assert.Equal(8443, (int)transport["server"]["port"]);
            Assert.Equal("auth", (string)transport["auth"]);
            Assert.Equal("user-hash", (string)transport["user-hash"]);
            // The management port written into the config must equal the port the server reports.
            Assert.Equal(server.Port, (int)config["modules"]["management"]["port"]);
            Assert.Equal("HydraTestsExit", (string)config["exit-event"]);
            Assert.Equal("channel", (string)config["channel"]);
            Assert.Equal("1.0", (string)config["version"]);
            var rules = config["modules"]["viper"]["dns-proxy"]["proxy-rules"];
            // One proxy rule per bypass domain, in the order given by Parameters.
            Assert.Equal(new[] { "a.test", "b.test" }, rules.Select(r => (string)r["FQDN"]));
            Assert.All(rules, r => Assert.Equal("bypass", (string)r["type"]));
        }

        [Fact]
        public async Task ASecondConnectWithTheSameParametersGetsTheSameBypassRules()
        {
            var parameters = Parameters();
            var server = HydraIoc.Container.Resolve<HydraServer>();
            await client.Connect(parameters);
            // The dns-proxy section is compared as text, so a repeated connect must neither
            // duplicate nor reorder the rules.
            string first = JObject.Parse(server.Configuration)["modules"]["viper"]["dns-proxy"].ToString();
            await client.Disconnect();

            await client.Connect(parameters);

            Assert.Equal(first, JObject.Parse(server.Configuration)["modules"]["viper"]["dns-proxy"].ToString());
        }

        [Fact]
        public async Task ExecutablesWhoseHashMatchesAreNotRewritten()
        {
            await client.Connect(Parameters());
            await client.Disconnect();
            var engine = Path.Combine(engineFolder, "hydra.exe");
            var driver = Path.Combine(engineFolder, "afvpn.dll");
            // A fixed past timestamp on hydra.exe shows afterwards whether the file was written
            // again.
            var written = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(engine, written);
            // The driver gets different content so its hash no longer matches.
            File.WriteAllText(driver, "changed");

            // hydra.exe stays open with FileShare.Read, so any write to it would fail; Connect
            // must still succeed because its hash is unchanged.
            using (File.Open(engine, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.NotNull(await client.Connect(Parameters()));
            }

            Assert.Equal(written, File.GetLastWriteTimeUtc(engine));
            // The mismatched driver is written again, back to the zero-length afvpn.dll that the
            // client installs in this setup.
            Assert.Equal(0, new FileInfo(driver).Length);
        }

        [Fact]
        public async Task ConnectReturnsNullWhenTheEngineCannotBeInstalled()
        {
            await client.Connect(Parameters());
            await client.Disconnect();

            // FileShare.None locks hydra.exe against the client, and Connect must then return
            // null.
            using (File.Open(Path.Combine(engineFolder, "hydra.exe"), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.Null(await client.Connect(Parameters()));
            }
        }

        /// <summary>
        /// Holds the values the config test checks field by field: address, port 8443, auth string,
        /// user hash, channel, version and two bypass domains.
        /// </summary>
        private static HydraConfigParams Parameters()
        {
            return new HydraConfigParams
            {
                DestinationIp = "127.0.0.1",
                DestinationPort = 8443,
                ConnectionString = "auth",
                UserHash = "user-hash",
                Channel = "channel",
                Version = "1.0",
                BypassDomains = new[] { "a.test", "b.test" }
            };
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            // Races the task against a 15-second delay: if the delay finishes first, Assert.Same
            // fails the test instead of letting it hang; otherwise the task's result is returned.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(15))));
            return await task;
        }
    }
}
