// Example host for the VPN manager and authorization COM classes: does the COM host's part and no more.
// Usage: mono VpnManagerExample.exe [stand-in server base address, default http://127.0.0.1:5080]
// The stand-in server (stubs/BackendServer) must listen there: it is the authorization server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using BridaRex.Utils;
using ConsoleCommonGlobalModels.Utils;
using NdkCoreApiLib;
using NdkHost;
using PSCCGUIUtilsLib;
using PSUAConsole.Common.Enums;
using UnifiedSDK.Service;
using VELROBEX;

namespace VpnManagerExample
{
    // A COM host aggregates the classes it creates: their QueryInterface for the NDK application
    // context reaches the host. These subclasses play that outer object.
    [ComVisible(true)]
    public class HostedVpnManager : VPNManager, NdkApiLib.NDKApplicationContext
    {
        private readonly ApplicationContext host;
        public HostedVpnManager(ApplicationContext host) { this.host = host; }
        public void Initialize(string catalog) { host.Initialize(catalog); }
        public object Get(string objName) { return host.Get(objName); }
    }

    [ComVisible(true)]
    public class HostedAuthorization : Authorization, NdkApiLib.NDKApplicationContext
    {
        private readonly ApplicationContext host;
        public HostedAuthorization(ApplicationContext host) { this.host = host; }
        public void Initialize(string catalog) { host.Initialize(catalog); }
        public object Get(string objName) { return host.Get(objName); }
    }

    /// <summary>The host's listener: prints each event and lets the host wait for the next one.</summary>
    [ComVisible(true)]
    public class PrintingListener : INDKListener
    {
        private readonly string name;
        private readonly SemaphoreSlim received = new SemaphoreSlim(0);
        public PrintingListener(string name) { this.name = name; }

        public void Notify(INDKEvent evt)
        {
            var ndkEvent = evt as NDKEvent;
            string variants = ndkEvent == null ? "" : string.Concat(ndkEvent.Variants.Select(v => " " + v.Key + "=" + Show(v.Value)));
            Console.WriteLine("  [{0}] event {1}{2}", name, Show(evt.GetEventData()), variants);
            received.Release();
        }

        public bool Wait(int seconds = 90)
        {
            return received.Wait(TimeSpan.FromSeconds(seconds));
        }

        public static string Show(object value)
        {
            switch (value)
            {
                case null: return "null";
                case INDKStringMap map:
                    return "{" + string.Join(", ", Enumerable.Range(0, map.Count).Select(i => map.GetKeyAt(i) + ": " + Show(map.GetElementAt(i)))) + "}";
                case INDKList list:
                    return "[" + string.Join(", ", Enumerable.Range(0, list.Count).Select(i => Show(list.GetAt(i)))) + "]";
                case Enum code: return Convert.ToInt64(code) + " (" + code + ")";
                default: return value.ToString();
            }
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string server = (args.Length > 0 ? args[0] : "http://127.0.0.1:5080").TrimEnd('/');

            // The host: its NDK context with the settings the VPN manager and Authorization read,
            // and the VPN service with its locations and the plan's traffic.
            var host = new ApplicationContext();
            host.Register("VELROBEX.Authorization", () => new HostedAuthorization(host));
            host.Config.SetConfigValue(PSCCGuiUtilsDefs.PlatformConfigItems.VPN_BACKEND_SERVICE_URL, server + "/vpn");  // VPN backend base address
            host.Config.SetConfigValue(PSCCGuiUtilsDefs.PlatformConfigItems.VPN_LIST_URL_EXCLUSIONS, new[] { "127.0.0.1" });  // bypass domains
            host.Config.SetConfigValue(GUIConfig.INTERFACECFG_VPN_INSTALL_STATUS, VPNInstallStatus.VPN_STATUS_INSTALLED);
            host.Config.SetConfigValue(GUIConfig.INTERFACECFG_VPN_AUTOSTART, false);
            host.Config.SetConfigValue(GUIConfig.INTERFACECFG_VPN_KILLSWITCH_ENABLED, false);
            host.Config.SetConfigValue(ConfigGroup.INTERFACECFG_VPN_TRAFIC_PERCENTAGE_TO_NOTIFY_USER, 80);
            host.Config.SetConfigValue(VpnConfigEntryId.VPN_CONFIG_KEEP_SESSION_ALIVE, 5);
            // The traffic REST endpoint (console setting VPN_TRAFFIC_REST_URL, id 28022) has no
            // stand-in route: its 404 sends the manager to the SDK.
            host.UAConfig.Set(28022, null, server + "/vpn/remainingTraffic");
            OAuth(host, ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_OAUTH_CLIENT_ID, "example-client");
            OAuth(host, ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_OAUTH_CLIENT_SECRET, "example-secret");
            OAuth(host, ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_SERVER, server);
            OAuth(host, ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_AUTHORIZE_PATH, "/OAuth/Authorize");
            OAuth(host, ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_TOKEN_PATH, "/OAuth/Token");
            VpnService.AddLocation("Germany", "DE", "de", "Frankfurt");
            VpnService.AddLocation("Japan", "JP", "jp", "Tokyo");
            VpnService.AddLocation("United States", "US", "us", "New York");
            VpnService.TrafficLimit = 500L * 1024 * 1024;
            VpnService.TrafficUsed = 120L * 1024 * 1024;

            // The COM host creates the class on its thread, which has a dispatcher; Start hands the
            // context the class exposes to the process-wide NDK proxy.
            // Nothing here loads a licence, so the licence-gated jobs (GetCountries, Activate,
            // GetTrafficInfo) answer 3 "Module vpn not enabled" and no tunnel is started.
            Console.WriteLine("== VELROBEX.VPNManager");
            var vpn = new HostedVpnManager(host);
            vpn.Start();
            Console.WriteLine("Start: done (no licence loaded: the VPN module is not enabled)");
            // The product data reads the NDK, so it is set once Start has handed the context in.
            var global = GlobalDataModel.Instance;
            global.ServiceHealthData.PlatformServiceOnline = true;
            global.ProductInfoData.MachineID = "example-machine";
            global.ProductInfoData.ProductURLs = new DictionaryEx<string, string> { { "URL_GOOGLE_ANALYTICS", server + "/collect" } };
            global.ProductInfoData.ProductProperties = new DictionaryEx<string, object>
            {
                { "AnalyticsId", "example-client" }, { "AnalyticsConnectionRetriesProperty", "UA-1000-9" },
                { "ExternalToolsProperty", "UA-1000-3" }, { "AnalyticsPASProperty", "UA-1000-4" }, { "HasMyAccount", false }
            };
            // Hits queued on disk by earlier runs would go out after each good hit: empty the queue first.
            var pendings = GoogleTrackerPendings.Instance();
            while (pendings.GetPendingItem() != null)
                pendings.Remove(pendings.GetPendingItem());
            int hitsBefore = Hits(server).Length;
            var status = new PrintingListener("status");
            var traffic = new PrintingListener("traffic");
            vpn.AddStatusConnectionChange(status);
            vpn.AddTrafficInfoChange(traffic);

            var countries = new PrintingListener("GetCountries");
            vpn.GetCountries(countries);
            countries.Wait();
            Console.WriteLine("SetCountry(\"Germany\") = " + vpn.SetCountry("Germany"));
            Console.WriteLine("GetCurrentCountry() = " + vpn.GetCurrentCountry());

            var activate = new PrintingListener("Activate");
            vpn.Activate(activate, Options("SourceName", "VpnManagerExample"));
            activate.Wait();
            Console.WriteLine("GetStatus() = " + vpn.GetStatus());
            Console.WriteLine("GetConnectedCountry() = " + vpn.GetConnectedCountry());
            Console.WriteLine("GetRealConnectedCountry() = " + PrintingListener.Show(vpn.GetRealConnectedCountry()));

            var trafficInfo = new PrintingListener("GetTrafficInfo");
            vpn.GetTrafficInfo(trafficInfo);
            trafficInfo.Wait();
            var unlimited = new PrintingListener("HasUnlimitedTraffic");
            vpn.HasUnlimitedTraffic(unlimited);
            unlimited.Wait();

            vpn.SetKillSwitchEnabled(true);
            Console.WriteLine("SetKillSwitchEnabled(true); GetKillSwitchEnabled() = " + vpn.GetKillSwitchEnabled());
            vpn.SetKillSwitchEnabled(false);
            Console.WriteLine("SetKillSwitchEnabled(false); GetKillSwitchEnabled() = " + vpn.GetKillSwitchEnabled());

            var deactivate = new PrintingListener("Deactivate");
            vpn.Deactivate(deactivate, Options("SourceName", "VpnManagerExample"));
            deactivate.Wait();
            Console.WriteLine("GetStatus() = " + vpn.GetStatus());

            Console.WriteLine("-- error path: a country the locations do not hold (the licence check answers before the country is looked up)");
            var atlantis = new PrintingListener("Activate Atlantis");
            vpn.Activate(atlantis, Options("SourceName", "VpnManagerExample", "ActivationCountry", "Atlantis"));
            atlantis.Wait();
            Console.WriteLine("GetStatus() = " + vpn.GetStatus());

            vpn.NotifyShutdown(null);
            Console.WriteLine("NotifyShutdown: done");
            vpn.Stop();
            Console.WriteLine("Stop: done");

            Console.WriteLine("== VELROBEX.Authorization (token endpoint " + server + "/OAuth/Token)");
            var auth = (IAuthorization)host.Get("VELROBEX.Authorization");
            var login = (INDKStringMap)auth.Login(Options("EMAIL", "user@example.com", "PASS", "secret", "LIST_SCOPES", Scopes("vpn.2", "account")));
            Console.WriteLine("Login (password grant) = " + PrintingListener.Show(login));
            var refreshed = auth.RefreshToken(Options("TOKEN", login.GetElement("TOKEN"), "REFRESH_TOKEN", login.GetElement("REFRESH_TOKEN")));
            Console.WriteLine("RefreshToken = " + PrintingListener.Show(refreshed));
            Console.WriteLine("Login (client credentials) = " + PrintingListener.Show(auth.Login(Options("LIST_SCOPES", Scopes("vpn")))));
            Console.WriteLine("-- error path: the refresh token already used");
            Console.WriteLine("RefreshToken = " + PrintingListener.Show(auth.RefreshToken(Options("TOKEN", login.GetElement("TOKEN"), "REFRESH_TOKEN", login.GetElement("REFRESH_TOKEN")))));

            // GoogleTracker posts each hit on its own thread: waits until no more arrive.
            Console.WriteLine("== the analytics collector (" + server + "/collect) recorded:");
            string[] hits = Hits(server);
            for (int count = -1; count != hits.Length; hits = Hits(server))
            {
                count = hits.Length;
                Thread.Sleep(1000);
            }
            foreach (string hit in hits.Skip(hitsBefore))
                Console.WriteLine("  " + hit);
            return 0;
        }

        static string[] Hits(string server)
        {
            using (var client = new System.Net.WebClient())
                return client.DownloadString(server + "/collect").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static NDKStringMap Options(params object[] pairs)
        {
            var map = new NDKStringMap();
            for (int i = 0; i < pairs.Length; i += 2)
                map.SetElement((string)pairs[i], pairs[i + 1]);
            return map;
        }

        static NDKList Scopes(params string[] scopes)
        {
            var list = new NDKList();
            foreach (string scope in scopes)
                list.Add(scope);
            return list;
        }

        static void OAuth(ApplicationContext host, ConfigurationUtilsHelper.UTILS_CONFIG_TYPE id, string value)
        {
            host.Configuration.Values[Tuple.Create(0, (int)id)] = value;
        }
    }
}
