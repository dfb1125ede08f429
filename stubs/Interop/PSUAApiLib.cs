// Stand-in for PSUAApiLib, the COM interop library of the host suite's UA service layer: the
// service interface the program's COM classes implement (IUAService), the ones it calls (service
// manager, config, session manager, product info, system info, actions) and the names and error
// codes its VPN manager uses. The working objects are the NDK host stand-in's (stubs/NdkHost).
using NdkCoreApiLib;

namespace PSUAApiLib
{
    public interface IUAService
    {
        void Start();
        void Stop();
    }

    public interface IUAServiceManager
    {
        void Start();
        void Stop();
    }

    public interface IUAConfig
    {
        object Get(object item, object reserved);
        void Set(object item, object reserved, object value);
    }

    public interface IUASessionManager
    {
        void GetRegisteredClientsCount(ref int count);
    }

    public interface IUAInfo
    {
        object GetProductData(string key);
        object GetProductInfo(string key, object a, object b, string def);
        object GetWhiteLabelInfo(string key, object a, string def);
    }

    public interface IUASystemInfo
    {
        bool SoIsARM();
    }

    public interface IUAAction
    {
        object Exec(string action, object args);
        string AddToActionCache(INDKExtendedAction action);
    }

    /// <summary>Names of the host objects and data keys the VPN manager asks for.</summary>
    public static partial class Constants
    {
        public const string NDKCORE_CONFIG_OBJ = "PSCCGUIUtils.Config";
        public const string NDKCORE_STRINGMAP_OBJ = "Ndk.StringMap";
        public const string NDKEventObject = "Ndk.Event";
        public const string NDKNOTIFICATION = "Ndk.Notification";
        public const string NDKNOTIFICATIONDATA = "Ndk.NotificationData";
        public const string NDKNOTIFEVENTIDDATA = "EventID";
        public const string NDKNOTIFSHOWUSER = "ShowToUser";
        public const string NDKNOTIFREPORT = "Report";
        public const string NDKNOTIFALERT = "Alert";
        public const string VPNCLIENT_CATEGORY = "VPNCLIENT_CATEGORY";
        public const string CONNECTED_COUNTRY_LOCATION_NAME = "cityName";
    }

    public enum Error : uint
    {
        PSUAAPIERROR_SHORT_CONN_INTERNVAL = 0x80040301
    }

    public enum NDKVpnManagerErrors
    {
        // Same numbers as the ERROR codes the authorization class returns (new tokens, same
        // tokens, HTTP error); any other code is an error.
        NDKVPNCLIENT_IAUTHORZATION_OK = 0,
        NDKVPNCLIENT_IAUTHORZATION_ERROR = 6,
        NDKVPNCLIENT_IAUTHORZATION_AUTHERROR = 1,
        NDKVPNCLIENT_IAUTHORZATION_EXTENDED_HTTP_ERROR = 5
    }
}
