/*
 * Tests drive VELROBEX.VPNManager through a VpnHost and pass Recorder objects wherever the manager
 * expects a callback, then read back, in order, what each callback received. A Recorder registered
 * with AddStatusConnectionChange collects the status codes the manager sends, so the tests can
 * check their sequence. Some tests reach private members by reflection, either to raise an SDK
 * state change directly or to call SDKUnifiedCall with a scripted SDK call. Each test disposes its
 * host on exit.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BridaRex.Utils;
using NdkCoreApiLib;
using NdkHost;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Core.Model.EventArgs;
using UnifiedSDK.Service;
using VELROBEX;
using Xunit;

namespace BridaRex.Tests.Vpn
{
    // VELROBEX.VPNManager as its COM host drives it, on the VPN SDK stand-in. The VPN module is
    // licence-gated and no licence is loaded, so the gated jobs answer 3 "Module vpn not enabled".
    [Collection("Screens")]
    public class VpnManagerTests
    {
        /// <summary>
        /// Casts a recorded answer to a string map; any other answer type throws
        /// InvalidCastException.
        /// </summary>
        private static INDKStringMap Map(object data) { return (INDKStringMap)data; }

        [Fact]
        public void GetCountries_WithNoLicence_AnswersModuleNotEnabledAndNoCountries()
        {
            using (var host = new VpnHost())
            {
                var rec = new Recorder();
                host.Vpn.GetCountries(rec);
                INDKStringMap result = Map(rec.NextData());
                // Convert.ToUInt32 lets the comparison with 3u hold whatever integral type the
                // Result element is boxed as.
                Assert.Equal(3u, Convert.ToUInt32(result.GetElement("Result")));
                Assert.Equal("Module vpn not enabled", result.GetElement("ExtendedResult"));
                // The Countries list is present even on failure, only empty.
                Assert.Equal(0, ((INDKList)result.GetElement("Countries")).Count);
            }
        }

        [Fact]
        public void Activate_WithNoLicence_AnswersModuleNotEnabledAndStartsNoTunnel()
        {
            using (var host = new VpnHost())
            {
                var status = new Recorder();
                host.Vpn.AddStatusConnectionChange(status);
                // Choosing a country is not licence-gated: it is stored and read back although
                // Activate fails below.
                Assert.True(host.Vpn.SetCountry("Japan"));
                Assert.Equal("Japan", host.Vpn.GetCurrentCountry());
                var activate = new Recorder();
                host.Vpn.Activate(activate, VpnHost.Options("SourceName", "test"));

                Assert.Equal("3", activate.NextActivateResult());
                // The status listener gets 3 and then 0, and 0 is the status GetStatus reports
                // once the service is Disconnected.
                Assert.Equal(3u, status.NextData());
                Assert.Equal(0u, status.NextData());
                Assert.Equal(0u, host.Vpn.GetStatus());
                Assert.Equal("", host.Vpn.GetConnectedCountry());
                Assert.Equal(OperationalState.Disconnected, VpnService.State);
            }
        }

        [Fact]
        public void Deactivate_AnswersSuccessAndSendsDisconnectingThenDisconnected()
        {
            using (var host = new VpnHost())
            {
                var status = new Recorder();
                host.Vpn.AddStatusConnectionChange(status);
                var deactivate = new Recorder();
                host.Vpn.Deactivate(deactivate, VpnHost.Options("SourceName", "test"));

                Assert.Equal(0u, Convert.ToUInt32(Map(deactivate.NextData()).GetElement("Result")));
                // Assert.Equal compares the arrays element by element, so each boxed value must be
                // a uint: 1 (disconnecting) twice, then 0 (disconnected).
                Assert.Equal(new object[] { 1u, 1u, 0u }, new[] { status.NextData(), status.NextData(), status.NextData() });
                Assert.Equal(0u, host.Vpn.GetStatus());
            }
        }

        [Fact]
        public void SdkDisconnecting_IsSentAsDisconnecting()
        {
            using (var host = new VpnHost())
            {
                var status = new Recorder();
                host.Vpn.AddStatusConnectionChange(status);
                // Raises the SDK object's state-change event directly, so only the manager's
                // mapping of Disconnecting to status 1 is tested.
                object sdk = typeof(VPNManager).GetProperty("UnifiedSdkObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Vpn);
                sdk.GetType().GetMethod("RaiseStateChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sdk, new object[] { OperationalState.Disconnecting });

                Assert.Equal(1u, status.NextData());
            }
        }

        [Fact]
        public void GetTrafficInfo_WithNoLicence_AnswersModuleNotEnabledAndNoCounters()
        {
            using (var host = new VpnHost())
            {
                var rec = new Recorder();
                host.Vpn.GetTrafficInfo(rec);
                INDKStringMap traffic = Map(rec.NextData());
                Assert.Equal(3u, Convert.ToUInt32(traffic.GetElement("Result")));
                Assert.Equal("Module vpn not enabled", traffic.GetElement("ExtendedResult"));
                Assert.False(traffic.Contains("TrafficLimit"));
            }
        }

        [Fact]
        public void HasUnlimitedTraffic_WithNoTrafficInfo_AnswersFalse()
        {
            using (var host = new VpnHost())
            {
                var rec = new Recorder();
                host.Vpn.HasUnlimitedTraffic(rec);
                // Compared as a boxed bool: the answer must be false itself, not a map.
                Assert.Equal(false, rec.NextData());
            }
        }

        [Fact]
        public async Task SetKillSwitchEnabled_IsStored_AndWithTheModuleOffTheServiceKillSwitchIsTurnedOff()
        {
            using (var host = new VpnHost())
            using (var other = new UnifiedSDK.SDK(null, null))
            {
                // The service's kill switch was left on by another client.
                other.Initialize(new InitializeRequest { BaseUri = "http://127.0.0.1/vpn", DeviceId = "other" });
                // Another client turns the service's kill switch on, so the assertion below shows
                // that the manager turned it off.
                await other.EnableKillSwitchAsync();

                // The manager still stores and reports true, while the service's kill switch stays
                // off because the module is not enabled.
                host.Vpn.SetKillSwitchEnabled(true);
                Assert.Equal(true, host.Vpn.GetKillSwitchEnabled());
                Assert.False(VpnService.KillSwitchEnabled);
            }
        }

        [Fact]
        public void NotifyShutdownThenStop_SendsDisconnected()
        {
            // No using block here: Dispose must run before the status is read, because the 0 is
            // expected after NotifyShutdown followed by the stop.
            var host = new VpnHost();
            var status = new Recorder();
            host.Vpn.AddStatusConnectionChange(status);
            host.Vpn.NotifyShutdown(null);
            host.Dispose();
            Assert.Equal(0u, status.NextData());
        }

        [Fact]
        public void TwoRequestsOfOneKind_WaitingInTheQueue_AreServedByOneTask()
        {
            // Set when the slow server receives its first request, so the test knows the queue is
            // held before it queues the two requests.
            var busy = new ManualResetEventSlim();
            // Each request holds the queue for 1.5 s and is then answered with 404 and an empty
            // JSON object.
            using (var slowRest = new LoopbackServer((r, b) => { busy.Set(); Thread.Sleep(1500); return Tuple.Create(404, "{}"); }))
            using (var host = new VpnHost())
            {
                // The internet check's traffic REST call holds the queue while the two requests wait.
                host.Context.UAConfig.Set(ConsoleConfigIds.CONFIG_IDS.VPN_TRAFFIC_REST_URL, null, slowRest.Url + "remainingTraffic");
                var internet = new Recorder();
                host.Vpn.HasInternetConnection(internet);
                // Waits at most 30 s; the test fails if the internet check never reaches the
                // server.
                Assert.True(busy.Wait(30000));
                var first = new Recorder();
                var second = new Recorder();
                host.Vpn.GetCountries(first);
                host.Vpn.GetCountries(second);

                // The internet check answers true even though its traffic call got a 404.
                Assert.Equal(true, internet.NextData());
                // Assert.Same requires the very same object, which one shared task produces for
                // both waiting requests.
                Assert.Same(first.Next(), second.Next());
            }
        }

        /// <summary>
        /// Invokes the private SDKUnifiedCall&lt;T, object&gt; with the scripted SDK call and
        /// blocks on .Result; a fault would surface wrapped in an AggregateException.
        /// </summary>
        private static T Call<T>(VpnHost host, Func<object, Task<T>> sdkCall)
        {
            MethodInfo call = typeof(VPNManager).GetMethod("SDKUnifiedCall", BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(typeof(T), typeof(object));
            return ((Task<T>)call.Invoke(host.Vpn, new object[] { sdkCall, "test", CancellationToken.None, null, true, true })).Result;
        }

        [Theory]
        [InlineData("SESSION_TRAFFIC_EXCEED on this session", ResponseResult.TRAFFIC_EXCEED)]
        [InlineData("a message with no known name", ResponseResult.InvalidToken)]
        public void SdkCall_MapsTheErrorMessageToAResult(string message, ResponseResult expected)
        {
            using (var host = new VpnHost())
            {
                // The exception always carries InvalidToken. A known name in the message decides
                // the result (TRAFFIC_EXCEED in the first case); otherwise the exception's own
                // code is kept.
                GetLocationsResponse res = Call<GetLocationsResponse>(host, _ =>
                    Task.FromException<GetLocationsResponse>(new SdkException(ResponseResult.InvalidToken, message)));
                Assert.Equal(expected, res.Result);
                Assert.Equal(message, res.Message);
            }
        }

        [Theory]
        [InlineData(1, ResponseResult.OK, 2)]
        [InlineData(5, ResponseResult.erTooManyRequest, 2)]
        public void SdkCall_TooManyRequests_IsRetriedOnce(int refusals, ResponseResult expected, int calls)
        {
            using (var host = new VpnHost())
            {
                int made = 0;
                // The first `refusals` calls fail with REQUEST_LIMIT_EXCEED. With 1 refusal, the
                // retry succeeds (OK, 2 calls). With 5, the retry fails too and the manager gives
                // up with erTooManyRequest, still after 2 calls.
                GetLocationsResponse res = Call<GetLocationsResponse>(host, _ => ++made <= refusals
                    ? Task.FromException<GetLocationsResponse>(new SdkException(ResponseResult.Unhandled, "REQUEST_LIMIT_EXCEED"))
                    : Task.FromResult(new GetLocationsResponse { Result = ResponseResult.OK }));
                Assert.Equal(expected, res.Result);
                Assert.Equal(calls, made);
            }
        }
    }
}
