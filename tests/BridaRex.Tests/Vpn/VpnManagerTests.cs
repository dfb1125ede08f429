using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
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
    // VELROBEX.VPNManager as its COM host drives it, on the VPN SDK stand-in.
    [Collection("Screens")]
    public class VpnManagerTests
    {
        private static INDKStringMap Map(object data) { return (INDKStringMap)data; }

        private static void Connect(VpnHost host, string country, Recorder status = null)
        {
            var activate = new Recorder();
            host.Vpn.Activate(activate, VpnHost.Options("SourceName", "test", "ActivationCountry", country));
            Assert.Equal("0", activate.NextActivateResult());
        }

        [Fact]
        public void GetCountries_ListsTheDefaultThenTheServiceLocations()
        {
            using (var host = new VpnHost())
            {
                var rec = new Recorder();
                host.Vpn.GetCountries(rec);
                INDKStringMap result = Map(rec.NextData());
                var countries = (INDKList)result.GetElement("Countries");
                Assert.Equal(0u, Convert.ToUInt32(result.GetElement("Result")));
                Assert.Equal(new[] { VPNManager.DEFAULT_COUNTRY, "Germany", "Japan", "United States" },
                             Enumerable.Range(0, countries.Count).Select(i => (string)Map(countries.GetAt(i)).GetElement("Name")));
            }
        }

        [Fact]
        public void SetCountry_IsTheCountryGetCurrentCountryReturns()
        {
            using (var host = new VpnHost())
            {
                Assert.True(host.Vpn.SetCountry("Japan"));
                Assert.Equal("Japan", host.Vpn.GetCurrentCountry());
            }
        }

        [Fact]
        public void Activate_ConnectsToTheSetCountryAndSendsConnectingThenConnected()
        {
            using (var host = new VpnHost())
            {
                var status = new Recorder();
                host.Vpn.AddStatusConnectionChange(status);
                host.Vpn.SetCountry("Japan");
                var activate = new Recorder();
                host.Vpn.Activate(activate, VpnHost.Options("SourceName", "test"));

                Assert.Equal("0", activate.NextActivateResult());
                Assert.Equal(3u, status.NextData());
                Assert.Equal(2u, status.NextData());
                Assert.Equal(2u, host.Vpn.GetStatus());
                Assert.Equal("Japan", host.Vpn.GetConnectedCountry());
                Assert.Equal("Tokyo", Map(host.Vpn.GetRealConnectedCountry()).GetElement("cityName"));
                Assert.Equal(OperationalState.Connected, VpnService.State);
            }
        }

        [Fact]
        public void Deactivate_StopsTheTunnelAndSendsDisconnectingThenDisconnected()
        {
            using (var host = new VpnHost())
            {
                Connect(host, "Germany");
                var status = new Recorder();
                host.Vpn.AddStatusConnectionChange(status);
                var deactivate = new Recorder();
                host.Vpn.Deactivate(deactivate, VpnHost.Options("SourceName", "test"));

                Assert.Equal(0u, Convert.ToUInt32(Map(deactivate.NextData()).GetElement("Result")));
                Assert.Equal(1u, status.NextData());
                Assert.Equal(0u, host.Vpn.GetStatus());
                Assert.Equal(OperationalState.Disconnected, VpnService.State);
            }
        }

        [Fact]
        public void GetTrafficInfo_ReportsThePlansCounters()
        {
            using (var host = new VpnHost(used: 100L * 1024 * 1024))
            {
                var rec = new Recorder();
                host.Vpn.GetTrafficInfo(rec);
                INDKStringMap traffic = Map(rec.NextData());
                Assert.Equal(VpnHost.Limit, Convert.ToInt64(traffic.GetElement("TrafficLimit")));
                Assert.Equal(100L * 1024 * 1024, Convert.ToInt64(traffic.GetElement("TrafficUsed")));
                Assert.Equal(400L * 1024 * 1024, Convert.ToInt64(traffic.GetElement("TrafficRemaining")));
            }
        }

        [Fact]
        public void HasUnlimitedTraffic_FollowsThePlan()
        {
            using (var host = new VpnHost())
            {
                var rec = new Recorder();
                host.Vpn.HasUnlimitedTraffic(rec);
                Assert.Equal(false, rec.NextData());
            }
        }

        [Fact]
        public void SetKillSwitchEnabled_IsWhatGetKillSwitchEnabledReturns()
        {
            using (var host = new VpnHost())
            {
                host.Vpn.SetKillSwitchEnabled(true);
                Assert.Equal(true, host.Vpn.GetKillSwitchEnabled());
                host.Vpn.SetKillSwitchEnabled(false);
                Assert.Equal(false, host.Vpn.GetKillSwitchEnabled());
            }
        }

        [Fact]
        public void NotifyShutdownThenStop_DisconnectsTheTunnel()
        {
            var host = new VpnHost();
            Connect(host, "Germany");
            host.Vpn.NotifyShutdown(null);
            host.Dispose();
            Assert.Equal(OperationalState.Disconnected, VpnService.State);
        }

        [Theory]
        [InlineData("de", "Germany")]
        [InlineData("United States", "United States")]
        public void Activate_TakesAFullNameOrATwoLetterShortName(string asked, string connected)
        {
            using (var host = new VpnHost())
            {
                Connect(host, asked);
                Assert.Equal(connected, host.Vpn.GetConnectedCountry());
            }
        }

        [Fact]
        public void Activate_WithACountryTheLocationsDoNotHold_FailsWithoutStartingTheTunnel()
        {
            using (var host = new VpnHost())
            {
                var activate = new Recorder();
                host.Vpn.Activate(activate, VpnHost.Options("ActivationCountry", "Atlantis"));
                Assert.Equal(((int)VPNReturnCodes.RegionNotSetted).ToString(), activate.NextActivateResult());
                Assert.Equal(0u, host.Vpn.GetStatus());
                Assert.Equal(OperationalState.Disconnected, VpnService.State);
            }
        }

        [Fact]
        public void TwoRequestsOfOneKind_WaitingInTheQueue_AreServedByOneTask()
        {
            using (var host = new VpnHost())
            {
                VpnService.ConnectDelayMilliseconds = 1500;
                try
                {
                    var activate = new Recorder();
                    host.Vpn.Activate(activate, VpnHost.Options("ActivationCountry", "Japan"));
                    SpinWait.SpinUntil(() => VpnService.State == OperationalState.Connecting, 30000);
                    var first = new Recorder();
                    var second = new Recorder();
                    host.Vpn.GetCountries(first);
                    host.Vpn.GetCountries(second);

                    Assert.Equal("0", activate.NextActivateResult());
                    Assert.Same(first.Next(), second.Next());
                }
                finally
                {
                    VpnService.ConnectDelayMilliseconds = 200;
                }
            }
        }

        [Theory]
        [InlineData(90, true)]
        [InlineData(50, false)]
        public void TrafficUsedPastTheConfiguredPercent_SendsTheTrafficNotice(int usedPercent, bool sent)
        {
            using (var host = new VpnHost(used: VpnHost.Limit * usedPercent / 100, percentToNotify: 80))
            {
                var rec = new Recorder();
                host.Vpn.GetTrafficInfo(rec);
                rec.Next();
                bool notice = SpinWait.SpinUntil(() => host.Context.Notifications.Sent.ToArray()
                    .Any(n => Convert.ToUInt32(n.GetElement("EventID")) == 67147787u), 3000);
                Assert.Equal(sent, notice);
            }
        }

        private static T Call<T>(VpnHost host, Func<object, Task<T>> sdkCall)
        {
            MethodInfo call = typeof(VPNManager).GetMethod("SDKUnifiedCall", BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(typeof(T), typeof(object));
            return ((Task<T>)call.Invoke(host.Vpn, new object[] { sdkCall, "test", CancellationToken.None, null, true, true })).Result;
        }

        [Theory]
        [InlineData("SESSION_TRAFFIC_EXCEED on this session", ResponseResult.TRAFFIC_EXCEED)]
        [InlineData("500 Internal Server Error", ResponseResult.INTERNAL_SERVER_ERROR)]
        [InlineData("INVALID_DEVICE_ID", ResponseResult.INVALID)]
        [InlineData("a message with no known name", ResponseResult.InvalidToken)]
        public void SdkCall_MapsTheErrorMessageToAResult(string message, ResponseResult expected)
        {
            using (var host = new VpnHost())
            {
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
                GetLocationsResponse res = Call<GetLocationsResponse>(host, _ => ++made <= refusals
                    ? Task.FromException<GetLocationsResponse>(new SdkException(ResponseResult.Unhandled, "REQUEST_LIMIT_EXCEED"))
                    : Task.FromResult(new GetLocationsResponse { Result = ResponseResult.OK }));
                Assert.Equal(expected, res.Result);
                Assert.Equal(calls, made);
            }
        }
    }
}
