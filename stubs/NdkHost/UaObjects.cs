// Stand-in for the host suite's UA service objects and NDK services ("UA.*", "Ndk.Notification",
// "Ndk.Configuration", "Ndk.MalwareInfoService"; a host program): config store, service and
// session managers, product and system info, the action manager and the notification bus,
// each keeping its state in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using NdkCoreApiLib;
using PSUAApiLib;

namespace NdkHost
{
    /// <summary>The NDK configuration: values by (group, id).</summary>
    public class Configuration : INDKConfiguration
    {
        public Dictionary<Tuple<int, int>, object> Values { get; } = new Dictionary<Tuple<int, int>, object>();

        public object Get(int group, int id)
        {
            lock (Values)
                return Values.TryGetValue(Tuple.Create(group, id), out object v) ? v : null;
        }
    }

    public class MalwareInfoService : INDKMalwareInfoService
    {
        /// <summary>Malware info maps by detection id.</summary>
        public Dictionary<long, INDKMalwareInfo> Known { get; } = new Dictionary<long, INDKMalwareInfo>();

        /// <summary>The infos of the ids it knows, in the order asked.</summary>
        public INDKList GetMalwareInfo(INDKList ids)
        {
            var result = new NDKList();
            foreach (object id in ids)
                lock (Known)
                    if (Known.TryGetValue(Convert.ToInt64(id, CultureInfo.InvariantCulture), out INDKMalwareInfo info))
                        result.Add(info);
            return result;
        }
    }

    /// <summary>The notification bus: data sent by any notification object reaches the listeners of those consuming its "EventID".</summary>
    public class NotificationHub
    {
        private readonly List<Notification> members = new List<Notification>();

        public List<INDKNotificationData> Sent { get; } = new List<INDKNotificationData>();

        internal void Join(Notification n) { lock (members) if (!members.Contains(n)) members.Add(n); }

        public void Send(INDKNotificationData data)
        {
            Notification[] snapshot;
            lock (members)
            {
                Sent.Add(data);
                snapshot = members.ToArray();
            }
            object id = data.GetElement(Constants.NDKNOTIFEVENTIDDATA);
            foreach (Notification n in snapshot)
                if (n.Consumes(id))
                    n.Listeners.Notify(data);
        }
    }

    public class Notification : INDKNotification
    {
        private readonly NotificationHub hub;
        private readonly HashSet<long> ids = new HashSet<long>();

        public Notification(NotificationHub hub) { this.hub = hub; }

        public Listeners Listeners { get; } = new Listeners();

        internal bool Consumes(object id)
        {
            lock (ids)
                return id != null && ids.Contains(Convert.ToInt64(id, CultureInfo.InvariantCulture));
        }

        public void AddAsConsumer(INDKList list)
        {
            lock (ids)
                foreach (object id in list)
                    ids.Add(Convert.ToInt64(id, CultureInfo.InvariantCulture));
            hub.Join(this);
        }

        public void RemoveAsConsumer(INDKList list)
        {
            lock (ids)
                foreach (object id in list)
                    ids.Remove(Convert.ToInt64(id, CultureInfo.InvariantCulture));
        }

        public void AddNotificationListener(INDKListener listener) { Listeners.Add(listener); hub.Join(this); }

        public void RemoveNotificationListener(INDKListener listener) { Listeners.Remove(listener); }

        public void Send(INDKNotificationData data) { hub.Send(data); }
    }

    /// <summary>The console's config store ("UA.Config"): values by item.</summary>
    public class UAConfig : IUAConfig
    {
        public Dictionary<object, object> Values { get; } = new Dictionary<object, object>();

        public object Get(object item, object reserved)
        {
            lock (Values)
                return Values.TryGetValue(Listeners.Key(item), out object v) ? v : null;
        }

        public void Set(object item, object reserved, object value) { lock (Values) Values[Listeners.Key(item)] = value; }
    }

    public class ServiceManager : IUAServiceManager
    {
        public void Start() { }
        public void Stop() { }
    }

    public class SessionManager : IUASessionManager
    {
        public int RegisteredClients { get; set; }

        public void GetRegisteredClientsCount(ref int count) { count = RegisteredClients; }
    }

    /// <summary>Product data, product info and white-label info by key; a key it lacks fails (E_FAIL), so callers fall through to their next source.</summary>
    public class UAInfo : IUAInfo
    {
        public Dictionary<string, object> ProductData { get; } = new Dictionary<string, object>();
        public Dictionary<string, object> ProductInfo { get; } = new Dictionary<string, object>();
        public Dictionary<string, object> WhiteLabelInfo { get; } = new Dictionary<string, object>();

        public object GetProductData(string key) { return Find(ProductData, key, null); }
        public object GetProductInfo(string key, object a, object b, string def) { return Find(ProductInfo, key, def); }
        public object GetWhiteLabelInfo(string key, object a, string def) { return Find(WhiteLabelInfo, key, def); }

        private static object Find(Dictionary<string, object> values, string key, object def)
        {
            lock (values)
                if (key != null && values.TryGetValue(key, out object v))
                    return v;
            throw new COMException("No value for " + key, unchecked((int)0x80004005));
        }
    }

    public class SystemInfo : IUASystemInfo
    {
        public bool SoIsARM()
        {
            Architecture a = RuntimeInformation.OSArchitecture;
            return a == Architecture.Arm || a == Architecture.Arm64;
        }
    }

    /// <summary>Runs no action it is asked to run; keeps cached actions by a new id.</summary>
    public class ActionManager : PSUAApiLib.IUAAction, ALNEROApiLib.IUAAction
    {
        public Dictionary<string, INDKExtendedAction> Cache { get; } = new Dictionary<string, INDKExtendedAction>();

        public object Exec(string action, object args) { return null; }

        public string AddToActionCache(INDKExtendedAction action)
        {
            string id = Guid.NewGuid().ToString("B").ToUpperInvariant();
            lock (Cache)
                Cache[id] = action;
            return id;
        }
    }
}
