// Stand-in for the host suite's VPN client definitions (in its PSCCGUIUtilsLib, PSUAApiLib and
// PSUAConsole libraries): the config ids, status codes, plan types and result codes the VPN manager
// uses. The values are the stand-in's own, kept consistent with one another: free plan = 1 (a type
// above 1 is paid), status 0 disconnected, 1 disconnecting, 2 connected, 3 connecting, result 0 success.

namespace PSCCGUIUtilsLib
{
    /// <summary>Config ids of the VPN settings the console shows.</summary>
    public enum GUIConfig : uint
    {
        INTERFACECFG_VPN_AUTOSTART = 0x04020001,
        INTERFACECFG_VPN_INSTALL_STATUS,
        INTERFACECFG_VPN_KILLSWITCH_ENABLED
    }

    /// <summary>Values of INTERFACECFG_VPN_INSTALL_STATUS.</summary>
    public enum VPNInstallStatus : uint
    {
        VPN_STATUS_NOT_INSTALLED = 0,
        VPN_STATUS_INSTALLING = 1,
        VPN_STATUS_INSTALLED = 2
    }

    /// <summary>Ids of the settings the NDK configuration (INDKConfiguration.Get(0, id)) holds.</summary>
    public static class ConfigurationUtilsHelper
    {
        public enum UTILS_CONFIG_TYPE
        {
            UTILS_CONFIG_OAUTH_CLIENT_ID = 0x0500,
            UTILS_CONFIG_OAUTH_CLIENT_SECRET,
            UTILS_CONFIG_WEB_OAUTH_SERVER,
            UTILS_CONFIG_WEB_OAUTH_AUTHORIZE_PATH,
            UTILS_CONFIG_WEB_OAUTH_TOKEN_PATH
        }
    }

    /// <summary>Log areas of the host's components.</summary>
    public static class ComponentsId
    {
        public const string VPN_CLIENT_AREA = "VPN_CLIENT_AREA";
    }
}

namespace PSUAApiLib
{
    /// <summary>Connection status codes sent to the status listeners.</summary>
    public enum ConnectionStatus : uint
    {
        CONNECTION_DISCONNECTED = 0,
        CONNECTION_DISCONNECTING = 1,
        CONNECTION_CONNECTED = 2,
        CONNECTION_CONNECTING = 3
    }

    public enum VPNState : uint
    {
        Disconnected = 0,
        Connected = 2,
        Connecting = 3
    }

    /// <summary>VPN plan type of the licence; NONE: no VPN.</summary>
    public enum VPN_TYPES : uint
    {
        NONE = 0
    }

    public static partial class Constants
    {
        /// <summary>Results of the VPN module's operations.</summary>
        public enum ModuleRetCode : uint
        {
            SUCCESS = 0,
            INVALID_PARAM,
            HTTP_REQUEST_ERROR,
            HTTP_INTERNAL_REQUEST_ERROR,
            ERR_LOGIN_REQUIRED,
            ERR_SUBSCRIPTION,
            LOGIN_ATTEMPTS_EXCEEDED
        }

        /// <summary>VPN service types; above SVT_BASIC_VPN is paid.</summary>
        public enum CChronoVPN_ServiceType : uint
        {
            SVT_BASIC_VPN = 1
        }
    }
}

namespace PSUAConsole.Model.Constants
{
    public enum VPNStatus : uint
    {
        VPNSTATUS_DISCONNECTED = 0,
        VPNSTATUS_CONNECTED = 2,
        VPNSTATUS_CONNECTING = 3
    }

    /// <summary>NDK event types the VPN service sends.</summary>
    public enum VPNNDKEvent : uint
    {
        VPN_UA_SERVICE_ACTIVATE_VPN_RESULT = 0x0400A001
    }

    public enum SUBSCRIPTION_PLANS : uint
    {
        FREE = 1
    }
}

namespace PSUAConsole.Common.Enums
{
    public enum VPNProd : uint
    {
        Free = 1
    }

    /// <summary>Config ids of the VPN service's own entries.</summary>
    public enum VpnConfigEntryId : uint
    {
        VPN_CONFIG_KEEP_SESSION_ALIVE = 0x04030001,
        VPN_CONFIG_RESTART_UACS
    }
}
