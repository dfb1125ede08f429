// Stand-in for the host suite's GUI utility objects ("PSCCGUIUtils.*", a host program): config
// values, console subscriptions and translations, the alert pool, firewall, wifi, product info,
// tools, USB, URLs, tracking and the rest, each a plain object keeping its state in memory.
// Operations that report back to a listener send it an event whose data is true.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;

namespace NdkHost
{
    /// <summary>A thread-safe set of listeners that can be sent an event.</summary>
    public class Listeners
    {
        private readonly List<INDKListener> items = new List<INDKListener>();

        public int Count { get { lock (items) return items.Count; } }

        public void Add(INDKListener listener)
        {
            lock (items)
                if (listener != null && !items.Contains(listener))
                    items.Add(listener);
        }

        public void Remove(INDKListener listener) { lock (items) items.Remove(listener); }

        /// <summary>Sends every listener one event carrying data.</summary>
        public void Notify(object data)
        {
            INDKListener[] snapshot;
            lock (items)
                snapshot = items.ToArray();
            foreach (INDKListener listener in snapshot)
                Send(listener, data);
        }

        public static void Send(INDKListener listener, object data)
        {
            if (listener == null)
                return;
            var evt = new NDKEvent();
            evt.SetEventData(data);
            listener.Notify(evt);
        }

        /// <summary>Config ids come as int or uint; both name the same entry.</summary>
        internal static object Key(object id)
        {
            return id is string ? id : (object)Convert.ToInt64(id, CultureInfo.InvariantCulture);
        }
    }

    public class GuiConfig : ICCGUIConfig
    {
        public Dictionary<object, object> Values { get; } = new Dictionary<object, object>();
        public bool AvEnabled { get; set; }

        public object GetConfigValue(object id)
        {
            lock (Values)
                return Values.TryGetValue(Listeners.Key(id), out object v) ? v : null;
        }

        public void SetConfigValue(object id, object value) { lock (Values) Values[Listeners.Key(id)] = value; }

        public void SetValue(string name, object value) { }

        public object IsAvEnabled() { return AvEnabled; }
    }

    public class GuiConsole : ICCGUIConsole
    {
        private readonly Dictionary<string, Listeners> subscriptions = new Dictionary<string, Listeners>();

        /// <summary>White-mark files by name.</summary>
        public Dictionary<string, byte[]> WhiteMark { get; } = new Dictionary<string, byte[]>();
        /// <summary>Translations; a text without one comes back as it is.</summary>
        public Dictionary<string, string> Translations { get; } = new Dictionary<string, string>();

        public object GetWhiteMarkContent(string name, uint kind)
        {
            lock (WhiteMark)
                return WhiteMark.TryGetValue(name, out byte[] content) ? content : null;
        }

        public void RegisterSuscription(string id, INDKListener listener) { Subscribers(id).Add(listener); }

        public void UnregisterSuscription(string id, INDKListener listener) { Subscribers(id).Remove(listener); }

        public string TranslateText(string text)
        {
            lock (Translations)
                return text != null && Translations.TryGetValue(text, out string t) ? t : text;
        }

        public Listeners Subscribers(string id)
        {
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(id, out Listeners l))
                    subscriptions[id] = l = new Listeners();
                return l;
            }
        }
    }

    /// <summary>
    /// Alert groups waiting for the action center, in two lists ("Ask" and "Informative"). Each group
    /// is a map with "GUID" and "Alerts" (a list of alert maps). Adding a group notifies the clients.
    /// </summary>
    public class AlertPool : ICCGUIAlertPoolMgr
    {
        private readonly List<Tuple<bool, NDKStringMap>> groups = new List<Tuple<bool, NDKStringMap>>();
        private readonly Dictionary<INDKListener, uint> clients = new Dictionary<INDKListener, uint>();

        public List<Tuple<string, uint>> Discarded { get; } = new List<Tuple<string, uint>>();

        public int ClientCount { get { lock (clients) return clients.Count; } }

        public NDKStringMap Add(bool ask, string guid, params INDKStringMap[] alerts)
        {
            var list = new NDKList();
            foreach (INDKStringMap alert in alerts)
                list.Add(alert);
            var group = new NDKStringMap();
            group.SetElement("GUID", guid);
            group.SetElement("Alerts", list);
            lock (groups)
                groups.Add(Tuple.Create(ask, group));
            INDKListener[] snapshot;
            lock (clients)
                snapshot = clients.Keys.ToArray();
            foreach (INDKListener client in snapshot)
                Listeners.Send(client, group);
            return group;
        }

        public object GetActionCenterAlerts()
        {
            var ask = new NDKList();
            var informative = new NDKList();
            lock (groups)
                foreach (var g in groups)
                    (g.Item1 ? ask : informative).Add(g.Item2);
            var map = new NDKStringMap();
            map.SetElement("Ask", ask);
            map.SetElement("Informative", informative);
            return map;
        }

        public void AddClient(uint id, INDKListener listener) { lock (clients) clients[listener] = id; }

        public void RemoveClient(INDKListener listener) { lock (clients) clients.Remove(listener); }

        public void DiscardAlert(string guid, uint id)
        {
            lock (groups)
            {
                groups.RemoveAll(g => (g.Item2.GetElement("GUID") as string) == guid);
                Discarded.Add(Tuple.Create(guid, id));
            }
        }
    }

    public class Firewall : ICCGUIFirewall
    {
        public bool Enabled { get; set; }
        public string Zone { get; set; }
        public NDKStringMap Counters { get; } = new NDKStringMap();
        public NDKList LastBlockedProcesses { get; } = new NDKList();
        public Dictionary<string, Rule> Rules { get; } = new Dictionary<string, Rule>();
        public Listeners StatusListeners { get; } = new Listeners();
        public Listeners CounterListeners { get; } = new Listeners();

        public void EnableFW(INDKListener listener) { SetEnabled(true, listener); }

        public void DisableFW(INDKListener listener) { SetEnabled(false, listener); }

        private void SetEnabled(bool enabled, INDKListener listener)
        {
            Enabled = enabled;
            Listeners.Send(listener, true);
            StatusListeners.Notify(enabled);
        }

        public void AddChangeProtectionStatus(INDKListener listener) { StatusListeners.Add(listener); }

        public void AddFirewallCountersRefreshListener(INDKListener listener) { CounterListeners.Add(listener); }

        public void RemoveFirewallCountersRefreshListener(INDKListener listener) { CounterListeners.Remove(listener); }

        public object GetCurrentZone() { return Zone; }

        public void SetCurrentZone(ref object zone) { Zone = zone as string; }

        public object GetFirewallCounters() { return Counters; }

        public object GetFirewallLastBlockedProcs() { return LastBlockedProcesses; }

        public object GetStatus() { return Enabled ? 1 : 0; }

        public object IsProtFwChangingStatus() { return false; }

        public void RefreshFirewallCounters() { CounterListeners.Notify(Counters); }

        public void ExportAllRules(string path, INDKListener listener) { Listeners.Send(listener, true); }

        public object CreateNewRule() { return new Rule(); }

        public object GetRule(string guid)
        {
            lock (Rules)
                return guid != null && Rules.TryGetValue(guid, out Rule r) ? r : null;
        }

        public void SetNewRule(ref object rule)
        {
            if (rule is Rule r)
                lock (Rules)
                    Rules[r.Guid] = r;
        }

        /// <summary>Every rule as a map: "GUID" and the values set on it.</summary>
        public object GetRules()
        {
            var list = new NDKList();
            lock (Rules)
                foreach (Rule r in Rules.Values)
                {
                    var map = new NDKStringMap();
                    map.SetElement("GUID", r.Guid);
                    foreach (var v in r.Values)
                        map.SetElement(v.Key, v.Value);
                    list.Add(map);
                }
            return list;
        }
    }

    /// <summary>A firewall rule: the values set on it, by setter name without "Set".</summary>
    public class Rule : ICCGUIRule
    {
        public string Guid { get; } = System.Guid.NewGuid().ToString("B").ToUpperInvariant();
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public object GetGUID() { return Guid; }
        public void SetAction(int action) { Values["Action"] = action; }
        public void SetDescript(string descript) { Values["Descript"] = descript; }
        public void SetDirection(int direction) { Values["Direction"] = direction; }
        public void SetICMPValues(INDKList values) { Values["ICMPValues"] = values; }
        public void SetIPDestiny(string ip) { Values["IPDestiny"] = ip; }
        public void SetIPSource(string ip) { Values["IPSource"] = ip; }
        public void SetMACDestiny(string mac) { Values["MACDestiny"] = mac; }
        public void SetMACSource(string mac) { Values["MACSource"] = mac; }
        public void SetPath(string path) { Values["Path"] = path; }
        public void SetPathType(int pathType) { Values["PathType"] = pathType; }
        public void SetPortDestiny(string port) { Values["PortDestiny"] = port; }
        public void SetPortSource(string port) { Values["PortSource"] = port; }
        public void SetPriority(uint priority) { Values["Priority"] = priority; }
        public void SetProtocolType(uint protocol) { Values["ProtocolType"] = protocol; }
        public void SetZone(int zone) { Values["Zone"] = zone; }
    }

    public class Wifi : ICGUIWifi
    {
        public bool MonitorEnabled { get; set; }

        public object IsWifiMonEnabled() { return MonitorEnabled; }
        public void SetDeviceAlias(string mac, string alias) { }
        public void SetDeviceTrustLevel(string mac, object level) { }
        public void SetNetworkInspectable(string ssid, bool inspectable) { }
    }

    public class ProductInfo : ICCGUIProductInfo
    {
        public string MUID { get; set; }
        public string CountryID { get; set; }
        /// <summary>OLE automation date.</summary>
        public double InstallationDateTime { get; set; }
        public Dictionary<string, object> ModuleStatus { get; } = new Dictionary<string, object>();

        public object GetMUID() { return MUID; }
        public object GetCountryID() { return CountryID; }
        public object GetInstallationDateTime() { return InstallationDateTime; }

        public object GetModuleStatus(string module)
        {
            lock (ModuleStatus)
                return ModuleStatus.TryGetValue(module, out object s) ? s : null;
        }
    }

    /// <summary>Product service health and its notifications ("PSCCGUIUtils.ConsoleNotifications").</summary>
    public class ProductDiagnosis : ICGUIProdAdiag
    {
        public bool PlatformServiceAvailable { get; set; }
        public bool ProductServiceRunning { get; set; }
        public NDKList Notifications { get; } = new NDKList();
        public Listeners Listeners { get; } = new Listeners();

        public void AddListener(INDKListener listener) { Listeners.Add(listener); }
        public void RemoveListener(INDKListener listener) { Listeners.Remove(listener); }
        public object IsPlatFormServiceAvailable() { return PlatformServiceAvailable; }
        public object IsProductServRunning() { return ProductServiceRunning; }
        public object GetNotifications() { return Notifications; }
    }

    public class ExternalTools : ICCGUIExtTools
    {
        public HashSet<string> Installed { get; } = new HashSet<string>();

        public void Install(string tool, INDKListener listener)
        {
            lock (Installed)
                Installed.Add(tool);
            Listeners.Send(listener, true);
        }

        public object IsInstalled(string tool) { lock (Installed) return Installed.Contains(tool); }
        public object IsInstalling(string tool) { return false; }
        public void Launch(string tool) { }
    }

    public class Usb : ICCGUIUsb
    {
        public NDKList Devices { get; set; } = new NDKList();

        public object GetListUsbDevices() { return Devices; }
        public void RefreshListUsbDevices(INDKListener listener) { Listeners.Send(listener, true); }

        public void CmdActionVaccinate(INDKListener listener, string drive) { Listeners.Send(listener, true); }
    }

    public class Proxy : ICCGUIProxy
    {
        public INDKStringMap Config { get; set; }

        public object GetProxyConfig() { return Config; }
    }

    public class Urls : ICCGUIUrls
    {
        public void LaunchUrl(object a, object b, object c, object d) { }
    }

    public class ParentalControl : ICCGUIParentalCtrlInfo
    {
        public void SetUserState(string user, bool enabled, INDKListener listener) { Listeners.Send(listener, true); }
    }

    public class News : ICGUINews
    {
        public INDKStringMap Items { get; set; }

        public object GetNews() { return Items; }
    }

    public class Minerva : ICGUIMinerva
    {
        public object Mode { get; set; }

        public object GetMode() { return Mode; }
    }

    public class AdminProducts : ICCGUIAdminProductsUtils
    {
        /// <summary>Status by protection id.</summary>
        public Dictionary<int, object> ProtectionStatus { get; } = new Dictionary<int, object>();

        public object GetProtectionStatus(object protectionId)
        {
            lock (ProtectionStatus)
                return ProtectionStatus.TryGetValue(Convert.ToInt32(protectionId, CultureInfo.InvariantCulture), out object s) ? s : null;
        }
    }

    public class Av : ICCGUIAv
    {
        public object AnalyzedCounter { get; set; }

        public object GetAnalyzedCounter() { return AnalyzedCounter; }
    }

    /// <summary>The device facts ("PSCCGUIUtils.Antitheft").</summary>
    public class Device : ICGUIInterfazDMP
    {
        public bool Laptop { get; set; }

        public object IsLaptop() { return Laptop; }
    }

    public class Tracking : ICCGUITrackingEvts
    {
        public void InitializeTrackingSystem(string data) { }
        public void SendEventTrack(string evt, INDKStringMap data) { }
    }

    /// <summary>A host-side listener that forwards what it is notified of to the managed listener set on it.</summary>
    [ComVisible(true)]
    public class GenericListener : ICCGUIGenericListener, INDKListener
    {
        public INDKListener Managed { get; private set; }

        public void SetListener(INDKListener managed) { Managed = managed; }

        public void Notify(INDKEvent evt) { Managed?.Notify(evt); }
    }
}
