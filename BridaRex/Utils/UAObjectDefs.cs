namespace BridaRex.Utils
{
    /// <summary>
    /// Class with definitions about ua object ids. This ids are used as proxy between
    /// different languages.
    /// </summary>
    class UAObjectDefs
    {
        /// <summary>
        /// Default context.
        /// </summary>
        public const string NDK_DEFAULT_CONTEXT = "DefaultContext";

        /// <summary>
        /// Lead to an interface ICCServiceManager. 
        /// </summary>
        public const string NDK_PLUGNAME_SERVICE_MANAGER = "UA.ServiceManager";

        /// <summary>
        /// Lead to an interface IPSCCInformation. 
        /// </summary>
        public const string NDK_PLUGNAME_PSUAINFO = "UA.ProductInfo";

        /// <summary>
        /// Keys for the action-manager plug-ins. The systray one is a separate object with its own
        /// key.
        /// </summary>
        public const string NDK_PLUGNAME_PSUAACTION = "UA.ActionManager";

        public const string NDK_PLUGNAME_PSUAACTION_SYSTRAY = "UA.Systray.ActionManager";

        /// <summary>
        /// Lead to an interface IPSCCErrorManager. 
        /// </summary>
        public const string NDK_PLUGNAME_PSUAERROR = "UA.ErrorManager";

        /// <summary>
        /// Lead to an interface IPSCCTranslator.
        /// </summary>
        public const string NDK_PLUGNAME_PSUATRANSLATOR = "UA.TranslatorManager";

        /// <summary>
        /// Lead to an interface IPSCCAutoDiag.
        /// </summary>
        public const string NDK_PLUGNAME_PSUAADIAG = "UA.AutoDiagnostic";

        /// <summary>
        /// Lead to an interface IPSCCNotifications.
        /// </summary>
        public const string NDK_PLUGNAME_NOTIFICATIONS = "UA.Notifications";

        /// <summary>
        /// Key for the session-manager plug-in.
        /// </summary>
        public const string NDK_PLUGNAME_SESSION_MANAGER = "UA.SessionManager";

        /// <summary>
        /// Lead to an interface Ndk.CalbackWatcher.
        /// </summary>
        public const string NDK_PLUGNAME_ALERTMANAGER = "UA.AlertManager";

        /// <summary>
        /// Lead to an interface INDKObjectManager, this object manage Alerts
        /// </summary>
        public const string NDK_PLUGNAME_ALERTPOOL = "UA.AlertPool";
        /// <summary>
        /// Lead to an interface INDKObjectManager.
        /// </summary>
        public const string NDK_PLUGNAME_ALERTPOOL_IN = "UA.AlertPool.In";

        /// <summary>
        /// Lead to an interface PSCC.SysTray.ISysTray.
        /// </summary>
        public const string NDK_PLUGNAME_SYSTRAY = "UA.SysTray";

        /// <summary>
        /// Lead to an interface IPSCCActions.
        /// </summary>
        public const string NDK_PLUGNAME_GLOBALACTIONS = "UA.ServiceActions";

        /// <summary>
        /// Lead to an interface ICCWatchdogServer
        /// </summary>
        public const string NDK_PLUGNAME_WATCHDOG_SERVER = "UA.WatchdogServer";

        /// <summary>
        /// Lead to an interface ICCWatchdogClient
        /// </summary>
        public const string NDK_PLUGNAME_WATCHDOG_CLIENT = "UA.WatchdogClient";

        /// <summary>
        /// Lead to an interface PSCC.Alerts.Alerts
        /// </summary>
        public const string NDK_PLUGNAME_UI_ALERTMANAGER = "UA.UIAlerts";

        /// <summary>
        /// Lead to an interface IPSCCAdiagClient.
        /// </summary>
        public const string NDK_PLUGNAME_ADIAGNOSTICCLIENT = "UA.ClientDiagnostic";

        /// <summary>
        /// Lead to an interface PSCC.ProcessList.NDK.PSCCProcessList.
        /// </summary>
        public const string NDK_PLUGNAME_PROCESSLIST = "UA.ProcessList";

        /// <summary>
        /// Lead to an interface PSCC.SystemInfo.SystemInformation.
        /// </summary>
        public const string NDK_PLUGNAME_SYSTEMINFO = "UA.SystemInfo";

        /// <summary>
        /// Lead to an interface PSDA_Config.PSDAConfiguration
        /// </summary>
        public const string NDK_PLUGNAME_CONFIGMGR = "UA.Config";

        /// <summary>
        /// Lead to an interface IPSCCThread.
        /// </summary>
        public const string NDK_PLUGNAME_THREADPOOL = "UA.ThreadPool";

        /// <summary>
        /// Lead to an interface IUAThreadScheduler.
        /// </summary>
        public const string NDK_PLUGNAME_SCHEDULER = "UA.Scheduler";

        /// <summary>
        /// Lead to an interface IUABannerNotifier.
        /// </summary>
        public const string NDK_PLUGNAME_BANNERNOTIFIER = "UA.BannerNotifier";
        /// <summary>
        /// Lead to an interface IUABannerDownloader. 
        /// </summary>
        public const string NDK_PLUGNAME_BANNERDOWNLOADER = "UA.BannerDownloader";

        /// <summary>
        /// Lead to an interface IPSCCIProductRedirectorUrls
        /// </summary>
        public const string NDK_PLUGNAME_REDIRECTOR_URLS = "UA.ProductRedirectorUrls";

        /// <summary>
        /// Lead to an interface ICCServiceAction.
        /// </summary>
        public const string UA_ACTION_TASK = "UA.ActionTask";

        /// <summary>
        /// Lead to an interface ICCConsole
        /// </summary>
        public const string UA_CONSOLE_LIBRARY = "ConsoleLibrary";

        /// <summary>
        /// Lead to an interface INDKMemberCaller 
        /// </summary>
        public const string UA_CONSOLE_SHOWFUNCTION = "ConsoleShowFunction";

        /// <summary>
        /// Lead to an interface INDKObjectManager. 
        /// </summary>
        public const string NDK_PLUGNAME_DELAYEDTASK = "UA.DelayedTask";

        /// <summary>
        /// Lead to an interface INDKObjectManager. 
        /// </summary>
        public const string NDK_PLUGNAME_SUSCRITOBJECT = "UA.SuscriptorObject";

        /// <summary>
        /// Lead to an interface IPSCCUserInfo.
        /// </summary>
        public const string NDK_PLUGNAME_USERINFO = "UA.UserInfo";

        /// <summary>
        /// Lead to an interface IPSCCInformation. 
        /// </summary>
        public const string NDK_PLUGNAME_PSUAINFO_EXTERN = "UA.Service.ProductInfo";

        /// <summary>
        /// Lead to an interface IPSProductInformationHandler. 
        /// </summary>
        public const string NDK_PLUGNAME_PRODUCTINFOHANDLER = "UA.ProductInfoHandler";

        /// <summary>
        /// Lead to an interface IPSProductInfoLanguageMap. 
        /// </summary>
        public const string NDK_PLUGNAME_LANGID_MAP = "ProinfoLanguage";

        /// <summary>
        /// Lead to an interface IPSCCServiceActions. 
        /// </summary>
        public const string UA_SERVICE_ACTION = "UA.Service.UAAction";

        /// <summary>
        /// Lead to an interface UA.IUACampaign. 
        /// </summary>
        public const string UA_CAMPAIGN = "UA.Campaign";

        /// <summary>
        /// Lead to an interface UA.IUAAdminUtils. 
        /// </summary>
        public const string UA_ADMIN_PRODUCT_UTILS = "UA.AdminProductsUtls";

        /// <summary>
        /// Keys for systray hint texts, hint format and status images. Other code must use these
        /// exact strings to look the objects up.
        /// </summary>
        public const string UA_SYSTRAY_PROTECTION_HINT_TEXTS = "UA.SysTrayHintProtectionText";

        public const string UA_SYSTRAY_FORMAT_HINT = "UA.FormatSysTrayHint";

        public const string UA_SYSTRAY_IMAGE_STATUS = "SysTrayStatusImages";        

        /// <summary>
        /// Lead to an interface PSCC.ISObject. 
        /// </summary>
        public const string UA_AUTOPLAY_SCAN_TEXT = "AutoPlayScan_NativeText";

        /// <summary>
        /// Lead to an interface PSCC.ISObject. 
        /// </summary>
        public const string UA_AUTOPLAY_PROVIDER_TEXT = "AutoPlayProvider_NativeText";

        /// <summary>
        /// Lead to an interface IUAWDeviceUSBNotif
        /// </summary>
        public const string UA_DEVICEUSB_NOTIF = "UA.DeviceUSBNotif";

        /// <summary>
        /// Lead to an interface IUAWBrowserParams
        /// </summary>
        public const string UA_BROWSERPARAMS = "UA.BrowserParams";

        /// <summary>
        /// Lead to an interface UA.IUARiskToSecurityLevel
        /// </summary>
        public const string UA_RISK_TO_SECURITY_LEVEL = "UA.RiskToSecurityLevel";

        /// <summary>
        /// Lead to an interface UA.IUACacheWifiAudit
        /// </summary>
        public const string UA_CACHEWIFIAUDIT = "UA.CacheWifiAudit";

        /// <summary>
        /// Lead to an interface UA.IUACacheWifiAuditListener
        /// </summary>
        public const string UA_CACHEWIFIAUDITLISTENER = "UA.WifiAuditCacheListener";
    }
}
