/*
 * Holds the product's configuration key names and works out where its files and settings live on
 * the machine. ProductInfoDefines is a flat set of string keys: general attributes, analytics,
 * module switches, upselling, activation and notification settings, plus the block names of the
 * product-info XML. ProductPaths reads the install key under HKEY_LOCAL_MACHINE, picking the
 * 64-bit or 32-bit key path by operating-system bitness, to find the data folder, install folder
 * and language. The three XML and data file getters build on getRawPath, which, like
 * getImagesPath, builds on getCommonAppDataPath. As a result, each call reads the registry again
 * and nothing is cached.
 */
using PSUAApiLib;
using System;
using BridaRex.ViewModel;

namespace BridaRex.Utils
{
    /// <summary>
    /// The string value, not the constant name, is the key, and the two differ in places. For
    /// example, IS_INGAME_MODE_ENABLED holds IsGameModeEnabled and MY_ACCOUNT_NOT_IF_ENABLED holds
    /// MyAccountNotifEnabled.
    /// </summary>
    internal class ProductInfoDefines
    {
        #region StaticParams
        //Attributes
        public const String ALLOW_RENEWALS = "AllowRenewal";
        public const String ALLOW_SHOPPING = "AllowShopping";
        public const String HAS_UPSELLING = "HasUpselling";
        public const String HAS_INAPP_SHOP = "HasInAppShop";
        public const String HAS_MYACCOUNT = "HasMyAccount";
        public const String HAS_SOCIAL_NETWORKS = "HasSocialNetworks";
        public const String HAS_SUPPORT_FORUM = "HasSupportForum";
        public const String HAS_SHARED_IDEAS = "HasSharedIdeas";
        public const String HAS_MYPRODUCTS = "HasMyProducts";
        public const String HAS_DOWNLOAD_AREA = "HasDownloadArea";
        public const String HAS_PROACTIVE_INFO = "HasProactiveInfo";
        public const String HAS_NEWS = "HasNews";
        public const String ALLOW_DISABLE_PROACTIVE_INFO = "AllowDisableProactiveInfo";
        public const String HAS_PRODUCT_BANNER_DOWNLOAD = "HasProductBannerDownload";
        public const String HAS_UNINSTALL_SURVEY = "HasUninstallSurvey";
        public const String HAS_VERSION_TYPE_CHANGEABLE = "HasVersionTypeChangeable";
        public const String ASK_COMMERCIAL = "AskCommercial";
        public const String IS_PREINSTTAL_VERSION = "IsPreInstalledVersion";
        public const String HAS_MYACCOUNT_OBLIGATORY = "HasMyAccountObligatory";
        public const String HAS_ALERT_CAMPAIGNS = "HasAlertCampaigns";
        public const String HAS_BANNER_CAMPAIGNS = "HasBannerCampaigns";
        public const String HAS_SPLASH_CAMPAIGNS = "HasSplashCampaigns";
        public const String ALLOW_DEACTIVATE_ALERT_CAMPAIGNS = "AllowDeactivateAlertCampaigns";
        public const String ALLOW_DEACTIVATE_BANNER_CAMPAIGNS = "AllowDeactivateBannerCampaigns";
        public const String ALLOW_DEACTIVATE_SPLASH_CAMPAIGNS = "AllowDeactivateSplashCampaigns";
        public const String HAS_POWERED_BY_PANDA = "HasPoweredByPanda";
        public const String IS_PRODUCT_ADMINISTRATED = "IsProductAdministrated";
        /// <summary>
        /// The key's own string marks this value as minutes, while
        /// DATASHIELD_AUTO_WIZARD_DELAY_DAYS and APP_CONTROL_AUTO_WIZARD_DELAY_DAYS further down
        /// name day counts.
        /// </summary>
        public const String TIMEOUT_LOGIN_ADMIN_TOOLS_MINUTES = "TimeoutLoginAdminToolsInMinutes";
        public const String IS_INGAME_MODE_ENABLED = "IsGameModeEnabled";
        public const String IS_INGAME_MODE_IN_INTERFACE = "IsGameModeInInterface";
        public const String INGAME_MODE_BLOCK_INFO_ALERT = "InGameModeBlockInfoAlert";
        public const String INGAME_MODE_BLOCK_ASK_ALERT = "InGameModeBlockAskAlert";
        public const String INGAME_MODE_BLOCK_PROACTIVE_ALERT = "InGameModeBlockProactiveAlert";
        public const String HAS_ACTIVATION_WELCOME_PAGE = "HasActivationWelcomePage";
        public const String HAS_METRO_FUNCTIONALITY = "HasMetroFunctionality";
        public const String HAS_DATASHIELD_WIZARD = "HasDataShieldWizard";
        public const String HAS_APP_CONTROL_WIZARD = "HasAppControlWizard";
        public const String DATASHIELD_AUTO_WIZARD_DELAY_DAYS = "DataShieldAutoWizardDelayDays";
        public const String APP_CONTROL_AUTO_WIZARD_DELAY_DAYS = "AppControlAutoWizardDelayDays";
        public const String USE_CUSTOM_HEADER_HOME = "UseCustomHeaderHomeImages";
        public const String SHOW_USER_INTERFACE_ALWAYS = "ShowUserInterfaceAlways";
        public const String HAS_INAPP_UPSELLING = "HasInAppUpselling";
        public const String HAS_LOGO_IMAGES_ON_HEADER = "HasLogoImagesOnHeader";
        public const String HAS_BACKGROUND_BLURRED = "HasBackgroundBlurred";
        public const String OFFER_SUBSCRIPTION="OfferSubscription";
        public const String HAS_INAPP_MYACCOUNT = "HasInAppMyAccount";
        public const String HAS_PRODUCT_LANG_CHANGE = "HasProductLangChange";
        public const String HAS_NOTIFICATION_CENTER = "HasNotificationCenter";
        //Analytics Keys
        public const String ANALYTICS_ID = "AnalyticsId";
        /// <summary>
        /// The Analytics...Property keys split analytics settings by topic: installs,
        /// notifications, campaigns, alive, page visits, license, external data, scan and
        /// connection retries. They sit next to the single AnalyticsId key.
        /// </summary>
        public const String ANALYTICS_GENERIC_PROPERTY = "AnalyticsDefaultProperty";
        public const String ANALYTICS_INSTALLS_PROPERTY = "AnalyticsInstallProperty";
        public const String ANALYTICS_NOTIFICATIONS_PROPERTY = "AnalyticsNotificationsProperty";
        public const String ANALYTICS_CAMPAIGNS_PROPERTY = "AnalyticsCampaignsProperty";
        public const String ANALYTICS_ALIVE_PROPERTY = "AnalyticsAliveProperty";
        public const String ANALYTICS_PAGE_VISITS_PROPERTY = "AnalyticsPageVisitsProperty";
        public const String ANALYTICS_LICENSE_PROPERTY = "AnalyticsLicenseProperty";
        public const String ANALYTICS_EXT_DATA_PROPERTY = "AnalyticsExtDataProperty";
        public const String ANALYTICS_SCAN_PROPERTY = "AnalyticsScanProperty";
        public const String ANALYTICS_CONNECTION_RETRIES_PROPERTY = "AnalyticsConnectionRetriesProperty";

        //Modules Enables
        public const String HAS_AV = "HasAV";
        /// <summary>
        /// Module keys mostly come in Has&lt;Module&gt; and HasConfig&lt;Module&gt; pairs, which
        /// keep a module's presence and its configuration entry as separate keys. Rescue kit,
        /// virtual keyboard, password manager, secure delete, file encryption, backup, cloud drive,
        /// remote access, multi-device, proxy, manual update, console password, reports logs and
        /// quarantine have a single key each.
        /// </summary>
        public const String HAS_CONFIG_AV = "HasConfigAV";
        public const String HAS_FIREWALL = "HasFirewall";
        public const String HAS_CONFIG_FIREWALL = "HasConfigFirewall";
        public const String HAS_PROCESS_MONITOR = "HasProcessMonitor";
        public const String HAS_CONFIG_PROCESS_MONITOR = "HasConfigProcessMonitor";
        public const String HAS_USB_VACCINE = "HasUSBVaccine";
        public const String HAS_CONFIG_USB_VACCINE = "HasConfigUSBVaccine";
        public const String HAS_WIFI_MONITOR = "HasWifiMonitor";
        public const String HAS_CONFIG_WIFI_MONITOR = "HasConfigWifiMonitor";
        public const String HAS_RESCUE_KIT = "HasRescueKit";
        public const String HAS_VIRTUAL_KEYBOARD = "HasVirtualKeyboard";
        public const String HAS_PASSWORD_MANAGER = "HasPasswordManager";
        public const String HAS_SECURE_DELETE = "HasSecureDelete";
        public const String HAS_FILE_ENCRYPTION = "HasFileEncryption";
        public const String HAS_BACKUP_ONLINE = "HasBackupOnline";
        public const String HAS_CLOUD_DRIVE = "HasCloudDrive";
        public const String HAS_REMOTE_ACCESS = "HasRemoteAccess";
        public const String HAS_MULTIDEVICES = "HasMultiDevices";
        public const String HAS_DATASHIELD = "HasDataShield";
        public const String HAS_CONFIG_DATASHIELD = "HasConfigDataShield";
        public const String HAS_PARENTAL_CTRL = "HasParentalCtrl";
        public const String HAS_CONFIG_PARENTAL_CTRL = "HasConfigParentalCtrl";
        public const String HAS_TUNEUP = "HasTuneup";
        public const String HAS_CONFIG_TUNEUP = "HasConfigTuneup";
        public const String HAS_APP_CONTROL = "HasAppControl";
        public const String HAS_CONFIG_APP_CONTROL = "HasConfigAppControl";
        public const String HAS_SAFE_BROWSING = "HasSafeBrowsing";
        public const String HAS_CONFIG_SAFE_BROWSING = "HasConfigSafeBrowsing";
        public const String HAS_CONFIG_PROXY = "HasConfigProxy";
        public const String HAS_MANUAL_UPDATE = "HasManualUpdate";
        public const String HAS_CONFIG_CONSOLE_PASSWORD = "HasConfigConsolePasssword";
        public const String HAS_CONFIG_REPORTS_LOGS = "HasConfigReportsLogs";
        public const String HAS_QUARANTINE = "HasQuarantine";
        public const String HAS_ANTITHEFT = "HasAntitheft";
        public const String HAS_CONFIG_ANTITHEFT = "HasConfigAntitheft";

        //Upselling enables
        public const String UPSELLING_AV = "UpsellingAV";
        /// <summary>
        /// Upselling keys follow the Upselling&lt;Module&gt; pattern for the feature modules.
        /// Quarantine, manual update and the configuration-only entries have none.
        /// </summary>
        public const String UPSELLING_FIREWALL = "UpsellingFirewall";
        public const String UPSELLING_PROCESS_MONITOR = "UpsellingProcessMonitor";
        public const String UPSELLING_USB_VACCINE = "UpsellingUSBVaccine";
        public const String UPSELLING_WIFI_MONITOR = "UpsellingWifiMonitor";
        public const String UPSELLING_RESCUE_KIT = "UpsellingRescueKit";
        public const String UPSELLING_VIRTUAL_KEYBOARD = "UpsellingVirtualKeyboard";
        public const String UPSELLING_PASSWORD_MANAGER = "UpsellingPasswordManager";
        public const String UPSELLING_BACKUP_ONLINE = "UpsellingBackupOnline";
        public const String UPSELLING_CLOUD_DRIVE = "UpsellingCloudDrive";
        public const String UPSELLING_REMOTE_ACCESS = "UpsellingRemoteAccess";
        public const String UPSELLING_MULTIDEVICE = "UpsellingMultiDevices";
        public const String UPSELLING_PARENTAL_CTRL = "UpsellingParentalCtrl";
        public const String UPSELLING_DATASHIELD = "UpsellingDataShield";
        public const String UPSELLING_TUNEUP = "UpsellingTuneup";
        public const String UPSELLING_APP_CONTROL = "UpsellingAppControl";
        public const String UPSELLING_SAFE_BROWSING = "UpsellingSafeBrowsing";
        public const String UPSELLING_SECURE_DELETE = "UpsellingSecureDelete";
        public const String UPSELLING_FILE_ENCRYPTION = "UpsellingFileEncryption";
        public const String UPSELLING_ANTITHEFT = "UpsellingAntitheft";

        //Product Activation keys
        public const String HAS_ACTIVATION = "HasActivation";
        /// <summary>
        /// Going by their names, most activation keys are flags (Ask..., Show..., ...NotifEnabled).
        /// DaysToShowDownsellingToFree and MaxTriesForCheckMyAccount name counts instead.
        /// </summary>
        public const String ASK_FOR_ACTIVATION = "AskForActivation";
        public const String ASK_FOR_ACTIVATION_CODE = "AskForActivationCode";
        public const String ASK_FOR_EMAIL = "AskForEMail";
        public const String ASK_FOR_CLIENT_ID = "AskForClientID";
        public const String SHOW_UPDATE_TO_PRO = "ShowUpdateToPro";
        public const String SHOW_ACTIVATION_CODE = "ShowActivationCode";
        public const String SHOW_DOWNSELLING_TO_FREE_ALWAYS = "ShowDownsellingToFreeAlways";
        public const String SHOW_DOWNSELLING_TO_FREE = "ShowDownsellingToFree";
        public const String DAYS_TO_SHOW_DOWNSELLING_TO_FREE = "DaysToShowDownsellingToFree";
        public const String HAS_AUTOACTIVATION = "HasAutoactivation";
        public const String MAX_TRIES_FOR_CHECK_MY_ACCOUNT = "MaxTriesForCheckMyAccount";
        public const String MY_ACCOUNT_NOT_IF_ENABLED = "MyAccountNotifEnabled";
        public const String GRACE_PREACTIVATIONNOTIFENABLED = "GracePreActivationNotifEnabled";
        public const String NO_ACTIVED_NOTIFE_NABLED = "NoActivedNotifEnabled";
        public const String GRACE_POS_ACTIVATION_NOTIF_ENABLED = "GracePosActivationNotifEnabled";
        public const String ACTIVED_NOTIF_ENABLED = "ActivedNotifEnabled";
        public const String PRE_EXPIRATION_NOTIF_ENABLED = "PreExpirationNotifEnabled";
        public const String POS_EXPIRATION_NOTIF_ENABLED = "PosExpirationNotifEnabled";
        public const String PERIOD_PRE_EXPIRATION_NOTIF_ENABLED = "PeriodPreExpirationNotifEnabled";
        public const String PERIOD_POS_EXPIRATION_NOTIF_ENABLED = "PeriodPosExpirationNotifEnabled";
        public const String SHOW_PRE_EXPIRATION_NOTIF_ALWAYS = "ShowPreExpirationNotifAlways";

        // XML Blocks for info xml
        public const String XML_BLOCK_GENERAL = "general";
        /// <summary>
        /// XML element names are case-sensitive, so these lower-case block names must match the
        /// file exactly.
        /// </summary>
        public const String XML_BLOCK_MODULES = "modules";
        public const String XML_BLOCK_LICENSE = "license";
        public const String XML_BLOCK_NOTIFICATIONS = "notifications";


        #endregion
    }

    /// <summary>
    /// Paths are built by plain string concatenation with backslashes. getImagesPath and getRawPath
    /// end in a backslash so a file name can be appended directly, while getCommonAppDataPath
    /// returns no trailing separator.
    /// </summary>
    internal class ProductPaths
    {
        /// <summary>
        /// Registry path of the VPN settings, under the install key of the OS bitness; the VPN
        /// SDK names its pipe after it.
        /// </summary>
        public static String getVPNConfigRegPath()
        {
            // Only a registry key path is built here; nothing is opened. On a 64-bit OS the result
            // is RegistryKeys.InstalationPath64 followed by \VPN.
            return (Environment.Is64BitOperatingSystem ? RegistryKeys.InstalationPath64 : RegistryKeys.InstalationPath32) + "\\VPN";
        }

        public static String getImagesPath()
        {
            // With a data folder D, the result is D\res\Current\images\, ending in a separator.
            return getCommonAppDataPath() + "\\res\\Current\\images\\";
        }

        public static String getConfigPath(String productId)
        {
            // The three file getters share getRawPath, so the product id picks between the Current
            // folder and a per-product folder. A null or empty id gives the Current copy of the
            // file.
            return getRawPath(productId) + "PSWhiteLabelCat.xml";
        }

        public static String getProductInfoPath(String productID)
        {
            return getRawPath(productID) + "PSProductInfo.xml";
        }

        public static String getPanelsPath(String productID)
        {
            return getRawPath(productID) + "PSPanels.dat";
        }

        /// <summary>
        /// A null or empty id selects res\Current\raw\, and any other id selects
        /// res\&lt;id&gt;\raw\. With data folder D and id X, the result is D\res\X\raw\. The id is
        /// inserted unchanged.
        /// </summary>
        public static String getRawPath(String productId)
        {
            String strPath = getCommonAppDataPath();
            if (productId == null || productId.Length == 0)
                strPath += "\\res\\Current\\raw\\";
            else
            {
                strPath += "\\res\\";
                strPath += productId;
                strPath += "\\raw\\";
            }
            return strPath;
        }

        /// <summary>
        /// Returns the machine-wide application-data folder extended by two values from the install
        /// key: company name, then product name. If the key cannot be opened, the bare folder is
        /// returned. A missing value concatenates as an empty string, leaving an empty segment
        /// between backslashes.
        /// </summary>
        public static String getCommonAppDataPath()
        {
            String CADPath = "";
            Microsoft.Win32.RegistryKey pKey = null;
            // The key path depends on the operating system's bitness, not on the bitness of the
            // running process.
            if (Environment.Is64BitOperatingSystem)
            {
                // OpenSubKey returns null for an absent key, which the null check below relies on.
                // Passing false asks for read-only access.
                pKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, false);// KEY_READ = 0x20019
            }
            else
            {
                pKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, false);
            }

            // The folder is fetched whatever happened with the key, so a missing key degrades to
            // the plain common folder instead of failing.
            CADPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            if (pKey != null)
            {
                CADPath = CADPath + "\\" + pKey.GetValue(RegistryKeys.CompanyNameKey) + "\\" + pKey.GetValue(RegistryKeys.ProductNameKey);
                pKey.Close();
            }
            return CADPath;
        }

        /// <summary>
        /// Returns the install folder stored in the install key. The result is an empty string when
        /// the key is absent, and null when the key exists but the value is missing or not a
        /// string, because of the as cast.
        /// </summary>
        public static String getProductPath()
        {
            String CADPath = "";
            Microsoft.Win32.RegistryKey pKey = null;
            if (Environment.Is64BitOperatingSystem)
            {
                pKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, false);// KEY_READ = 0x20019
            }
            else
            {
                pKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, false);
            }
            if (pKey != null)
            {
                CADPath = (pKey.GetValue(RegistryKeys.InstallPath) as string);
                pKey.Close();
            }
            return CADPath;
        }

        /// <summary>
        /// Same key lookup as getProductPath but for the language value, with the same
        /// empty-versus-null outcomes. The single-argument OpenSubKey also opens the key read-only.
        /// </summary>
        public static String getProductLang()
        {
            Microsoft.Win32.RegistryKey pKey = null;
            String sLang = "";
            if (Environment.Is64BitOperatingSystem)
            {
                pKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64);// KEY_READ = 0x20019
            }
            else
            {
                pKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32);
            }
            if (pKey != null)
            {
                sLang = pKey.GetValue(RegistryKeys.Language) as string;
                pKey.Close();
            }

            return sLang;
        }

    }

}
