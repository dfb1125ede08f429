// Stand-in for NdkCoreApiLib, the COM interop library of the host suite's NDK core: the interfaces
// the program calls (collections, events, notifications, the application context, listeners).
// The working objects behind them are the NDK host stand-in's (stubs/NdkHost).
using System.Collections;
using System.Runtime.InteropServices;

namespace NdkCoreApiLib
{
    public interface INDKObject
    {
    }

    public interface INDKCollection : IEnumerable
    {
    }

    /// <summary>Element a map's enumerator yields.</summary>
    public interface INDKPair
    {
        object First { get; }
        object Second { get; }
    }

    public interface INDKStringMap : INDKCollection
    {
        int Count { get; }
        object GetElement(string key);
        void GetElement(string key, ref string value);
        void SetElement(string key, object value);
        bool Contains(string key);
        object GetElementAt(int index);
        object GetKeyAt(int index);
        void GetJSONString(ref string json);
    }

    public interface INDKList : INDKCollection
    {
        int Count { get; }
        void Add(object item);
        object GetAt(int index);
        int GetSize();
    }

    public interface INDKVariantMap : INDKCollection
    {
        int Count { get; }
        object GetElement(uint index);
        void SetElement(object key, object value);
    }

    public interface INDKEvent
    {
        object GetEventData();
        void SetEventData(object data);
        object GetNDKEventNameFromType(uint type, int flag);
        void SetTypeObject(object type);
        void SetVariant(string name, INDKObject value);
    }

    [ComVisible(true)]
    public interface INDKListener
    {
        void Notify(INDKEvent evt);
    }

    public interface INDKAnalysisElement
    {
        void Insert(string key, object value);
    }

    public interface INDKExtendedAction
    {
        void Insert(string key, object value);
        void SetElement(string key, object value);
    }

    public interface INDKNotification
    {
        void AddAsConsumer(INDKList ids);
        void RemoveAsConsumer(INDKList ids);
        void AddNotificationListener(INDKListener listener);
        void RemoveNotificationListener(INDKListener listener);
        void Send(INDKNotificationData data);
    }

    public interface INDKNotificationData
    {
        object GetElement(string key);
        void SetElement(string key, object value);
    }

    public interface INDKMalwareInfo
    {
        object GetElement(string key);
    }

    public interface INDKMalwareInfoService
    {
        INDKList GetMalwareInfo(INDKList ids);
    }

    public interface INDKConfiguration
    {
        object Get(int group, int id);
    }

    /// <summary>The host's object factory; code takes it from a managed object by QueryInterface on its GUID.</summary>
    [ComVisible(true), Guid("69861DE7-B39E-4969-96C9-6F2EB4E523A0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INDKApplicationContext
    {
        void Initialize(string catalog);
        object Get(string objName);
    }
}
