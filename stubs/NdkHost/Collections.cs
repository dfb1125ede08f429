// Stand-in for the NDK host's core objects (the NdkCoreApiLib coclasses): string map, list,
// variant map and event, kept in memory. The host serves them by name ("Ndk.StringMap", "Ndk.List",
// "Ndk.VariantMap", "Ndk.Event", "Ndk.ExtendedAction", "Ndk.AnalysisElement", "Ndk.NotificationData").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace NdkCoreApiLib
{
    /// <summary>Key/value element a map's enumerator yields.</summary>
    public class NDKPair : INDKPair
    {
        public NDKPair(object first, object second) { First = first; Second = second; }
        public object First { get; }
        public object Second { get; }
    }

    /// <summary>Ordered string-keyed map; also serves as variant map, extended action, analysis element and notification data.</summary>
    [ComVisible(true)]
    public class NDKStringMap : INDKStringMap, INDKVariantMap, INDKExtendedAction, INDKAnalysisElement,
        INDKNotificationData, INDKMalwareInfo, INDKObject
    {
        private readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        public int Count { get { lock (items) return items.Count; } }

        public object GetElement(string key)
        {
            lock (items)
            {
                int i = IndexOf(key);
                return i < 0 ? null : items[i].Value;
            }
        }

        public void GetElement(string key, ref string value)
        {
            object v = GetElement(key);
            if (v != null)
                value = Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public void SetElement(string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            lock (items)
            {
                int i = IndexOf(key);
                if (i < 0)
                    items.Add(new KeyValuePair<string, object>(key, value));
                else
                    items[i] = new KeyValuePair<string, object>(key, value);
            }
        }

        public bool Contains(string key) { lock (items) return IndexOf(key) >= 0; }

        public object GetElementAt(int index) { lock (items) return items[index].Value; }

        public object GetKeyAt(int index) { lock (items) return items[index].Key; }

        public void GetJSONString(ref string json) { json = Json.Write(this); }

        public void Insert(string key, object value) { SetElement(key, value); }

        object INDKVariantMap.GetElement(uint index) { return GetElementAt((int)index); }

        void INDKVariantMap.SetElement(object key, object value) { SetElement(Convert.ToString(key, CultureInfo.InvariantCulture), value); }

        public IEnumerator GetEnumerator()
        {
            lock (items)
                return items.Select(p => (object)new NDKPair(p.Key, p.Value)).ToArray().GetEnumerator();
        }

        private int IndexOf(string key)
        {
            return items.FindIndex(p => p.Key == key);
        }
    }

    /// <summary>Variant map: a map whose keys need not be strings.</summary>
    public class NDKVariantMap : NDKStringMap
    {
    }

    [ComVisible(true)]
    public class NDKList : INDKList, INDKObject
    {
        private readonly List<object> items = new List<object>();

        public int Count { get { lock (items) return items.Count; } }

        public void Add(object item) { lock (items) items.Add(item); }

        public object GetAt(int index) { lock (items) return items[index]; }

        public int GetSize() { return Count; }

        public IEnumerator GetEnumerator() { lock (items) return items.ToArray().GetEnumerator(); }
    }

    /// <summary>An event: its data, its type and the named values set on it.</summary>
    [ComVisible(true)]
    public class NDKEvent : INDKEvent, INDKObject
    {
        public object Data { get; private set; }
        public object Type { get; private set; }
        public Dictionary<string, INDKObject> Variants { get; } = new Dictionary<string, INDKObject>();

        public object GetEventData() { return Data; }

        public void SetEventData(object data) { Data = data; }

        public object GetNDKEventNameFromType(uint type, int flag) { return "NDK_EVENT_" + type.ToString(CultureInfo.InvariantCulture); }

        public void SetTypeObject(object type) { Type = type; }

        public void SetVariant(string name, INDKObject value) { lock (Variants) Variants[name] = value; }
    }

    /// <summary>JSON text of maps and lists (GetJSONString).</summary>
    internal static class Json
    {
        public static string Write(object value) { return JsonConvert.SerializeObject(Tree(value)); }

        /// <summary>Maps become dictionaries and lists lists; numbers, flags and text stay, other values become their text.</summary>
        private static object Tree(object value)
        {
            switch (value)
            {
                case null:
                case bool _:
                case string _:
                    return value;
                case INDKStringMap map:
                    var dict = new Dictionary<string, object>();
                    for (int i = 0; i < map.Count; i++)
                        dict[map.GetKeyAt(i).ToString()] = Tree(map.GetElementAt(i));
                    return dict;
                case IEnumerable list:
                    return list.Cast<object>().Select(Tree).ToList();
                case IConvertible _ when !(value is Enum) && !(value is char) && !(value is DateTime):
                    return value;
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
