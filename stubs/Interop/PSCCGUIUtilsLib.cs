// Stand-in for PSCCGUIUtilsLib, the COM interop library of the host suite's GUI utilities: the
// interfaces the program calls (config, console, firewall, wifi, alert pool …) and the ones its COM
// classes implement (IVPNManager, IAuthorization, IGoogleTracker, IActionCenterToastManager).
// The working objects behind the called ones are the NDK host stand-in's (stubs/NdkHost).
using NdkCoreApiLib;

namespace PSCCGUIUtilsLib
{
    /// <summary>Config ids of the VPN client's interface settings (values of the stand-in's own).</summary>
    public enum ConfigGroup : uint
    {
        INTERFACECFG_VPN_COUNTRY = 0x04010001,
        INTERFACECFG_VPN_REQUIRE_SYSTEM_RESTART,
        INTERFACECFG_VPN_STARTUP_UNSECURE_NETWORK,
        INTERFACECFG_VPN_TIMER_REFRESH_TOKENS_ENABLED,
        INTERFACECFG_VPN_TOKEN,
        INTERFACECFG_VPN_TOKEN_ALTERNATE,
        INTERFACECFG_VPN_TOKEN_EXPIRATION,
        INTERFACECFG_VPN_TRAFIC_PERCENTAGE_TO_NOTIFY_USER
    }

    // Implemented by the program's COM classes.

    public interface IVPNManager
    {
        void Activate(INDKListener pListener, object vOptions);
        object ActivateSync(bool vOnlyReturnErrorCode, object vOptions);
        void AddStatusConnectionChange(INDKListener pListener);
        void AddTrafficInfoChange(INDKListener pListener);
        void Deactivate(INDKListener pListener, object vOptions);
        object GetAutoStart();
        bool GetConfigRequiredRestart();
        object GetConnectedCountry();
        void GetCountries(INDKListener pListener);
        object GetCurrentCountry();
        object GetKillSwitchEnabled();
        object GetRealConnectedCountry();
        object GetStatus();
        void GetTrafficInfo(INDKListener pListener);
        void HasInternetConnection(object vListener);
        void HasUnlimitedTraffic(INDKListener pListener);
        bool InstallVPN();
        bool IsLoginBanned();
        bool IsVPNInstalled();
        bool IsVPNInstalling();
        void LoginIsRequired(INDKListener pListener);
        void NotifyShutdown(object vInfo);
        void RefreshBannedStatus(object vListener);
        void RemoveStatusConnectionChange(INDKListener pListener);
        void RemoveTrafficInfoChange(INDKListener pListener);
        bool RequireRestart();
        void SetAutoStart(object vValue);
        void SetConfigRequireRestart(bool value);
        bool SetCountry(object vCountry);
        void SetKillSwitchEnabled(object vStatus);
        void SetVPNRestartMarkValueOnRegistry();
        bool UpdateConfigCountry(string vCountry);
        void UpdateTokens(object newToken, object newRefreshToken, object expirationUnixTime);
    }

    public interface IAuthorization
    {
        object Login(object loginParams);
        void LoginAsync(object loginParams, INDKListener pListener);
        object RefreshToken(object loginParams);
        void RefreshTokenAsync(object loginParams, INDKListener pListener);
    }

    public interface IGoogleTracker
    {
        void ecommerceItem(string trackingID, string id, string name, string price, string quantity, string code, string category, string currency);
        void ecommerceTransaction(string trackingID, string id, string affiliation, string revenue, string shipping, string tax, string currency);
        void trackEvent(string trackingID, string category, string action, string label, string value);
        void trackException(string trackingID, string description, bool fatal);
        void trackPage(string trackingID, string hostname, string page, string title);
        void trackScreenSpecificVisit(string trackingID, string mainScreenName, string secondaryScreenName, string thirdScreenName);
        void trackScreenVisit(string trackingID, string screenName);
        void trackSocial(string trackingID, string action, string network, string target);
    }

    public interface IActionCenterToastManager
    {
        void RemoveActionCenterNotifications(bool allUsers);
        void LaunchToast(INDKStringMap alertGroupData);
    }

    // Called by the program; served by the NDK host.

    public interface ICCGUIConfig
    {
        object GetConfigValue(object id);
        void SetConfigValue(object id, object value);
        void SetValue(string name, object value);
        object IsAvEnabled();
    }

    public interface ICCGUIConsole
    {
        object GetWhiteMarkContent(string name, uint kind);
        void RegisterSuscription(string id, INDKListener listener);
        void UnregisterSuscription(string id, INDKListener listener);
        string TranslateText(string text);
    }

    public interface ICCGUIExtTools
    {
        void Install(string tool, INDKListener listener);
        object IsInstalled(string tool);
        object IsInstalling(string tool);
        void Launch(string tool);
    }

    public interface ICCGUIFirewall
    {
        void EnableFW(INDKListener listener);
        void DisableFW(INDKListener listener);
        void AddChangeProtectionStatus(INDKListener listener);
        void AddFirewallCountersRefreshListener(INDKListener listener);
        void RemoveFirewallCountersRefreshListener(INDKListener listener);
        object GetCurrentZone();
        void SetCurrentZone(ref object zone);
        object GetFirewallCounters();
        object GetFirewallLastBlockedProcs();
        object GetStatus();
        object IsProtFwChangingStatus();
        void RefreshFirewallCounters();
        void ExportAllRules(string path, INDKListener listener);
        object CreateNewRule();
        object GetRule(string guid);
        void SetNewRule(ref object rule);
        /// <summary>Every rule, as an INDKList of INDKStringMap ("GUID" and the values by setter name; DialogFirewallRulesDisplayModel).</summary>
        object GetRules();
    }

    public interface ICCGUIRule
    {
        object GetGUID();
        void SetAction(int action);
        void SetDescript(string descript);
        void SetDirection(int direction);
        void SetICMPValues(INDKList values);
        void SetIPDestiny(string ip);
        void SetIPSource(string ip);
        void SetMACDestiny(string mac);
        void SetMACSource(string mac);
        void SetPath(string path);
        void SetPathType(int pathType);
        void SetPortDestiny(string port);
        void SetPortSource(string port);
        void SetPriority(uint priority);
        void SetProtocolType(uint protocol);
        void SetZone(int zone);
    }

    public interface ICCGUIAlertPoolMgr
    {
        object GetActionCenterAlerts();
        void AddClient(uint id, INDKListener listener);
        void RemoveClient(INDKListener listener);
        void DiscardAlert(string guid, uint id);
    }

    public interface ICCGUIAdminProductsUtils
    {
        object GetProtectionStatus(object protectionId);
    }

    public interface ICCGUIAv
    {
        object GetAnalyzedCounter();
    }

    public interface ICCGUIParentalCtrlInfo
    {
        void SetUserState(string user, bool enabled, INDKListener listener);
    }

    public interface ICCGUIProductInfo
    {
        object GetMUID();
        object GetCountryID();
        object GetInstallationDateTime();
        object GetModuleStatus(string module);
    }

    public interface ICCGUIProxy
    {
        object GetProxyConfig();
    }

    public interface ICCGUITrackingEvts
    {
        void InitializeTrackingSystem(string data);
        void SendEventTrack(string evt, INDKStringMap data);
    }

    public interface ICCGUIUrls
    {
        void LaunchUrl(object a, object b, object c, object d);
    }

    public interface ICCGUIUsb
    {
        object GetListUsbDevices();
        void RefreshListUsbDevices(INDKListener listener);
        void CmdActionVaccinate(INDKListener listener, string drive);
    }

    public interface ICCGUIGenericListener
    {
        void SetListener(INDKListener managed);
    }

    public interface ICGUIWifi
    {
        object IsWifiMonEnabled();
        void SetDeviceAlias(string mac, string alias);
        void SetDeviceTrustLevel(string mac, object level);
        void SetNetworkInspectable(string ssid, bool inspectable);
    }

    public interface ICGUIInterfazDMP
    {
        object IsLaptop();
    }

    public interface ICGUIMinerva
    {
        object GetMode();
    }

    public interface ICGUINews
    {
        object GetNews();
    }

    public interface ICGUIProdAdiag
    {
        void AddListener(INDKListener listener);
        void RemoveListener(INDKListener listener);
        object IsPlatFormServiceAvailable();
        object IsProductServRunning();
        object GetNotifications();
    }
}
