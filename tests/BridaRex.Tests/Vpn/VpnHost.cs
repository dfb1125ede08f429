/*
 * Support for hosting the VPN manager and the authorization class in tests. Two subclasses
 * implement the NDK application context by forwarding to the test ApplicationContext. A recorder
 * queues the events it is given, and a loopback HTTP server answers requests on a free port from a
 * background thread. VpnHost prepares global service and product data, configuration and three VPN
 * locations, then creates, registers and starts the manager. Its steps run in a fixed order: the
 * online flag is set before the configuration values, and product data is filled in before the
 * manager is built.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BridaRex.Models;
using BridaRex.Tests.Screens;
using BridaRex.Utils;
using NdkCoreApiLib;
using NdkHost;
using PSCCGUIUtilsLib;
using UnifiedSDK.Service;
using VELROBEX;
using Xunit;

namespace BridaRex.Tests.Vpn
{
    // A COM host aggregates the classes it creates: their QueryInterface for the NDK application
    // context reaches the host. These subclasses play that outer object.
    public class HostedVpnManager : VPNManager, NdkApiLib.NDKApplicationContext
    {
        private readonly ApplicationContext host;
        public HostedVpnManager(ApplicationContext host) { this.host = host; }
        /// <summary>
        /// Both members forward unchanged to the wrapped test context.
        /// </summary>
        public void Initialize(string catalog) { host.Initialize(catalog); }
        public object Get(string objName) { return host.Get(objName); }
    }

    public class HostedAuthorization : VELROBEX.Authorization, NdkApiLib.NDKApplicationContext
    {
        private readonly ApplicationContext host;
        public HostedAuthorization(ApplicationContext host) { this.host = host; }
        public void Initialize(string catalog) { host.Initialize(catalog); }
        public object Get(string objName) { return host.Get(objName); }
    }

    /// <summary>The host's listener: keeps every event it gets.</summary>
    public class Recorder : INDKListener
    {
        /// <summary>
        /// Notify may run on any thread; the blocking queue lets Next wait for an event that has
        /// not arrived yet.
        /// </summary>
        private readonly BlockingCollection<INDKEvent> events = new BlockingCollection<INDKEvent>();

        public void Notify(INDKEvent evt) { events.Add(evt); }

        public INDKEvent Next(int seconds = 60)
        {
            // Removes the oldest event, or fails the test with "no event" once the timeout passes.
            Assert.True(events.TryTake(out INDKEvent evt, TimeSpan.FromSeconds(seconds)), "no event");
            return evt;
        }

        public object NextData(int seconds = 60) { return Next(seconds).GetEventData(); }

        /// <summary>The result code of an activate-result event.</summary>
        public string NextActivateResult()
        {
            // Waits up to 90 seconds, then reads Result from the "UserAssistMethodResult" map in
            // the event's variants.
            var evt = (NDKEvent)Next(90);
            return (string)((INDKStringMap)evt.Variants["UserAssistMethodResult"]).GetElement("Result");
        }
    }

    /// <summary>A loopback HTTP server answering each request with what the handler returns.</summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LoopbackServer(Func<HttpListenerRequest, string, Tuple<int, string>> handler)
        {
            // Binding port 0 makes the OS choose a free port. The probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // HttpListener prefixes must end in '/', so Url keeps the trailing slash.
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread, so the loop does not keep the test process alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Requests are served one at a time, in order, each body read fully as
                        // text before the handler runs.
                        HttpListenerContext c = listener.GetContext();
                        string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                        Tuple<int, string> reply = handler(c.Request, body);
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply.Item2);
                        c.Response.StatusCode = reply.Item1;
                        c.Response.ContentType = "application/json";
                        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // listener stopped
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>
        /// Closing the listener makes the blocked GetContext throw, which ends the loop.
        /// </summary>
        public void Dispose() { listener.Close(); }
    }

    /// <summary>
    /// The COM host's part for the VPN manager: the NDK context with the VPN settings, a VPN
    /// service with three locations, the manager created and started.
    /// </summary>
    public sealed class VpnHost : IDisposable
    {
        /// <summary>
        /// Answers every request with 404 and "{}".
        /// </summary>
        private readonly LoopbackServer rest = new LoopbackServer((r, b) => Tuple.Create(404, "{}"));

        public VpnHost()
        {
            Context = ScreenHost.Start();
            // Going online makes the product data reload; the host's values are set after it.
            GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline = true;
            // One registered client is set alongside the online flag.
            Context.SessionManager.RegisteredClients = 1;
            Context.Config.SetConfigValue(PSCCGuiUtilsDefs.PlatformConfigItems.VPN_BACKEND_SERVICE_URL, "http://127.0.0.1/vpn");
            Context.Config.SetConfigValue(GUIConfig.INTERFACECFG_VPN_INSTALL_STATUS, VPNInstallStatus.VPN_STATUS_INSTALLED);
            Context.Config.SetConfigValue(GUIConfig.INTERFACECFG_VPN_AUTOSTART, false);
            Context.Config.SetConfigValue(GUIConfig.INTERFACECFG_VPN_KILLSWITCH_ENABLED, false);
            // The traffic REST endpoint answers 404, which sends the manager to the SDK.
            Context.UAConfig.Set(ConsoleConfigIds.CONFIG_IDS.VPN_TRAFFIC_REST_URL, null, rest.Url + "remainingTraffic");
            VpnService.Reset();
            VpnService.AddLocation("Germany", "DE", "de", "Frankfurt");
            VpnService.AddLocation("Japan", "JP", "jp", "Tokyo");
            VpnService.AddLocation("United States", "US", "us", "New York");

            var product = GlobalDataModel.Instance.ProductInfoData;
            product.MachineID = "test-machine";
            product.ProductURLs = new DictionaryEx<string, string>();
            // Product data is complete before the manager is created below.
            product.ProductProperties = new DictionaryEx<string, object> { { "HasMyAccount", false } };

            Vpn = new HostedVpnManager(Context);
            NDKProxy.getInstanceFromManaged(Vpn, null);
            Vpn.Start();
        }

        public ApplicationContext Context { get; }

        public HostedVpnManager Vpn { get; }

        /// <summary>
        /// Even indexes are string keys and odd ones their values, so an odd count throws when
        /// reading pairs[i + 1].
        /// </summary>
        public static NDKStringMap Options(params object[] pairs)
        {
            var map = new NDKStringMap();
            for (int i = 0; i < pairs.Length; i += 2)
                map.SetElement((string)pairs[i], pairs[i + 1]);
            return map;
        }

        public void Dispose()
        {
            // Stops the manager before closing the REST server it was pointed at.
            Vpn.Stop();
            rest.Dispose();
        }
    }
}
