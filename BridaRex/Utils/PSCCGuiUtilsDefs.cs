/*
 * Holds the constant string keys, numeric identifiers and enums that code on both sides of a data
 * exchange must agree on: plugin identifiers to look up, map keys for reading and writing entries,
 * config item numbers, and numeric codes for statuses, filters, orderings and results. Nothing
 * here runs; every member is a const or an enum member, so each value is copied into the code that
 * uses it at compile time, and changing one means rebuilding every assembly that reads it. Nested
 * classes group the values by feature area. Several areas reuse the same key text or the same
 * numbering, and the comments below point those overlaps out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaRex.Utils
{
    /// <summary>
    /// A container for constants and nested types only. It has no instance state, and the nested
    /// groups are reached through it, for example PSCCGuiUtilsDefs.Wifi or
    /// PSCCGuiUtilsDefs.firewall.
    /// </summary>
    public class PSCCGuiUtilsDefs
    {
        #region Config Utils
        /// <summary>
        /// Each identifier is matched as a whole string. Most start with "PSCCGUIUtils.", but some
        /// use "UA.", "VELROBEX." or the upper-case "PSCCGUIUTILS.". Copy the values exactly rather
        /// than building them from a shared prefix.
        /// </summary>
        public const string NDK_PLUGIN_USB_UTILS = "PSCCGUIUtils.USB";
        public const string NDK_PLUGIN_PROCMON_UTILS = "PSCCGUIUtils.ProcMon";
        public const string NDK_PLUGIN_FIREWALL_UTILS = "PSCCGUIUtils.Firewall";
        public const string NDK_PLUGIN_AV_UTILS = "PSCCGUIUtils.AV";
        public const string NDK_PLUGIN_LISTENER_UTILS = "PSCCGUIUtils.WListener";
        public const string NDK_PLUGIN_QUARANTINE_LISTENER = "PSCCGUIUtils.WQuarantineListener";
        public const string NDK_PLUGIN_STATS_LISTENER = "PSCCGUIUtils.WStatsListener";
        public const string NDK_PLUGIN_CONSOLE_UTILS = "PSCCGUIUtils.Console";
        public const string NDK_PLUGIN_BANNER_INFO = "PSCCGUIUtils.BannerInfo";
        public const string NDK_PLUGIN_CONFIG = "PSCCGUIUtils.Config";
	    public const string NDK_PLUGIN_URLS = "PSCCGUIUtils.Urls";
        public const string NDK_PLUGIN_IDENTITY_PROT = "PSCCGUIUtils.ProtIdentity";
        public const string NDK_PLUGIN_PATER_CTRL_DASH = "PSCCGUIUtils.ParentalCtrlInfo";
        public const string NDK_PLUGIN_CATEGORIES_MAP = "UA.ParentalControlCategories";
        public const string NDK_PLUGIN_PROXY_UTILS = "PSCCGUIUtils.Proxy";
        public const string NDK_PLUGIN_SEC_CONSOLE = "PSCCGUIUtils.SecConsole";
        public const string NDK_PLUGIN_APPLICATION_FIREWALL = "PSCCGUIUtils.ApplicationFirewall";
        public const string NDK_PLUGIN_QUARENTINE = "PSCCGUIUtils.Quarantine";
        /// <summary>
        /// "PSCCGUIUtils.Analysis" is a leading part of "PSCCGUIUtils.AnalysisListener". Likewise
        /// Firewall is a leading part of FirewallRule, and Wifi of WifiHistorical. A prefix test
        /// such as StartsWith would therefore confuse these pairs, which is another reason each
        /// identifier has to be compared in full.
        /// </summary>
        public const string NDK_PLUGIN_ANALYSIS = "PSCCGUIUtils.Analysis";
        public const string NDK_PLUGIN_WIFI = "PSCCGUIUtils.Wifi";
        public const string NDK_PLUGIN_FIREWALL_RULE = "PSCCGUIUtils.FirewallRule";
        public const string NDK_PLUGIN_ICMP_TYPES_MAP = "PSCCGUIUtils.IcmpTypes";
        public const string NDK_PLUGIN_PRODUCTINFO = "PSCCGUIUtils.ProductInfo";
        public const string NDK_PLUGIN_LICENSE = "PSCCGUIUtils.License";
        public const string NDK_PLUGIN_REPORTS = "PSCCGUIUtils.Reports";
        public const string NDK_PLUGIN_ANALYSIS_LISTENER = "PSCCGUIUtils.AnalysisListener";
        public const string NDK_PLUGIN_PROGRAM_ANALYSIS_CONTAINER = "PSCCGUIUtils.ProgramAnalysisContainer";
        /// <summary>
        /// "PSCCGUIUtils.ProgramAnalysis" is the leading part of the container identifier above it,
        /// just as ProgramTuneUpTask is of ProgramTuneUpTaskContainer. Only an exact comparison
        /// keeps each task identifier apart from its container.
        /// </summary>
        public const string NDK_PLUGIN_PROGRAM_ANALYSIS = "PSCCGUIUtils.ProgramAnalysis";
        public const string NDK_PLUGIN_NOTIFICATION_CENTER = "PSCCGUIUtils.NotificationCenter";
	    public const string NDK_PLUGIN_TUNEUP = "PSCCGUIUtils.TuneUp";
        public const string NDK_PLUGIN_PROGRAM_TUNEUP_TASK_CONTAINER = "PSCCGUIUtils.ProgramTuneUpTaskContainer";
        public const string NDK_PLUGIN_PROGRAM_TUNEUP_TASK = "PSCCGUIUtils.ProgramTuneUpTask";
        public const string NDK_PLUGIN_SAFEBROWSING = "PSCCGUIUtils.SafeBrowsing";
        public const string NDK_PLUGIN_EXTERNAL_TOOLS = "PSCCGUIUtils.ExternalTools";
        public const string NDK_PLUGIN_UPDATES = "PSCCGUIUtils.Updates";
        public const string NDK_PLUGIN_CAMPAIGNS = "PSCCGUIUtils.Campaign";
        public const string NDK_PLUGIN_ALERTSLISTENER = "PSCCGUIUtils.AlertsListener";
        public const string NDK_PLUGIN_START_ALERTSSYSTEM = "PSCCGUIUtils.StartAlertsSystem";
        public const string NDK_PLUGIN_STOP_ALERTSSYSTEM = "PSCCGUIUtils.StopAlertsSystem";
        public const string NDK_PLUGIN_ADMIN_PRODUCTS_UTILS = "PSCCGUIUtils.AdminProductsUtils";
        /// <summary>
        /// "PSCCGUIUtils.CGUIBrowserAction" is a leading part of the params identifier on the next
        /// line, so the two can only be told apart by an exact comparison.
        /// </summary>
        public const string NDK_PLUGIN_BROWSER_ACTION = "PSCCGUIUtils.CGUIBrowserAction";
        public const string NDK_PLUGIN_BROWSER_PARAMS = "PSCCGUIUtils.CGUIBrowserActionParams";
        public const string NDK_PLUGIN_PARENTAL_CTRL_FILTERS = "UA.ParentalControlFilters";
        public const string NDK_PLUGIN_WIFI_HISTORICAL = "PSCCGUIUtils.WifiHistorical";
        /// <summary>
        /// The default string equality in .NET is ordinal and case-sensitive. Under it, these
        /// upper-case identifiers differ from any "PSCCGUIUtils." spelling of the same word, so one
        /// written with the other casing would not match.
        /// </summary>
        public const string NDK_PLUGIN_TRACKING_EVENTS = "PSCCGUIUTILS.TrackingEvents";
        public const string NDK_PLUGIN_WIFI_AUDIT = "PSCCGUIUTILS.WifiAudits";
        public const string NDK_PLUGIN_ANTITHEFT = "PSCCGUIUTILS.Antitheft";
        public const string NDK_PLUGIN_CONSOLE_NOTIFICATIONS = "PSCCGUIUtils.ConsoleNotifications";
        public const string NDK_PLUGIN_ALERTPOOL_MGR = "PSCCGUIUtils.AlertPoolManager";
        public const string NDK_PLUGIN_NEWS = "PSCCGUIUtils.News";
        public const string NDK_PLUGIN_MINERVA = "PSCCGUIUtils.Minerva";
        public const string NDK_PLUGIN_ANTIEXPLOIT = "PSCCGUIUtils.Antiexploit";
        public const string NDK_PLUGIN_VPN = "VELROBEX.VpnManager";
        public const string NDK_PLUGIN_AUTHORIZATION = "VELROBEX.Authorization";
        public const string NDK_PLUGIN_PATCH_MGMT = "PSCCGUIUtils.PatchManagement";        
        public const string NDK_PLUGIN_MALWARE_URL_CAT = "UA.PaterCtrlMalwareCategories";
        public const string NDK_PLUGIN_SPECIAL_URL_CAT = "UA.PaterCtrlCategoriesSpecial";
        /// <summary>
        /// This identifier also uses the upper-case prefix, like the three items from
        /// TrackingEvents to Antitheft.
        /// </summary>
        public const string NDK_GENERIC_LISTENER = "PSCCGUIUTILS.GenericListener";
        #endregion Config Utils

        #region Common IDs
        /// <summary>
        /// PRODUCT_INFO_ID holds the same text as UAAction.UAACTION_REDIRECTOR_PRODID.
        /// PRODUCT_ACTIVATION_CODE holds the same text as License.LICENSE_CTRL_ACTIVATION_CODE and
        /// BrowserActionParams.BROWSER_ACTION_ACTIVATE_ACTIVATION_CODE. Used on one map, each such
        /// group addresses a single entry.
        /// </summary>
        public const string PRODUCT_INFO_ID = "ProductID";
        public const string PRODUCT_INFO_VERSION = "ProductVersion";
        public const string PRODUCT_INFO_VERSION_TYPE = "ProductVersionType";
        public const string PRODUCT_INFO_LICENSE_STATUS = "ProductLicenseStatus";
        public const string PRODUCT_INFO_MAIN_PRODUCT = "ProductMainProduct";
        public const string PRODUCT_ACTIVATION_CODE = "ActivationCode";
        /// <summary>
        /// Module switch keys. Every value ends in "_ENABLED", but the stem does not always echo
        /// the member name: ID_MOD_PARCTRL is "PARENTALCON_ENABLED" and ID_MOD_SAFEBROWSING is
        /// "URLFILTERING_ENABLED". When tracing where a key is used, search by its value rather
        /// than by the member name.
        /// </summary>
        public const string ID_MOD_MODAV = "MODAV_ENABLED";
        public const string ID_MOD_PROCMON = "PROCMON_ENABLED";
        public const string ID_MOD_USBVAC = "USBVAC_ENABLED";
        public const string ID_MOD_SECBOT = "SECBOT_ENABLED";
        public const string ID_MOD_MODFW = "MODFW_ENABLED";
        public const string ID_MOD_WIFIMON = "WIFIMON_ENABLED";
        public const string ID_MOD_APPFW = "APPFW_ENABLED";
        public const string ID_MOD_PARCTRL = "PARENTALCON_ENABLED";
        public const string ID_MOD_IDPROT = "IDPROT_ENABLED";
        public const string ID_MOD_TUNEUP = "TUNEUP_ENABLED";
        public const string ID_MOD_SAFEBROWSING = "URLFILTERING_ENABLED";
        /// <summary>
        /// ID_MOD_APP_CONTROL holds the same text as ID_MOD_APPFW, so a lookup with either one
        /// reads and writes the same entry. Because both are equal constants, they cannot both be
        /// case labels in one switch; the compiler rejects that as a duplicate label.
        /// </summary>
        public const string ID_MOD_APP_CONTROL = "APPFW_ENABLED";
        public const string ID_MOD_BACKUP = "BACKUP_ENABLED";
	    public const string ID_MOD_MULTIDEV = "MULTIDEV_ENABLED";
	    public const string ID_MOD_VIRKEY = "VIRKEY_ENABLED";
	    public const string ID_MOD_PASSMAN = "PASSMAN_ENABLED";
	    /// <summary>
	    /// These two use a MON prefix in the member name, unlike the MOD entries around them. Their
	    /// values still follow the "_ENABLED" pattern.
	    /// </summary>
	    public const string ID_MON_FILE_SHREDDER = "FILESHREDDER_ENABLED";
	    public const string ID_MON_FILE_ENCRYPTION = "FILEENCRYPTION_ENABLED";
        public const string ID_MOD_CLOUDDRV = "CLOUDDRV_ENABLED";
        public const string ID_MOD_ANTIEXPLOIT= "ANTIEXPLOIT_ENABLED";
        public const string ID_MOD_ANTITHEFT = "ANTITHEFT_ENABLED";
        public const string ID_MOD_MINERVA = "MINERVA_ENABLED";
        public const string ID_MOD_VPN = "VPN_ENABLED";
        #endregion

        #region Protection Ids
        /// <summary>
        /// Each value is a single bit, from 0x2 (bit 1) up to 0x01000000 (bit 24), so several
        /// protections fit in one Int32 joined by OR. For example, FILE_RESIDENT | FIREWALL = 0x2 |
        /// 0x40 = 0x42, and (mask &amp; PROTECTION_ID_FIREWALL) != 0 picks one protection out. Bits
        /// 0, 3 to 5, 7, 16, 17, 20, 22 and 23 have no name here. Adminproducts.PROTECTION_IDS
        /// repeats all fifteen of these numbers as a uint enum.
        /// </summary>
        public class PROTECTION_IDS
        {
            public const Int32 PROTECTION_ID_FILE_RESIDENT = 0x00000002;
            public const Int32 PROTECTION_ID_MAIL_RESIDENT = 0x00000004;
            public const Int32 PROTECTION_ID_FIREWALL = 0x00000040;
            public const Int32 PROTECTION_ID_DEVICE_CONTROL = 0x00000100;
            public const Int32 PROTECTION_ID_EXCHANGE_MAILBOX = 0x00000200;
            public const Int32 PROTECTION_ID_EXCHANGE_TRANSPORT = 0x00000400;
            public const Int32 PROTECTION_ID_EXCHANGE_ANTISPAM = 0x00000800;
            public const Int32 PROTECTION_ID_WEB_MONITOR = 0x00001000;
            public const Int32 PROTECTION_ID_WEB_PROTECTION = 0x00002000;
            public const Int32 PROTECTION_ID_ADVANCED_PROTECTION = 0x00004000;
            public const Int32 PROTECTION_ID_EXCHANGE_CONTENT = 0x00008000;
	        public const Int32 PROTECTION_ID_ANTITAMPERING = 0x00040000;
            public const Int32 PROTECTION_ID_DEVICE_ISOLATION = 0x00080000;
            public const Int32 PROTECTION_ID_APPLICATION_CONTROL = 0x00200000;
            /// <summary>
            /// The highest bit here is bit 24, well below the Int32 sign bit. Every value is
            /// therefore positive and converts to the uint enum in Adminproducts without any change
            /// of number.
            /// </summary>
            public const Int32 PROTECTION_ID_SAFEBOOT = 0x01000000;
        }
        #endregion

        #region Analysis Config
        /// <summary>
        /// Keys and codes for analysis notifications and for the per-sample data they carry. The
        /// four notification codes cover 1 to 4 with no gaps, though they are declared out of
        /// numeric order: NOTIFICATION_SAMPLERESULT is 1 and comes last.
        /// </summary>
        public class AnalysisConfigDefs
        {
            /// <summary>
            /// The text "Type" is also used by analysis.NDK_ANALYSIS_ELEMENT_TYPE,
            /// analysis.NDK_ANALYSIS_SAMPLE_RESULT_TYPE and UAAction.UAWINDOWLISTENER_NOTIFY_TYPE.
            /// On a single map, all of these address one entry.
            /// </summary>
            public const string NOTIFICATION_ANALYSIS_TYPE = "Type";
            public const string NOTIFICATION_ANALYSIS_VALUE = "Value";
            public const UInt32 NOTIFICATION_COUNTELEMENTS = 2;
            public const UInt32 NOTIFICATION_FINISH_ANALYSIS = 3;
            public const UInt32 NOTIFICATION_PLATFORM_CONNECTION = 4;
            public const UInt32 NOTIFICATION_SAMPLERESULT = 1;
            /// <summary>
            /// The key texts differ from the member names in places. SAMPLE_INFO_PATH is
            /// "SamplePath" and SAMPLE_INFO_TYPE is "MalwareType", so always copy the value rather
            /// than deriving it from the member name.
            /// </summary>
            public const string SAMPLE_INFO_ACTION_RESULT = "ActionResult";
            public const string SAMPLE_INFO_CLASSIFICATION = "Classification";
            public const string SAMPLE_INFO_DETECTION_ID = "DetectionID";
            public const string SAMPLE_INFO_INCIDENT_INDEX = "IncidentIndex";
            public const string SAMPLE_INFO_MALWARE_ID = "MalwareID";
            public const string SAMPLE_INFO_NEUTRALIZED = "Neutralized";
            public const string SAMPLE_INFO_PATH = "SamplePath";
            public const string SAMPLE_INFO_TYPE = "MalwareType";
        }
        #endregion Analysis Config

        #region Browser Action Params
        /// <summary>
        /// Parameter names and tag strings for browser actions. The plain keys are bare words,
        /// while each *_TAG value starts with "/".
        /// </summary>
        public class BrowserActionParams
        {
            public const string BROWSER_ACTION_ACTIVATE_ACTIVATION_CODE = "ActivationCode";
            public const string BROWSER_ACTION_LAUNCH_SHOP_EXTRA_URL_DATA = "ExtraUrlData";
            public const string BROWSER_ACTION_SHOP_CAMPAIGNID = "CampaignId";
            public const string BROWSER_ACTION_SHOP_RESOURCE = "Resource";
            public const string BROWSER_ACTION_SHOP_LAUNCH_FROM = "LaunchFrom";
            /// <summary>
            /// This tag equals "/" + BROWSER_ACTION_LAUNCH_SHOP_EXTRA_URL_DATA + ":", which gives
            /// "/ExtraUrlData:".
            /// </summary>
            public const string BROWSER_ACTION_LAUNCH_SHOP_EXTRA_URL_DATA_TAG = "/ExtraUrlData:";
            public const string BROWSER_ACTION_LAUNCH_SHOP_FORCE_SHOP = "ForceShowShop";
            public const string BROWSER_ACTION_LAUNCH_SHOP_UPSELLING_DATA = "UpsellingData";
            /// <summary>
            /// This tag does not follow the pattern of the extra URL tag. It is
            /// "/UpsellingUrlData:", while its plain key is "UpsellingData", so it cannot be built
            /// from that key by adding "/" and ":".
            /// </summary>
            public const string BROWSER_ACTION_LAUNCH_SHOP_UPSELLING_URL_DATA_TAG = "/UpsellingUrlData:";
            /// <summary>
            /// This tag is "/" + BROWSER_ACTION_LAUNCH_SHOP_FORCE_SHOP and has no trailing colon,
            /// unlike the other two tags. None of the three tags should be assembled by
            /// concatenation.
            /// </summary>
            public const string BROWSER_ACTION_LAUNCH_SHOP_FORCE_SHOP_TAG = "/ForceShowShop";
        }
        #endregion Browser Action Params

        #region ADiag Notifications

        /// <summary>
        /// Event ids, actions, severities and entry keys for these notifications. The four enums
        /// have no explicit values, so each member's number is its position counted from 0:
        /// ID_AV_STOPPED is 0 and ID_PRODUCT_FIREWALL_DISABLED is 4, while ACTIVATE is 0 and
        /// CLOSE_EVENT is 5. Inserting or reordering a member renumbers every member after it,
        /// which changes the meaning of any number already stored or sent.
        /// </summary>
        public class Prod_adiag
        {
            public enum NotificationEventID
            {
                ID_AV_STOPPED,
                ID_RESET_REQUIRED,
                ID_PRODUCT_FAILED,
                ID_PRODUCT_EXPIRED,
                ID_PRODUCT_FIREWALL_DISABLED
            };

            // actions for prodadiag events
            public enum NotifyActions
            {
                ACTIVATE,
                RESET_PC,
                SHOW_MY_ACCOUNT,
                ENABLED_AV_BY_DEFAULT,
                DISCARD_EVENT,
                CLOSE_EVENT
            };

            /// <summary>
            /// By position, INFORMATIVE is 0, WARNING is 1 and CRITICAL is 2. A numeric test such
            /// as severity &gt;= WARNING therefore selects both warnings and critical entries.
            /// </summary>
            public enum SEVERITIES
            {
                INFORMATIVE,
                WARNING,
                CRITICAL
            };

            /// <summary>
            /// TYPE_DISCARDED is 0 and TYPE_CLOSE is 1. The trailing comma after the last member is
            /// legal in C# and adds no member.
            /// </summary>
            public enum TypeRemoveAction
            {
                TYPE_DISCARDED,
                TYPE_CLOSE,
            };

            /// <summary>
            /// Keys of one notification entry. KEY_ICOND_ID is "IcondID" exactly as written. The
            /// two "_NativeText" keys share that suffix with License.LICENSE_ERROR_DESCRIPT_TEXT
            /// and paterctrl.PTRC_FILTER_NAME.
            /// </summary>
            public const string KEY_EVENT_ID = "ID";
            public const string KEY_FORM_TYPE = "FormType";
            public const string KEY_CLOSABLE_TYPE = "Closable";
            public const string KEY_ACTION1_ID = "ActionID1";
            public const string KEY_CAPTION_BUTTON1_ID = "CaptionAction1_NativeText";
            public const string KEY_MESSAGE_TEXT_ID = "Message_NativeText";
            public const string KEY_ICOND_ID = "IcondID";
            public const string KEY_SEVERITY = "Severity";
        }

        #endregion

        #region Wifi Constants

        /// <summary>
        /// Wireless definitions for live monitoring, history and audits. They cover enums for
        /// interface status, event type, trust, view operations, date filter, ordering and audit
        /// tests, plus the map keys for each kind of entry. Almost every enum here sets its values
        /// explicitly, so the numbers stay fixed when members are added.
        /// </summary>
        public class Wifi
        {
            /// <summary>
            /// Numbering starts at 1 and no member is 0. A zero read from data therefore matches no
            /// status, and Enum.IsDefined returns false for it.
            /// </summary>
            public enum INTERFACE_STATUS
            {
                INTERFACE_STATUS_CONNECTED = 1, //Interface is connected
                INTERFACE_STATUS_DISCONNECTED = 2, //Interface is not connected
                INTERFACE_STATUS_UPDATED = 3, //Interface data is updated
            };

            /// <summary>
            /// Event types also start at 1, so the default value of this enum, 0, is not a defined
            /// event type.
            /// </summary>
            public enum EVENT_TYPE
            {
                EVENT_TYPE_DEVICE_COUNT_RESPONSE = 1, //Response Query Device Count
                EVENT_TYPE_DEVICE_LIST_RESPONSE = 2, //Response Query Devices.
                EVENT_TYPE_NETWORK_CONNECTION = 3, //Response Query Networks.Response for rel QueryNetworkInformation
                EVENT_TYPE_DEVICE_CONNECTION = 4, //New device was detected.
            };

            /// <summary>
            /// TRUST_LEVEL_UNKNOWN is 0, the default of the enum type, so a field that was never
            /// set reads as unknown. The two short names share numbers with the long ones; for
            /// example, Trusted equals TRUST_LEVEL_TRUSTED, which is 1. Enum.Parse accepts either
            /// spelling, but ToString on 1 may return either name, and the framework does not say
            /// which.
            /// </summary>
            public enum TRUST_LEVEL
            {
                TRUST_LEVEL_UNKNOWN = 0,
                TRUST_LEVEL_TRUSTED = 1,
                TRUST_LEVEL_NOT_TRUSTED = 2,
                // Names the device data reads.
                Trusted = TRUST_LEVEL_TRUSTED,
                Untrusted = TRUST_LEVEL_NOT_TRUSTED,
            };

            /// <summary>
            /// Keys of a current-network entry. RSSI is in dBm, so stronger signals lie nearer
            /// zero; for example, -40 is stronger than -80.
            /// </summary>
            public const string KEY_WIFI_WLAN_SSID = "WlanSSID"; //Wifi network name
            public const string KEY_WIFI_WLAN_BSSID = "WlanBSSID"; //Wifi MAC
            public const string KEY_WIFI_WLAN_INTERFACE_STATE = "WlanInterfaceState"; //The state of the wireless interface.
            public const string KEY_WIFI_WLAN_BSSTYPE = "WlanBSSType"; // The BSS network type.
            public const string KEY_WIFI_WLAN_CONNECTION_MODE = "WlanConnectionMode"; //The current connection mode
            public const string KEY_WIFI_WLAN_RSSI = "WlanRSSI"; //The received signal strength in dBm.
            public const string KEY_WIFI_WLAN_AUTH_ALGORITHM = "WlanAuthAlgorithm"; //The authentication algorithm used.
            public const string KEY_WIFI_WLAN_CIPHER_ALGORITHM = "WlanCipherAlgorithm"; //The cipher algorithm used.

            public const string KEY_WIFI_ADAPTER_TYPE = "AdapterType"; //Adapter Type eg. 802.11a, 802.11b, etc
            public const string KEY_WIFI_ADAPTER_MAC = "AdapterMAC"; //MAC address derived from linked adapter.

            public const string KEY_WIFI_CONNECTED = "IsConnected"; //Wifi Network Synchronized
            public const string KEY_WIFI_INSPECTABLE_NETWORK = "WlanInspectable"; //Wifi Network Inspectable

            public const string KEY_WIFI_INTERFACE_STATUS = "InterfaceStatus"; //Interface status
            public const string KEY_WIFI_TRUST_LEVEL = "TrustLevel";

            public const string KEY_WIFI_DEVICE_VENDOR_ID = "DeviceVendorID"; //The ID of the device vendor.
            public const string KEY_WIFI_DEVICE_NAME = "DeviceName"; //The name of the device
            public const string KEY_WIFI_DEVICE_IP = "DevIP"; //The IP of the device
            /// <summary>
            /// A device MAC uses the key "DevMAC". Historical results use "MAC" and the adapter
            /// entry uses "AdapterMAC", so each kind of entry needs its own key even though all
            /// three hold a MAC address.
            /// </summary>
            public const string KEY_WIFI_DEVICE_MAC = "DevMAC"; //The MAC Address
            public const string KEY_WIFI_DEVICE_INFO_ALIAS = "DeviceAlias"; //The Alias assigned by User

            /// <summary>
            /// Detection time is stored under two keys. "Timestamp" holds the date form, and
            /// "DateTimestamp" holds the timestamp form. The member names read the other way round
            /// from the key texts, so go by the value when choosing one.
            /// </summary>
            public const string KEY_WIFI_DEVICE_CONNECTION_DATE_TIME = "Timestamp"; //The date of detection
            public const string KEY_WIFI_DEVICE_CONNECTION_DATE_TIMESTAMP = "DateTimestamp"; //The date of detection in timestamp format
            public const string KEY_WIFI_DEVICE_NAME_INDEX = "NameIndex"; //The Name index

            public const string WIFI_EVENT_TYPE_KEY = "EVENT_TYPE"; //type of wifi event
            public const string WIFI_EVENT_DATA_KEY = "EVENT_DATA"; //data of wifi event

            /*Historical wifi connection history*/

            public enum OperationType
            {
                /// <summary>
                /// The six operations are numbered 0 to 5 without gaps. The two create codes and
                /// the delete code are 0 to 2, and the three query codes are 3 to 5.
                /// </summary>
                eCreateViewNetworks = 0, //Request to obtain filtered networks list.
                eCreateViewDevices = 1, //Create a filtered device view.
                eDeleteView = 2, //Delete a view
                eQueryDevices = 3, //Query filtered devices.
                eQueryNetworks = 4, //Query for filtered networks.
                eQueryNetworkInfo = 5 //Query for device information
            };

            /// <summary>
            /// 0 means all dates, 1 the last day, 2 the last week and 3 the last month.
            /// paterctrl.TPCTRFilterDate and TuneUp.STARTUP_PROGRAM_FILTER use the same numbering.
            /// ProcessMonitor.TFilter, and the string codes in ProcessMonitor and CountersAV, order
            /// these windows differently, so convert between these sets by name, never by number.
            /// </summary>
            public enum FilterDate
            {
                eFilterDateAll = 0,
                eFilterDateLastDay = 1,
                eFilterDateLastWeek = 2,
                eFilterDateLastMonth = 3
            };

            /// <summary>
            /// Sort columns are numbered 0 to 6 in the listed order, so eOrderBySSID is 0 and the
            /// default value of the enum.
            /// </summary>
            public enum OrderBy
            {
                eOrderBySSID = 0,
                eOrderByDeviceName = 1,
                eOrderByMAC = 2,
                eOrderByDevicAlias = 3,
                eOrderByVendor = 4,
                eOrderByFirstDetectedDate = 5,
                eOrderByLastDetectedDate = 6
            };

            /// <summary>
            /// Ascending is 0 and descending is 1, the same as paterctrl.TPCTRLOrderDirection, so
            /// the default value of either enum means ascending.
            /// </summary>
            public enum OrderDirection
            {
                eOrderDirectionAsc = 0,
                eOrderDirectionDes = 1
            };

            /// <summary>
            /// Request keys for historical queries. "MyFilter" is also the text of
            /// paterctrl.PCTRLINFO_FILTERNAME, and KEY_HISTORICAL_WIFI_SSID shares "SSID" with
            /// KEY_HISTORICAL_WIFI_RESULTS_SSID below. The same text therefore appears in both
            /// request and result maps.
            /// </summary>
            public const string KEY_HISTORICAL_WIFI_FILTERNAME = "MyFilter";
            public const string KEY_HISTORICAL_WIFI_VIEWHANDLE = "ViewHandle";
            public const string KEY_HISTORICAL_WIFI_DATETIME_FILTER = "FilterTime";
            public const string KEY_HISTORICAL_WIFI_SSID = "SSID";
            public const string KEY_HISTORICAL_WIFI_RESULT_BEGIN_INDEX = "BeginIndex";
            public const string KEY_HISTORICAL_WIFI_RESULT_COUNT = "Count";
            public const string KEY_HISTORICAL_WIFI_ORDERBY = "OrderBy";
            public const string KEY_HISTORICAL_WIFI_ORDER_DIRECTION = "Direction";

            /// <summary>
            /// Result keys. "DeviceAlias" equals KEY_WIFI_DEVICE_INFO_ALIAS, so a live device entry
            /// and a historical result use the same alias key. Each detection date comes as a text
            /// form and as a "...Timestamp" form, under separate keys.
            /// </summary>
            public const string KEY_HISTORICAL_WIFI_RESULTS_SSID = "SSID";
            public const string KEY_HISTORICAL_WIFI_RESULTS_LAST_BSSID = "LastBSSID";
            public const string KEY_HISTORICAL_WIFI_RESULTS_MAC = "MAC";
            public const string KEY_HISTORICAL_WIFI_RESULTS_ALIAS = "DeviceAlias";
            public const string KEY_HISTORICAL_WIFI_RESULTS_NAME = "Name";
            public const string KEY_HISTORICAL_WIFI_RESULTS_VENDOR = "Vendor";
            public const string KEY_HISTORICAL_WIFI_RESULTS_FIRST_DATE_DETECTED = "FirstDateDetected";
            public const string KEY_HISTORICAL_WIFI_RESULTS_FIRST_DATE_DETECTEDTIMESTAMP = "FirstDateDetectedTimestamp";
            public const string KEY_HISTORICAL_WIFI_RESULTS_LAST_DATE_DETECTED = "LastDateDetected";
            public const string KEY_HISTORICAL_WIFI_RESULTS_LAST_DATE_DETECTEDTIMESTAMP = "LastDateDetectedTimestamp";

            public const string KEY_HISTORICAL_WIFI_RESULTS_LAST_AUTH_ALGORITHM = "LastAuthAlgorithm";
            public const string KEY_HISTORICAL_WIFI_RESULTS_LAST_CIPHER_ALGORITHM = "LastCipherAlgorithm";

            /*WIFI AUDITS*/
            public enum Recommendation //Support of Recommendations in vector
            {
                /// <summary>
                /// The three recommendation codes are 0, 1 and 2, and eRecommendGeneric is 0, the
                /// default.
                /// </summary>
                eRecommendGeneric = 0, //Generic
                eRecommendGenericKeep = 1, //Generic Keep
                eRecommendGenericChange = 2, //Generic Change
            };

            /// <summary>
            /// eTestTypeUnknown is 0, so a default-initialised value reads as unknown rather than
            /// as one of the two real types.
            /// </summary>
            public enum TestType
            {
                eTestTypeUnknown = 0,
                eTestTypeInform = 1,
                eTestTypeSecurity = 2
            };

            /// <summary>
            /// Statuses run from 0 to 5, and eTestStatusNotStarted is the zero default. The three
            /// values from 3 up are the non-finished outcomes listed after eTestStatusFinished,
            /// which is 2.
            /// </summary>
            public enum TestStatus
            {
                eTestStatusNotStarted = 0,
                eTestStatusStarted = 1,
                eTestStatusFinished = 2,
                eTestStatusError = 3,
                eTestStatusUnavailable = 4,
                eTestStatusOsNotSupported = 5
            };

            public enum TestId
            {
                eTestIdUnknown = 0,
                eTestIdAuthentication = 1,
                eTestIdAdHoc = 2,
                eTestIdConnectionMode = 3,
                eTestIdSignalStrength = 4,
                eTestIdSiid = 5,
                eTestIdChannel = 6,
    
                /// <summary>
                /// eTestIdGlobal is 0xFFFF, which is 65535, far beyond the single-test ids 1 to 6.
                /// A loop from eTestIdAuthentication to eTestIdChannel covers the six tests and
                /// never reaches it.
                /// </summary>
                eTestIdGlobal = 0xFFFF, //All tests finished.
            };

            /// <summary>
            /// Levels are single bits (1, 2 and 4), with 0 meaning unknown, so a set of levels fits
            /// in one int. For example, low | high = 1 | 4 = 5, and (mask &amp;
            /// (int)eMediumSecurityLevel) != 0 tests for medium. The enum has no [Flags] attribute,
            /// so ToString on 5 returns "5" rather than member names.
            /// </summary>
            public enum WifiSecurityLevel
            {
                eUnknownSecurityLevel = 0x00000000,
                eLowSecurityLevel = 0x00000001,
                eMediumSecurityLevel = 0x00000002,
                eHighSecurityLevel = 0x00000004,
            };

            /// <summary>
            /// Almost every audit key starts with "WlanAuditTest". The two exceptions are
            /// WIFI_AUDIT_SECURITY_LEVEL ("SecurityLevel") and WIFI_AUDIT_RSSI_IN_RANGE
            /// ("RssiInRange"), so neither can be formed from the common prefix.
            /// </summary>
            public const string WIFI_AUDIT_TEST_RESULTS = "WlanAuditTestResults"; //List of test results
            public const string WIFI_AUDIT_TEST_ID = "WlanAuditTestID"; //Test ID
            public const string WIFI_AUDIT_TEST_TYPE = "WlanAuditTestType"; //Test type
            public const string WIFI_AUDIT_TEST_STATUS = "WlanAuditTestStatus"; //Test status
            public const string WIFI_AUDIT_RISK_LEVEL = "WlanAuditTestRiskLevel"; //Test risk level
            public const string WIFI_AUDIT_ROUTER_IP = "WlanAuditTestRouterIp"; //Router IP

            /*WIFI_AUDIT_TEST_AUTHMODE.Field > TestResults*/
            public const string WIFI_AUDIT_SECURITY_LEVEL = "SecurityLevel"; //SecurityLevel
            /// <summary>
            /// Current and recommended values are separate entries, and auth mode and cipher each
            /// have their own pair. Comparing a current value with its recommendation therefore
            /// needs two reads.
            /// </summary>
            public const string WIFI_AUDIT_AUTH_MODE_CURRENT = "WlanAuditTestAuthCipherAuthCurrent";
            public const string WIFI_AUDIT_AUTH_MODE_RECOMMENDED = "WlanAuditTestAuthCipherAuthRecommended";
            public const string WIFI_AUDIT_AUTH_CIPHER_CURRENT = "WlanAuditTestAuthCipherCipherCurrent";
            public const string WIFI_AUDIT_AUTH_CIPHER_RECOMMENDED = "WlanAuditTestAuthCipherCipherRecommended";


            /*WIFI_AUDIT_TEST_ADHOC.Field > TestResults*/
            public const string WIFI_AUDIT_AD_HOC_CURRENT = "WlanAuditTestAdHocCurrent";
            public const string WIFI_AUDIT_AD_HOC_RECOMMENDATION = "WlanAuditTestAdHocRecommendation";

            /*WIFI_AUDIT_TEST_CONNECTION_MODE.Field > TestResults*/
            public const string WIFI_AUDIT_CONN_MODE_CURRENT = "WlanAuditTestConnModeCurrent";
            public const string WIFI_AUDIT_CONN_MODE_RECOMMENDATION = "WlanAuditTestConnModeRecommendation";

            /*WIFI_AUDIT_TEST_RSSI.Field > TestResults*/
            public const string WIFI_AUDIT_RSSI_CURRENT = "WlanAuditTestRssiCurrent";
            public const string WIFI_AUDIT_RSSI_RANGE_MIN = "WlanAuditTestRssiRangeMin";
            public const string WIFI_AUDIT_RSSI_RANGE_MAX = "WlanAuditTestRssiRangeMax";
            public const string WIFI_AUDIT_RSSI_IN_RANGE = "RssiInRange";

            /*WIFI_AUDIT_TEST_SSID_BRAND.Field > TestResults*/
            public const string WIFI_AUDIT_SSID_CURRENT = "WlanAuditTestSSIDCurrent";
            public const string WIFI_AUDIT_SSID_RECOMMENDATION = "WlanAuditTestSSIDRecommendation";

            /*WIFI_AUDIT_TEST_CHANNEL.Field > TestResults*/
            public const string WIFI_AUDIT_CHANNEL_CURRENT = "WlanAuditTestChannelCurrent";
            public const string WIFI_AUDIT_CHANNEL_RECOMMENDED_LIST = "WlanAuditTestChannelRecommList";
            public const string WIFI_AUDIT_CHANNEL_RECOMMENDED_ID = "WlanAuditTestChannelRecommId";
            public const string WIFI_AUDIT_CHANNEL_RECOMMENDED_QUALITY = "WlanAuditTestChannelRecommQuality";

        }
        #endregion

        #region Ndk Control
        /// <summary>
        /// Type names for the container object kinds. All five share the "Ndk." prefix and are
        /// compared as whole strings.
        /// </summary>
        public class Ndk
        {
            public const string NDK_CONFIGURATION_OBJECT = "Ndk.Configuration";
            public const string NDK_CONFIGURATION_ITEM_DATA_OBJECT = "Ndk.ConfigurationItemData";
            public const string NDK_LIST_OBJECT = "Ndk.List";
            public const string NDK_VARIANTMAP_OBJECT = "Ndk.VariantMap";
            public const string NDK_STRINGMAP_OBJECT = "Ndk.StringMap";
        }
        #endregion

        #region License
        public class License
        {
            /// <summary>
            /// Result codes grouped in hundreds by operation: 100 to 199 for account lookup, 200 to
            /// 299 for reservation, 300 to 399 for activation, 800 to 899 for the product list, and
            /// 1000 to 1099 for login. The last code of each group ends in 99 and covers any other
            /// failure. MY_ACC_NO_ERROR (0), ERROR_GENERIC (1) and ERROR_DIGEST (999) fall outside
            /// every group, so a range test such as 800 &lt;= code &lt;= 899 does not catch them.
            /// </summary>
            public enum MyAccountErrors
            {
                MY_ACC_NO_ERROR = 0,
                ERROR_GENERIC = 1,
                GET_ACCOUNT_ACCOUNTUNKNOWN = 100,
                GET_ACCOUNT_RESERVATIONEXISTS = 101,
                GET_ACCOUNT_ACTIVATEDACCOUNTEXISTS = 102,
                GET_ACCOUNT_OTHERFAILURE = 199,
                RESERVE_MYACCOUNT_RESERVED = 200,
                RESERVE_MYACCOUNT_RESERVEDAGAIN = 201,
                RESERVE_MYACCOUNT_RESERVATIONCHANGED = 202,
                RESERVE_MYACCOUNT_OTHERRESERVATIONEXISTS = 203,
                RESERVE_MYACCOUNT_ACTIVATEDACCOUNTEXISTS = 204,
                RESERVE_MYACCOUNT_OTHERFAILURE = 299,
                /// <summary>
                /// Success is not a single value. ACTIVATE_MYACCOUNT_OK is 300, GET_PRODUCTS_OK is
                /// 800 and LOGIN_MYACCOUNT_OK is 1000, in addition to MY_ACC_NO_ERROR at 0, so
                /// check against the OK code of the operation that was called.
                /// </summary>
                ACTIVATE_MYACCOUNT_OK = 300,
                ACTIVATE_MYACCOUNT_LOGINFAILED = 301,
                ACTIVATE_MYACCOUNT_ACTIVATIONCODEASSIGNEDTOOTHERMYACCOUNT = 302,
                ACTIVATE_MYACCOUNT_ACTIVATIONCODECUSTOMERASSIGNEDTOOTHERMYACCOUNT = 303,
                ACTIVATE_MYACCOUNT_OTHERFAILURE = 399,
                GET_PRODUCTS_OK = 800,
                GET_PRODUCTS_NOTFOUND = 801,
                GET_PRODUCTS_INVALIDPARAMETERS = 802,
                GET_PRODUCTS_OTHERFAILURE = 899,
                LOGIN_MYACCOUNT_OK = 1000,
                LOGIN_MYACCOUNT_INVALIDPARAMETERS = 1001,
                LOGIN_MYACCOUNT_LOGINFAILED = 1002,
                LOGIN_MYACCOUNT_USERNOTEXIST = 1003,
                LOGIN_MYACCOUNT_OTHERFAILURE = 1099,
                ERROR_DIGEST = 999
            };

            /// <summary>
            /// Numbered 0 to 9 without gaps, so VERSION_TYPE_NORMAL, at 0, is the enum default.
            /// </summary>
            public enum VersionType
            {
                VERSION_TYPE_NORMAL = 0,
                VERSION_TYPE_SHAREWARE = 1,
                VERSION_TYPE_ESD = 2,
                VERSION_TYPE_OEM = 3,
                VERSION_TYPE_BETA = 4,
                VERSION_TYPE_BETA_NOSERV = 5,
                VERSION_TYPE_SUBSCRIPTION = 6,
                VERSION_TYPE_TRIAL = 7,
                VERSION_TYPE_PROMO = 8,
                VERSION_TYPE_PRO_SPONSORIZED = 9
            };

            /// <summary>
            /// License state keys. The grace, pre-expiration and post-expiration flags are three
            /// separate entries rather than one enum value, so each must be read on its own.
            /// </summary>
            public const string LICENSE_CTRL_LICENSE_DAYS = "LicenseDays";
            public const string LICENSE_CTRL_EXPIRED_DAYS = "ExpiredDays";
            public const string LICENSE_CTRL_HAS_EXPIRED = "HasExpired";
            public const string LICENSE_CTRL_IS_ACTIVATED = "IsActivated";
            public const string LICENSE_CTRL_IS_PERIOD_GRACE = "IsGrace";
            public const string LICENSE_CTRL_IS_PERIOD_POST_EXPIRATION = "IsPostExpiration";
            public const string LICENSE_CTRL_IS_PERIOD_PRE_EXPIRATION = "IsPreExpiration";
            public const string LICENSE_CTRL_EXPIRATION_DATE = "ExpirationDate";
            public const string LICENSE_CTRL_HAS_EMBEDDED_CODE = "HasEmbedded";
            public const string LICENSE_CTRL_HAS_MYACCOUNT = "HasMyAccount";
            public const string LICENSE_CTRL_UNLIMITED_DATE = "IsUnlimited";
            public const string LICENSE_CTRL_CLIENT_ID = "ClientID";
            public const string LICENSE_CTRL_EMAIL = "Email";
            public const string LICENSE_CTRL_ACTIVATION_CODE = "ActivationCode";
            public const string LICENSE_CTRL_MYACCOUNT_ID = "MyAccount";
            public const string LICENSE_CTRL_DATE_INSTALL_SYNC = "DateInstallSync";
            public const string LICENSE_ERROR_EXTEND_ERROR_CODE = "ExtendError";
            public const string LICENSE_ERROR_DESCRIPT_TEXT = "DescriptText_NativeText";
            public const string LICENSE_ERROR_CAN_RETURN = "CanReturn";
            /// <summary>
            /// The key here is "VersionType", while PRODUCT_INFO_VERSION_TYPE in the common ids is
            /// "ProductVersionType". These are two different entries.
            /// </summary>
            public const string PRODUCT_VERSION_TYPE = "VersionType";
            public const string LICENSE_CTRL_MYACCOUNT_VALIDATED = "MyAccountValidated";
            /// <summary>
            /// MY_ACCOUNT_ID is "MyAccountID", while LICENSE_CTRL_MYACCOUNT_ID is "MyAccount".
            /// MY_ACCOUNT_EMAIL is "E-mail" with a hyphen, unlike LICENSE_CTRL_EMAIL, which is
            /// "Email". In each pair the two keys name different entries.
            /// </summary>
            public const string MY_ACCOUNT_ID = "MyAccountID";
            public const string MY_ACCOUNT_EMAIL = "E-mail";
            public const string MY_ACCOUNT_RETURN_CODE = "ReturnCode";
            public const string MY_ACCOUNT_EXTENDED_RETURN_CODE = "ExtendedReturnCode";
        }
        #endregion License

        #region firewall

        /// <summary>
        /// Firewall definitions: rule, zone, protocol, status, category, action and path enums,
        /// counter and blocked-process keys, and IDS config item numbers. The zone and protocol
        /// enums use powers of two so one number can carry several members; the other enums are
        /// plain sequences.
        /// </summary>
        public class firewall
        {
            /// <summary>
            /// Directions are 1 and 2. No member is 0, so the default value of this enum is not a
            /// direction.
            /// </summary>
            public enum RULE_DIRECTION
            {
                DIRECTION_OUTGOING = 1, //apply rule for outgoing connections
                DIRECTION_INCOMING = 2, //apply rule for incoming connections
            };

            /// <summary>
            /// Zone values are bits 1, 2 and 4; for example, HOME | PUBLIC = 5 covers both zones.
            /// The enum has no [Flags] attribute, so ToString on 5 returns "5" and Enum.IsDefined
            /// returns false for it.
            /// </summary>
            public enum ZONES_TYPES
            {
                ZONE_HOME = 1, //Home Network Zone
                ZONE_WORK = 2, //Work Network Zone
                ZONE_PUBLIC = 4 //Public Network Zone
            };

            /// <summary>
            /// Protocol values are bits 1, 2, 4 and 8. For example, TCP | UDP = 6, and all four
            /// together make 15. A single protocol is tested with (value &amp;
            /// PROTOCOL_TYPES.PROTOCOL_TCP) != 0.
            /// </summary>
            public enum PROTOCOL_TYPES
            {
                PROTOCOL_ICMP = 1, //Internet Control Message Protocol
                PROTOCOL_TCP = 2, //Transmission Control Protocol
                PROTOCOL_UDP = 4, //User Datagram Protocol
                PROTOCOL_ICMPV6 = 8 //Internet Control Message Protocol V6
            };

            /// <summary>
            /// FIREWALL_STATUS here and STATUS below give the same three states the numbers 0, 1
            /// and 2, one set explicitly and the other by position. A value cast from one enum to
            /// the other keeps its meaning only while STATUS keeps its members in this order.
            /// </summary>
            public enum FIREWALL_STATUS
            {
                FIREWALL_STATUS_OK = 0, //The firewall is ok.
                FIREWALL_STATUS_ERROR = 1, //The firewall is protecting and there are error in fact at least one IDS notification remains unuseless.
                FIREWALL_STATUS_INACTIVE = 2, //The firewall isn't active.
            };

            /// <summary>
            /// Categories run from 0 to 13 without gaps, each set explicitly, so existing numbers
            /// stay put when members are added or moved.
            /// </summary>
            public enum CATEGORY_TYPES
            {
                CATEGORIES_SELFPROTECTION = 0, // SelfProtection rule (cannot change priority, zones, etc)
                CATEGORIES_KRE = 1, // Rules for KRE
                CATEGORIES_NETVIRUS = 2, // Rules for NetDetect
                CATEGORIES_FIREWALL = 3, // User IDS
                CATEGORIES_FIREWALL_USER = 4, // Custom user rules
                CATEGORIES_FIREWALL_PANDA = 5, // Panda rules
                CATEGORIES_FIREWALL_SAFEBOOT = 6, // SafeBoot rules
                CATEGORIES_FIREWALL_ADMIN = 7, // Rules administrated by LockDown, Admin Tool, etc.
                CATEGORIES_KERNEL = 8, // Rules for Kernel connections
                CATEGORIES_PROTEUS = 9, // Rules for control of Proteus connections
                CATEGORIES_SECURITY = 10, // Rules for system security noification
                CATEGORIES_IDENTITYPROTECT = 11, // Rules for identity protection.
                CATEGORIES_APPLICATIONFIREWALL = 12, // rules for application Firewall 
                CATEGORIES_MINERVA = 13, // Rules for application Minerva
            }

            /// <summary>
            /// "blocked_proccess" is spelled with a double c, while
            /// ProcessMonitor.PROC_STATISTICS_BLOCKED_PROCESS is "blocked_process". They are
            /// different keys, so copy each value exactly.
            /// </summary>
            public const string FIREWALL_COUNTERS_BLOCKED_PROCS = "blocked_proccess";
            public const string FIREWALL_COUNTERS_BLOCKED_INTRUSIONS = "blocked_intrusions";
            public const string FIREWALL_BLOCKED_PROC_NAME = "blk_proc_name";
            public const string FIREWALL_BLOCKED_PROC_DATETIME = "blk_proc_date";


			/// <summary>
			/// IDS setting item numbers. All eighteen are distinct and lie between 0x2017003 and
			/// 0x201702D. They are listed out of numeric order, so look one up by its name.
			/// </summary>
			public const UInt32 IDS_IP_NO_EXPLICIT_PATH_ENABLED = 0x2017018;
            public const UInt32 IDS_LAND_ENABLED = 0x2017019;
            public const UInt32 IDS_SYNFLOOD_ENABLED = 0x201701E;
            public const UInt32 IDS_TCPPORTSCAN_ENABLED = 0x201702A;
            public const UInt32 IDS_TCPFLAGS_ENABLED = 0x2017016;
            public const UInt32 IDS_IPHEADERLENGTH_ENABLED = 0x201700D;
            public const UInt32 IDS_TCPHEADERLENGTH_ENABLED = 0x2017010;
            public const UInt32 IDS_UDPFLOOD_ENABLED = 0x2017013;
            public const UInt32 IDS_UDPSCAN_ENABLED = 0x2017009;
            public const UInt32 IDS_DNS_ENABLED = 0x201701A;
            public const UInt32 IDS_DHCP_ENABLED = 0x201701D;
            public const UInt32 IDS_ARP_ENABLED = 0x2017027;
            public const UInt32 IDS_NO_OS_DETECTION_ENABLED = 0x201701C;
            public const UInt32 IDS_ICMPDROPUNSOL_ENABLED = 0x2017005;
            public const UInt32 IDS_ICMP_NO_ECHO_REQUEST_ENABLED = 0x201701B;
            public const UInt32 IDS_SMALLPMTU_ENABLED = 0x2017003;
            public const UInt32 IDS_SMURF_ENABLED = 0x2017007;
            public const UInt32 IDS_FRAGCONTROL_ENABLED = 0x201702D;

            public const string SERVICES_DATA_DESCRIPT_NAME = "SERVICES_DATA_DESCRIPT_NAME";
            public const string SERVICES_DATA_ID = "SERVICES_DATA_ID";

            /// <summary>
            /// ACTION_ALLOW is 0 and is therefore the default value of the enum type.
            /// </summary>
            public enum ACTION_TYPES
            {
                ACTION_ALLOW = 0, //Allow
                ACTION_DENY = 1, //Deny            
            };

            public enum PATH_TYPES
            {
                TYPE_FOLDER = 0, //the path is a folder
                TYPE_SYSTEM = 1, //the path is a predefined system folder
            };

            public enum STATUS
            {
                /// <summary>
                /// Numbered by position: FW_STATUS_OK is 0, FW_STATUS_ERROR is 1 and
                /// FW_STATUS_INACTIVE is 2.
                /// </summary>
                FW_STATUS_OK, /*!< The firewall is ok. */
                FW_STATUS_ERROR, /*!< The firewall is protecting and there are error in fact at least one IDS notification remains unuseless. */
	            FW_STATUS_INACTIVE, /*!< The firewall isn't active. */
            };
        }

        #endregion firewall

        #region ProcessMonitor
        /// <summary>
        /// Process monitor definitions: result codes, statistics filter codes and keys, and enums
        /// for signature, status, risk classification and date filter.
        /// </summary>
        public class ProcessMonitor
        {
            /// <summary>
            /// The error codes have the top bit set. The unchecked casts turn 0x80000001 to
            /// 0x80000003 into the Int32 values -2147483647, -2147483646 and -2147483645. All three
            /// are negative while NANO_OK is 0, so among these codes a result below zero is an
            /// error. Without unchecked, converting those constants to Int32 would not compile.
            /// </summary>
            public const Int32 NANO_OK = 0x0000;
            public const Int32 NANO_SYSTEM_PROCESS_ERROR = unchecked((Int32)0x80000001);
	        public const Int32 NANO_REBOOT_PENDING_ERROR = unchecked((Int32)0x80000002);
	        public const Int32 NANO_REBOOT_NEEDED_ERROR	= unchecked((Int32)0x80000003);

            /// <summary>
            /// Filter codes are the strings "1" to "4", for all, day, week and month. CountersAV
            /// uses "0" to "3" in the opposite direction, so the same text means different windows:
            /// "1" is all here but the last month there, and "3" is the last week here but the last
            /// day there.
            /// </summary>
            public const string STAT_FILTER_PROCCESS_ALL = "1";
            public const string STAT_FILTER_PROCCESS_DAY = "2";
            public const string STAT_FILTER_PROCCESS_WEEK = "3";
            public const string STAT_FILTER_PROCCESS_MONTH = "4";

            /// <summary>
            /// Most statistics keys end in "_proccess" with a double c. PROC_STATISTICS_SECURE is
            /// "secure_process" and PROC_STATISTICS_BLOCKED_PROCESS is "blocked_process", each with
            /// a single c, and PROC_STATISTICS_INTERNET_ACCESS has no such suffix. Copy each key
            /// exactly.
            /// </summary>
            public const string PROC_STATISTICS_ALL = "all_proccess";
            public const string PROC_STATISTICS_LOW_RISK = "lowrisk_proccess";
            public const string PROC_STATISTICS_MEDIUM_RISK = "mediumrisk_proccess";
            public const string PROC_STATISTICS_HIGH_RISK = "highrisk_proccess";
            public const string PROC_STATISTICS_SECURE = "secure_process";
            public const string PROC_STATISTICS_INTERNET_ACCESS = "internet_access";
            public const string PROC_STATISTICS_BLOCKED_PROCESS = "blocked_process";


            /// <summary>
            /// Numbered by position: SIGNED is 0, NOT_SIGNED is 1 and the third member is 2.
            /// </summary>
            public enum TSignature
            {
                SIGNED,
                NOT_SIGNED,
                PANDA_SIGNED,
            };

            /// <summary>
            /// Numbered by position from BLOCKED at 0 to IN_QUARANTINE_AND_DISK at 5. BLOCKED is
            /// therefore the default value of the enum type.
            /// </summary>
            public enum TStatus
            {
                BLOCKED,
                NO_BLOCKED,
                INVALID,
                ACCESSIBLE_IN_DISK,
                INACCESIBLE,
                IN_QUARANTINE_AND_DISK,
            };

            /// <summary>
            /// SAFE is 0 and the rest count up, so DANGEROUS is 4 and risk can be compared by
            /// number; a value above SAFE means some level of risk. TuneUp.Classification gives the
            /// same five names the same numbers.
            /// </summary>
            public enum TClassification
            {
                SAFE = 0,
                LOW_RISK,
                MEDIUM_RISK,
                HIGH_RISK,
                DANGEROUS
            };

            /// <summary>
            /// NO_FILTER is 0, then last month is 1, last week is 2 and last day is 3. This is the
            /// reverse of Wifi.FilterDate, where 1 is the last day and 3 the last month.
            /// </summary>
            public enum TFilter
            {
                NO_FILTER = 0,
                LAST_MONTH_FILTER,
                LAST_WEEK_FILTER,
                LAST_DAY_FILTER,
            };

            /// <summary>
            /// "Name" is shared with paterctrl.PTRC_USER_NAME_KEY and
            /// Wifi.KEY_HISTORICAL_WIFI_RESULTS_NAME. "Risk" is shared with
            /// TuneUp.STARTUP_PROGRAM_RISK_KEY, and "Date" with
            /// Scheduled_Analysis.SCH_ANAL_TRIGGER_DATE.
            /// </summary>
            public const string KEY_PROCMOM_PROCESS_NAME = "Name";
            public const string KEY_PROCMON_DATE = "Date";
            public const string KEY_PROCMON_RISK_LEVEL = "Risk";
            public const string KEY_PROCMON_CONNECTIONS = "Connections";
        }
        #endregion ProcessMonitor

        #region Count AV
        public class CountersAV
        {
            /// <summary>
            /// The codes run opposite to the length of the window: "0" is all, "1" the month, "2"
            /// the week and "3" the day. The constants are declared starting with the day.
            /// </summary>
            public const string STAT_FILTER_DATE_LAST_DAY = "3";
            public const string STAT_FILTER_DATE_LAST_WEEK = "2";
            public const string STAT_FILTER_DATE_LAST_MONTH = "1";
            public const string STAT_FILTER_DATE_ALL = "0";

            /// <summary>
            /// Counter keys are lower case except "PUIs". Keys are compared exactly, so that mixed
            /// case has to be kept.
            /// </summary>
            public const string STAT_COUNTER_VIRUS = "virus";
            public const string STAT_COUNTER_SPYWARE = "spyware";
            public const string STAT_COUNTER_OTHER = "other";
            public const string STAT_COUNTER_SUSPICIOUS = "suspicious";
            public const string STAT_COUNTER_COOKIES = "cookies";
            public const string STAT_COUNTER_SUSPICIOUS_OPS = "suspicious_ops";
            public const string STAT_COUNTER_PUIS = "PUIs";
            public const string STAT_COUNTER_BLOCKED = "blocked";
            public const string STAT_COUNTER_TOTAL_DETECTIONS = "total_detections";
        }
        #endregion

          #region SecBot
        public class exttools
        {
            /// <summary>
            /// The four tool names are matched as whole strings, each in the case shown.
            /// </summary>
            public const string EXTERNAL_TOOL_VIRTUALKEY = "VirtualKey";
            public const string EXTERNAL_TOOL_SECURE_DELETE = "SecureDelete";
            public const string EXTERNAL_TOOL_FILE_ENCRYPTION = "FileEncryption";
            public const string EXTERNAL_TOOL_PASSWORD_MANAGEMENT = "PasswordManagement";
        }
        #endregion

        #region TuneUp

        /// <summary>
        /// Cleanup areas and subareas, risk classification, registry areas and value types,
        /// progress keys, and the startup-program and registry-cleanup definitions.
        /// </summary>
        public class TuneUp
        {
            /// <summary>
            /// States start at 1. A zero value is not a cleanup state.
            /// </summary>
            public enum CLEANUP_STATE
            {
                CLEANUP_STATE_INPROGRESS = 1, // cleanup in progress
                CLEANUP_STATE_DONE = 2 // cleanup done
            };

            public enum Cleanup_Area
            {
                /// <summary>
                /// Each area id is 4096 plus a number from 1 to 6, so this first one is 1024 * 4 +
                /// 1 = 4097 and the last is 4102. These constant expressions are folded at compile
                /// time, so the stored numbers are exactly those sums.
                /// </summary>
                CLEANUP_AREA_ID_WINDOWS = 1024 * 4 + 1,
                CLEANUP_AREA_ID_BROWSER_IEXPLORER = 1024 * 4 + 2,
                CLEANUP_AREA_ID_BROWSER_CHROME = 1024 * 4 + 3,
                CLEANUP_AREA_ID_BROWSER_FIREFOX = 1024 * 4 + 4,
                CLEANUP_AREA_ID_BROWSER_MS_EDGE = 1024 * 4 + 5,
                CLEANUP_AREA_ID_BROWSER_MS_EDGE_CHROMIUM = 1024 * 4 + 6
            };

            /// <summary>
            /// Subareas are numbered 1 to 18, except CLEANUP_SUBAREA_ID_WINDOWS_REGISTRY, which is
            /// (3 + 0) * 1024 * 1024 = 3145728. That value lies outside the 1 to 18 run, so a range
            /// check over subareas has to handle it separately. The "+ 0" terms leave the first
            /// three values at 1, 2 and 3.
            /// </summary>
            public enum Cleanup_Subarea
            {
                CLEANUP_SUBAREA_ID_WINDOWS_TEMP = 1 + 0,
                CLEANUP_SUBAREA_ID_WINDOWS_RECYCLER = 2 + 0,
                CLEANUP_SUBAREA_ID_WINDOWS_LOGS = 3 + 0,
                CLEANUP_SUBAREA_ID_WINDOWS_REGISTRY = ((3 + 0) * 1024 * 1024),
                CLEANUP_SUBAREA_ID_IEXPLORER_COOKIES = 4,
                CLEANUP_SUBAREA_ID_IEXPLORER_HISTORY = 5,
                CLEANUP_SUBAREA_ID_IEXPLORER_TEMP = 6,
                CLEANUP_SUBAREA_ID_CHROME_CACHE = 7,
                CLEANUP_SUBAREA_ID_CHROME_COOKIES = 8,
                CLEANUP_SUBAREA_ID_CHROME_HISTORY = 9,
                CLEANUP_SUBAREA_ID_FIREFOX_CACHE = 10,
                CLEANUP_SUBAREA_ID_FIREFOX_COOKIES = 11,
                CLEANUP_SUBAREA_ID_FIREFOX_HISTORY = 12,
                CLEANUP_SUBAREA_ID_MS_EDGE_CACHE = 13,
                CLEANUP_SUBAREA_ID_MS_EDGE_COOKIES = 14,
                CLEANUP_SUBAREA_ID_MS_EDGE_HISTORY = 15,
                CLEANUP_SUBAREA_ID_MS_EDGE_CHROMIUM_CACHE = 16,
                CLEANUP_SUBAREA_ID_MS_EDGE_CHROMIUM_COOKIES = 17,
                CLEANUP_SUBAREA_ID_MS_EDGE_CHROMIUM_HISTORY = 18
            };

            /// <summary>
            /// SAFE through DANGEROUS have the same numbers, 0 to 4, as
            /// ProcessMonitor.TClassification. CLASSIF_MAX_VALUE is -1, which is below SAFE, so it
            /// is the smallest value in numeric order and a test such as value &gt;= SAFE leaves it
            /// out.
            /// </summary>
            public enum Classification
            {
                SAFE = 0,
                LOW_RISK,
                MEDIUM_RISK,
                HIGH_RISK,
                DANGEROUS,
                CLASSIF_MAX_VALUE = -1
            };

            /// <summary>
            /// Numbered by position from 0 to 10, so eClassesAndObjects is 0 and eRecentDocs is 10.
            /// </summary>
            public enum RegistryAreas
            {
                eClassesAndObjects = 0,
                eSharedDLLs,
                eFileExtensions,
                eSystemFonts,
                eApplicationInfo,
                eApplicationPaths,
                eHelpFiles,
                eAppSettings,
                eSystemDrivers,
                eWindowsSounds,
                eRecentDocs
            };

            /// <summary>
            /// The same eleven names, starting at 100, so each member equals its RegistryAreas
            /// counterpart plus 100; for example, eSharedDLLs is 101 and eRecentDocs is 110. A
            /// direct cast between the two enums keeps the number, so converting one to the other
            /// means adding or subtracting 100.
            /// </summary>
            public enum RegistryAreas_NewTask
            {
                eClassesAndObjects = 100,
                eSharedDLLs,
                eFileExtensions,
                eSystemFonts,
                eApplicationInfo,
                eApplicationPaths,
                eHelpFiles,
                eAppSettings,
                eSystemDrivers,
                eWindowsSounds,
                eRecentDocs
            };

            /// <summary>
            /// The four value types are 0 to 3, and eRegTypeInvalid sits outside them at -1.
            /// </summary>
            public enum eRegTypeValue
            {
                eRegTypeNumeric = 0,
                eRegTypeText = 1,
                eRegTypeBinary = 2,
                eRegTypeNumericQUAD = 3,
                eRegTypeInvalid = -1
            };

            /// <summary>
            /// The two real actions are 0 and 1, with -1 used for the invalid action.
            /// </summary>
            public enum eRegistryAction
            {
                eRegActionRemoveKey = 0,
                eRegActionRemoveValue = 1,
                eInvalidRegistryAction = -1
            };

            /// <summary>
            /// Cleanup progress keys. Each size key has a matching "...Unit" key, so a size and its
            /// unit are stored as separate entries. "ID" is the same text as
            /// Prod_adiag.KEY_EVENT_ID.
            /// </summary>
            public const string KEY_CLEANUP_TOTAL_AREA_DATA = "TotalAreaData";
            public const string KEY_CLEANUP_AREAS_DATA_LIST = "TotalAreasDataList";
            public const string KEY_CLEANUP_SUBAREA_DATA = "SubAreaData";
            public const string KEY_CLEANUP_ID = "ID";
            public const string KEY_CLEANUP_CURRENT_ID = "CurrentID";
            public const string KEY_CLEANUP_STATE = "State";
            public const string KEY_CLEANUP_TOTAL_FILES = "TotalFiles";
            public const string KEY_CLEANUP_TOTAL_FILES_LENGTH = "TotalFilesSize";
            public const string KEY_CLEANUP_TOTAL_FILES_LENGTH_UNIT = "TotalFilesSizeUnit";
            public const string KEY_CLEANUP_RECOVERED_FILES = "RecoveredFiles";
            public const string KEY_CLEANUP_RECOVERED_FILES_LENGTH = "RecoveredFilesSize";
            public const string KEY_CLEANUP_RECOVERED_FILES_LENGTH_UNIT = "RecoveredFilesSizeUnit";
            public const string KEY_CLEANUP_CLEAN_DATETIME = "TuneUpDateTime";
            public const string KEY_CLEANUP_TOTAL_REGENTRIES_SCANNED = "TotalRegEntriesScanned";
            public const string KEY_CLEANUP_TOTAL_REGENTRIES_DELETED = "TotalRegEntriesDeleted";
            public const string KEY_CLEANUP_SUBAREA_LIST_DATA = "SubareaListData";
            public const string KEY_CLEANUP_PROGRESS_SUBAREA_ID = "ProgressSubArea";
            public const string KEY_CLEANUP_PERCENTAGE = "Percentage";

            #region StartupProgram
            /// <summary>
            /// Uses the same 0 to 3 numbering as Wifi.FilterDate.
            /// </summary>
            public enum STARTUP_PROGRAM_FILTER
            {
                eAllStartupProgram = 0,
                eLastDayStartupProgram = 1,
                eLastWeekStartupProgram = 2,
                eLastMonthStartupProgram = 3
            };

            /// <summary>
            /// actDisable is 0 and actEnable is 1, and STARTUP_PROGRAM_STATUS below has eDisabled
            /// at 0 and eEnabled at 1 by position, so the two enums agree on those numbers.
            /// actRemove, at 2, has no status counterpart.
            /// </summary>
            public enum STARTUP_PROGRAM_ACTIONS
            {
                actDisable = 0,
                actEnable = 1,
                actRemove = 2
            };

            public enum STARTUP_PROGRAM_STATUS
            {
                eDisabled,
                eEnabled
            };

            /// <summary>
            /// "Status" is shared with paterctrl.PCTRLINFO_STATUS_DATA, and "Path" with
            /// analysis.NDK_ANALYSIS_SAMPLE_RESULT_PATH and UAAction.UAACTION_FOLDER_PATH.
            /// "TimeStamp" here has a capital S, while the wifi key is "Timestamp", and under the
            /// default case-sensitive comparison these are two different keys.
            /// </summary>
            public const string STARTUP_PROGRAM_GUID_KEY = "GUID";
            public const string STARTUP_PROGRAM_PATH = "Path";
            public const string STARTUP_PROGRAM_SOURCE_PATH = "SourcePath";
            public const string STARTUP_PROGRAM_STATUS_KEY = "Status";
            public const string STARTUP_PROGRAM_IS_SIGNED_KEY = "IsSigned";
            public const string STARTUP_PROGRAM_IS_PANDA_SIGNED_KEY = "IsPandaSigned";
            public const string STARTUP_PROGRAM_RISK_KEY = "Risk";
            public const string STARTUP_PROGRAM_DATETIME_KEY = "DateTime";
            public const string STARTUP_PROGRAM_TIMESTAMP_KEY = "TimeStamp";
            public const string STARTUP_PROGRAM_ACTION_KEY = "Action";
            public const string STARTUP_PROGRAM_IS_LAUNCH_FROM_REGISTRY = "IsFromRegistry";
            public const string STARTUP_PROGRAM_IS_NEW = "IsNew";
            public const string STARTUP_PROGRAM_QUARANTINE_PATH = "QuarantinePath";
            public const string STARTUP_PROGRAM_FILE_NOT_FOUND = "FileNotFound";
            #endregion StartupProgram

            #region Clean Registry
            /// <summary>
            /// Numbered by position: TASK_TYPE_NEW is 0 and TASK_TYPE_UPDATE is 1.
            /// </summary>
            public enum TaskType
            {
                TASK_TYPE_NEW = 0,
                TASK_TYPE_UPDATE
            };

            /// <summary>
            /// Registry cleanup entry keys. These are written in camelCase, unlike most keys in
            /// this file, and must be copied exactly.
            /// </summary>
            public const string TUNEUP_REGISTRY_KEYROOT = "entryKeyRoot";
            public const string TUNEUP_REGISTRY_SUBKEY = "entrySubKey";
            public const string TUNEUP_REGISTRY_VALUE_NAME = "entryValueName";
            public const string TUNEUP_REGISTRY_VALUE = "entryValue";
            public const string TUNEUP_REGISTRY_TYPE_DATA = "entryTypeData";
            public const string TUNEUP_REGISTRY_ENTRY_ID = "guidEntryId";
            public const string TUNEUP_REGISTRY_FULL_PATH = "entryFullPath";
            public const string TUNEUP_REGISTRY_ASSOCIATED_ACTION = "actionToDo";
            public const string TUNEUP_REGISTRY_RESULT = "actionRegResult";
            public const string TUNEUP_REGISTRY_TOTAL_ENTRIES = "actionRegEntriesCount";


            #endregion Clean Registry
        }
        #endregion TuneUp

        #region Analysis

        /// <summary>
        /// The codes are written in hex; in decimal they are 0, 10, 20, 30, 40, 100 and 200. They
        /// rise in the declared order but not in even steps, so a code cannot be worked out from
        /// its position.
        /// </summary>
        public class AnalysisReponseType
        {
            public const UInt32 NANO_RESPONE_UNKNOW = 0x00000000;
            public const UInt32 NANO_RESPONSE_NOT_CLASSIFIED = 0x0000000A;
            public const UInt32 NANO_RESPONSE_SUSPICIOUS = 0x00000014;
            public const UInt32 NANO_RESPONSE_GOODWARE = 0x0000001E;
            public const UInt32 NANO_RESPONSE_DAMAGED = 0x00000028;
            public const UInt32 NANO_RESPONSE_MALWARE = 0x00000064;
            public const UInt32 NANO_RESPONSE_PUI = 0x000000C8;
        };

        #endregion Analysis

        #region Scheduled Analysis
        /// <summary>
        /// Trigger periods, analysis types and the keys of a scheduled analysis definition.
        /// </summary>
        public class Scheduled_Analysis
        {

            #region Scheduled types

            /// <summary>
            /// TRIGGER_PERIOD_ONCE is 1 and the rest follow by position: HOUR is 2, DAY 3, WEEK 4,
            /// MONTH 5 and YEAR 6. No member is 0. ProgramAnalysis.PROGRAM_ANALYSIS_TRIGGER_PERIOD
            /// uses the same numbers for the same names.
            /// </summary>
            public enum SCHEDULER_ANALYSIS_TRIGGER_PERIOCITY
            {
                TRIGGER_PERIOD_ONCE = 1,
                TRIGGER_PERIOD_HOUR,
                TRIGGER_PERIOD_DAY,
                TRIGGER_PERIOD_WEEK,
                TRIGGER_PERIOD_MONTH,
                TRIGGER_PERIOD_YEAR,
            };

            /// <summary>
            /// SCH_ANALYSIS_TYPE_MY_PC (1001), SCH_ANALYSIS_TYPE_QUICK_SCAN (1002) and
            /// SCH_ANALYSIS_TYPE_PATHS (10) equal analysis.ANALYSIS_DEMAND_TYPES
            /// ANALYSISTYPE_MYCOMPUTER (0x3E9), ANALYSISTYPE_QUICK_SCAN (0x3EA) and
            /// ANALYSISTYPE_PATH (0x0A). A cast between the two enums therefore lands on the
            /// like-named member for these three values.
            /// </summary>
            public enum SCHEDULER_ANALYSIS_TYPE
            {
                SCH_ANALYSIS_TYPE_MY_PC = 1001,
                SCH_ANALYSIS_TYPE_QUICK_SCAN = 1002,
                SCH_ANALYSIS_TYPE_PATHS = 10
            }

            /// <summary>
            /// "Period", "IntervalHour", "IntervalDay", "IntervalWeek", "DaysOfWeek" and
            /// "DayOfMonth" are the same texts as the ProgramAnalysis keys. A trigger map can
            /// therefore be read with either set of constants.
            /// </summary>
            public const string SCH_ANAL_TRIGGER_PERIODICITY = "Period";
            public const string SCH_ANAL_TRIGGER_DATE = "Date";
            public const string SCH_ANAL_TRIGGER_DAYS_OF_WEEK = "DaysOfWeek";
            public const string SCH_ANAL_TRIGGER_DAY_OF_MONTH = "DayOfMonth";
            public const string SCH_ANAL_TRIGGER_HOUR = "IntervalHour";
            public const string SCH_ANAL_TRIGGER_INTERVAL_DAY = "IntervalDay";
            public const string SCH_ANAL_TRIGGER_INTERVAL_WEEK = "IntervalWeek";
            public const string SCH_ANAL_GENDATA_NAME = "AnalysisName";
            public const string SCH_ANAL_GENDATA_ELEMENT_LIST = "AnalysisElementList";
            /// <summary>
            /// "AnalysisType" is also the text of analysis.ANALYSIS_STATISTICS_TYPE_ANALYSIS and
            /// analysis.NDK_ANALYSIS_TYPE.
            /// </summary>
            public const string SCH_ANAL_ELEMENT_LIST_TYPE = "AnalysisType";
            public const string SCH_ANAL_EXCLUSIONS_PATHS = "Paths";
            public const string SCH_ANAL_EXCLUSIONS_EXTENSIONS = "Extensions";
            public const string SCH_ANAL_SCAN_OPTIONS_COMPRESSED = "CompressedFiles";
            public const string SCH_ANAL_SCAN_OPTIONS_VIRUS_DETECTION = "VirusDetection";
            public const string SCH_ANAL_SCAN_OPTIONS_SPYWARE = "Spyware";
            public const string SCH_ANAL_SCAN_OPTIONS_HACKING_TOOLS = "HackingTools";
            public const string SCH_ANAL_SCAN_OPTIONS_SUSPECTS = "Suspects";
            public const string SCH_ANAL_SCAN_OPTIONS_PUPS = "Pups";

            #endregion Scheduled types
        }
        #endregion Scheduled Analysis

        #region Campaigns

        public class Campaigns
        {
            #region Enums
            /// <summary>
            /// Campaign ids are 0 to 2, and file types are 0 and 1. The alert campaign and the HTML
            /// type, both 0, are the enum defaults.
            /// </summary>
            public enum CAMPAIGNS_IDS
            {
                CAMPAIGN_ID_ALERT = 0,
                CAMPAIGN_ID_BANNER = 1,
                CAMPAIGN_ID_SPLASH = 2
            }

            public enum CAPAIGNS_FILE_TYPES
            {
                CAMPAIGN_TYPE_HTML = 0,
                CAMPAIGN_TYPE_IMAGE = 1
            }
            #endregion Enums

        }

        #endregion Campaigns

        #region Proxy
        /// <summary>
        /// Proxy setting keys. The leading underscore is part of each key and must be kept.
        /// </summary>
        public class Proxy
        {
            public const string PRX_USER_NAME = "_prxUser";
            public const string PRX_USER_PASS = "_prxPass";
            public const string PRX_SERVER = "_prxSrvr";
        }
        #endregion Proxy

        #region Secconsole
        public class Secconsole
        {
            /// <summary>
            /// This is a uint enum, so 0x80000001 (2147483649) and 0x8ff00000 (2414870528) fit
            /// without the unchecked casts that ProcessMonitor needs for Int32. Both values above 1
            /// have the top bit set, while success and "required" are 0 and 1.
            /// </summary>
            public enum eValidationAccessStatus : uint
            {
                eValidationOk = 0U,
                eValidationRequired = 1U,
                eValidationAccessDenied = 0x80000001,
                eValidationUnknown = 0x8ff00000
            };

        }
        #endregion Secconsole

        #region Analysis
        /// <summary>
        /// Trigger periods and task keys for program analysis tasks.
        /// </summary>
        public class ProgramAnalysis
        {
            public enum PROGRAM_ANALYSIS_TRIGGER_PERIOD
            {
                TRIGGER_PERIOD_ONCE = 1,
                TRIGGER_PERIOD_HOUR,
                TRIGGER_PERIOD_DAY,
                TRIGGER_PERIOD_WEEK,
                TRIGGER_PERIOD_MONTH,
                TRIGGER_PERIOD_YEAR,
            };

            /// <summary>
            /// PROGRAM_ANALYSIS_TASK_INTERVAL is "Period", the same text as
            /// Scheduled_Analysis.SCH_ANAL_TRIGGER_PERIODICITY. The start time is split across
            /// three keys: the whole value, the date and the hour.
            /// </summary>
            public const string PROGRAM_ANALYSIS_TASK_ID = "TaskID";
            public const string PROGRAM_ANALYSIS_TASK_NAME = "TaskName";
            public const string PROGRAM_ANALYSIS_TASK_ACTIVE = "TaskActive";
            public const string PROGRAM_ANALYSIS_TASK_INTERVAL = "Period";
            public const string PROGRAM_ANALYSIS_TASK_START_TIME = "StartTime";
            public const string PROGRAM_ANALYSIS_TASK_START_TIME_DATE = "StartTimeDate";
            public const string PROGRAM_ANALYSIS_TASK_START_TIME_TIME = "StartTimeHour";

            public const string SCHEDULED_INTERVAL_DAY = "IntervalDay";
            public const string SCHEDULED_INTERVAL_HOUR = "IntervalHour";
            public const string SCHEDULED_INTERVAL_WEEK = "IntervalWeek";
            public const string SCHEDULED_DAYS_OF_WEEEK = "DaysOfWeek";
            public const string SCHEDULED_DAY_OF_MONTH = "DayOfMonth";
            /// <summary>
            /// SCHEDULED_WEEK_OF_MONTH and SCHEDULED_INTERVAL_WEEK both hold "IntervalWeek", so
            /// both refer to the same entry of a map. SCHEDULED_DAYS_OF_WEEEK ("DaysOfWeek") and
            /// SCHEDULED_DAY_OF_WEEK ("DayOfWeek") differ by one letter and are separate entries.
            /// </summary>
            public const string SCHEDULED_WEEK_OF_MONTH = "IntervalWeek";
            public const string SCHEDULED_DAY_OF_WEEK = "DayOfWeek";
            public const string SCHEDULED_MONTH = "Month";
        }
        #endregion Analysis

        #region PaterControl
        /// <summary>
        /// Query enums and the keys for browsing records and users.
        /// </summary>
        public class paterctrl
        {

            #region Enums


            /// <summary>
            /// Uses the same 0 to 3 numbering as Wifi.FilterDate: all, last day, last week, last
            /// month.
            /// </summary>
            public enum TPCTRFilterDate
            {
                eFilterDateAll = 0,
                eFilterDateLastDay = 1,
                eFilterDateLastWeek = 2,
                eFilterDateLastMonth = 3
            };

            /// <summary>
            /// All is 0, allowed is 1 and denied is 2; every enum in this group sets its values
            /// explicitly from 0.
            /// </summary>
            public enum TPCTRLFilterType
            {
                eFilterTypeAll = 0,
                eFilterTypeAllowed = 1,
                eFilterTypeDenied = 2
            };

            /// <summary>
            /// Sort columns 0 to 4. This set is separate from Wifi.OrderBy, whose numbers name
            /// different columns.
            /// </summary>
            public enum TPCTRLOrderBy
            {
                eOrderByURL = 0,
                eOrderByCategories = 1,
                eOrderByDatetime = 2,
                eOrderByResult = 3,
                eOrderByTotalCount = 4
            };

            public enum TPCTRLOrderDirection
            {
                eOrderDirectionAsc = 0,
                eOrderDirectionDes = 1
            };

            /// <summary>
            /// Query kinds 0 to 2, with URL queries at 0 as the default.
            /// </summary>
            public enum TPCTRLQueryType
            {
                eQueryTypeQueryUrls = 0,
                eQueryTypeQueryDomains = 1,
                eQueryTypeQueryCategories = 2
            };
            #endregion Enums

            #region Data strings
            /// <summary>
            /// Request keys. Wifi.KEY_HISTORICAL_WIFI_ORDERBY is also "OrderBy", but its direction
            /// key is "Direction", not "OrderDirection" as here, so the two request maps do not
            /// share a direction entry.
            /// </summary>
            public const string PCTRLINFO_USER_KEY = "User";
            public const string PCTRLINFO_FILTER_DATE_KEY = "FilterDate";
            public const string PCTRLINFO_ORDER_BY_KEY = "OrderBy";
            public const string PCTRLINFO_ORDER_DIRECTION_KEY = "OrderDirection";
            public const string PCTRLINFO_FILTER_CATEGORY_KEY = "FilterCategory";
            public const string PCTRLINFO_FILTER_DOMAIN_KEY = "FilterDomain";
            public const string PCTRLINFO_MAX_RESULTS_COUNT_KEY = "MaxResults";
            public const string PCTRLINFO_FILTER_TYPE_KEY = "FilterType";
            public const string PCTRLINFO_FILTERNAME = "MyFilter";

            /// <summary>
            /// Result keys. Date and time each come as text and as an "...InTimeStamp" variant, a
            /// different suffix from the "Timestamp" keys used in the wifi group.
            /// </summary>
            public const string PCTRLINFO_URL_PATH_DATA = "URL";
            public const string PCTRLINFO_CATEGORY_LIST_DATA = "CategoryList";
            public const string PCTRLINFO_DATE_DATA = "Date";
            public const string PCTRLINFO_DATE_DATA_TIMESTAMP = "DateInTimeStamp";
            public const string PCTRLINFO_TIME_DATA = "Time";
            public const string PCTRLINFO_TIME_DATA_TIMESTAMP = "TimeInTimeStamp";
            public const string PCTRLINFO_STATUS_DATA = "Status";
            public const string PCTRLINFO_DOMAIN_DATA = "Domain";
            public const string PCTRLINFO_CATEGORY_DATA = "Category";
            public const string PCTRLINFO_TOTAL_COUNTER = "Total";

            /// <summary>
            /// "Domain" here is the same text as PCTRLINFO_DOMAIN_DATA, and "Name" is shared with
            /// ProcessMonitor.KEY_PROCMOM_PROCESS_NAME.
            /// </summary>
            public const string PTRC_SID_KEY = "SID";
            public const string PTRC_USER_NAME_KEY = "Name";
            public const string PTRC_DOMAIN_NAME_KEY = "Domain";
            public const string PTRC_ISACTIVE_KEY = "IsActive";
            /// <summary>
            /// PTRC_FILTER_NAME is "DescriptText_NativeText", the same text as
            /// License.LICENSE_ERROR_DESCRIPT_TEXT.
            /// </summary>
            public const string PTRC_FILTER_NAME = "DescriptText_NativeText";
            public const string PTRC_FILTER_CATEGORIES = "Categories";
            #endregion Data strings

        }
        #endregion PaterControl

        #region IdentityProtect
        /// <summary>
        /// "Category" and "IsActive" have the same text as paterctrl.PCTRLINFO_CATEGORY_DATA and
        /// paterctrl.PTRC_ISACTIVE_KEY. The three blocked-access keys share a common leading word.
        /// </summary>
        public class identityProtect
        {
            public const string IDPROT_CATEGORY_NAME = "Category";
            public const string IDPROT_CATEGORY_ACTIVE = "IsActive";
            public const string IDPROT_CATEGORY_PREDEFINED = "IsPredefined";
            public const string IDPROT_CATEGORY_EXTENSIONS = "ExtensionList";
            public const string DATASHLD_APP_BLOCKED_PATH = "DatashieldAppBlockedPath";
            public const string DATASHLD_PATH_ACCESS_DENIED = "DatashieldPathAccessDenied";
            public const string DATASHLD_ACCESS_DENIED_DATE = "DatashieldPathAccessDeniedDate";
        }
        #endregion IdentityProtect

        #region analysis
        public class analysis
        {
            /// <summary>
            /// The values are not in numeric order; in decimal they are 10, 1001, 2, 4, 5, 7, 1002,
            /// 9 and 1000, and none is 0. 1001, 1002 and 10 match the scheduled types MY_PC,
            /// QUICK_SCAN and PATHS. The literal 0X3E9 uses an upper-case X, which C# reads the
            /// same as 0x.
            /// </summary>
            public enum ANALYSIS_DEMAND_TYPES
            {
                ANALYSISTYPE_PATH = 0x0A,
                ANALYSISTYPE_MYCOMPUTER = 0X3E9,
                ANALYSISTYPE_MEMORY = 0x02, //To be integrated in scheduled and demanded analysis
                ANALYSISTYPE_BOOTS = 0x04, //To be integrated in scheduled and demanded analysis
                ANALYSISTYPE_ALL_LOCAL_DISK = 0x05,
                ANALYSISTYPE_SYS_MALWARE = 0x07, //To be integrated in scheduled and demanded analysis.
                ANALYSISTYPE_QUICK_SCAN = 0x3EA,
                ANALYSISTYPE_COOKIES = 0x09,
                ANALYSISTYPE_ANALYSIS_PLUG_CAT = 0x3E8, //Used only to launch analysis from the plug-in's context menu.    
            };

            /// <summary>
            /// Sources are 1 and 2, so no member is 0.
            /// </summary>
            public enum ANALYSIS_SOURCE
            {
                SCAN_ORDERED_BY_CONSOLE = 1,
                SCAN_ORDERED_BY_CONTEXTUAL = 2,
            }; //Where has been ordered the analysis

            /// <summary>
            /// Within this class, "AnalysisType" appears twice (ANALYSIS_STATISTICS_TYPE_ANALYSIS
            /// and NDK_ANALYSIS_TYPE) and "Type" appears twice (NDK_ANALYSIS_ELEMENT_TYPE and
            /// NDK_ANALYSIS_SAMPLE_RESULT_TYPE). On one map, each pair addresses a single entry.
            /// </summary>
            public const string ANALYSIS_STATISTICS_DATETIME = "AnalysisDateTime";
            public const string ANALYSIS_STATISTICS_TYPE_ANALYSIS = "AnalysisType";
            public const string ANALYSIS_STATISTICS_TOTAL_DETECTED = "AnalysisTotalDetected";
            public const string ANALYSIS_STATISTICS_TOTAL_ANALYZED = "AnalysisTotalElementsAnalyzed";
            public const string ANALYSIS_STATISTICS_TOTAL_NEUTRALIZED = "AnalysisTotalNeutralized";
            public const string NDK_ANALYSIS_ELEMENT_TYPE = "Type";
            public const string NDK_ANALYSIS_ELEMENT_ADDITIONAL_INFO = "AdditionalInfo";
            public const string NDK_SAFEBOOT_ANALYSIS_TYPE = "SafeBootAnalysisType";
            public const string NDK_ANALYSIS_TYPE = "AnalysisType";
            public const string NDK_ANALYSIS_SAMPLE_RESULT_PATH = "Path";
            public const string NDK_ANALYSIS_SAMPLE_RESULT_TYPE = "Type";
            public const string NDK_ANALYSIS_SAMPLE_IS_COMPRESSED = "IsCompressed";
            public const string NDK_ANALYSIS_SAMPLE_RESULT_PERFORMED_ACTION_LIST = "PerformedActionList";
            public const string PROFILE_SCAN = "ScanProfile";
        }
        #endregion analysis

        #region Suscriptors
        /// <summary>
        /// Subscriber names, matched as whole strings. Member names and texts do not follow a
        /// single pattern; for example, PATH_MGMT_SCAN_ACTIONS_SUSCRIPTOR holds
        /// "PatchMgmtScanActions", so go by the value.
        /// </summary>
        public class Suscriptors
        {
            public const string HOME_CONSOLE_ACITONS_SUSCRIPTOR = "ConsoleActions";
            public const string WIFI_AUDIT_CONSOLE_ACTIONS_SUSCRIPTOR = "WifiAuditActions";
            public const string STARTUP_MGR__CONSOLE_ACTIONS_SUSCRIPTOR = "StartupMgrActions";
            public const string SCAN_ACTIONS_SUSCRIPTOR = "ScanActions";
            public const string PATH_MGMT_SCAN_ACTIONS_SUSCRIPTOR = "PatchMgmtScanActions";
            public const string PATH_MGMT_HISTORICAL_ACTIONS_SUSCRIPTOR = "PatchMgmtHistoricalActions";
        }
        #endregion

        #region Config Keys
        /// <summary>
        /// Item numbers here are int, while the firewall IDS items are UInt32. Every value in both
        /// classes is below 0x80000000, so converting between the two types keeps the number
        /// unchanged.
        /// </summary>
        public class PlatformConfigItems
        {
            #region Defines
            /// <summary>
            /// Each constant is a config item number, and code compiled against it addresses that
            /// number. A leading zero in the hex, as in 0x0401700C, does not change the value,
            /// which equals 0x401700C.
            /// </summary>
            public const int KRE_TECH_ENABLED = 0x4017002;
            public const int ALL_HEURISTIC_TECH_ENABLED = 0x0401700C;
            public const int IINTERFACECFG_MALWARE_ALERTS_ENABLED = 0x400991E;
            public const int ENGINEAGENT_ON_ACCESS_PROCESS_ALERT_TIME = 0x2005009;
            public const int MODAV_SIG_FILES_POST_UPD_ANALISYS_ENABLED = 0x0400200E;
            public const int BLA_CFG_MW_AUTOMANAGEMENT_ENABLED = 0x400C003;
            public const int BLA_CFG_MW_AUTOMANAGEMENT_DELAY_DAYS = 0x400C004;
            public const int LOG_ENABLED_CONFIG_ITEM = 0x3052001;
            public const int LOG_PATH_CONFIG_ITEM = 0x3052002;
            public const int IINTERFACECFG_REFRESHDATA_WIDGETS_TIME_SECS = 0x4009950;
            public const int IINTERFACECFG_REFRESHDATA_DASHBOARDS_TIME_SECS = 0x4009951;
            public const int TEMP_CONFIG_CHANGES_DATE = 0x400905E;
            public const int INAPP_SHOP_ENABLED = 0x400995E;
            public const int CAMPAIGNS_BANNER_ID_CAMPAIGN = 0x400995F;
            public const int CAMPAIGNS_BANNER_RESOURCE_NAME = 0x4009960;
            public const int CAMPAIGNS_SPLASH_ID_CAMPAIGN = 0x4009961;
            public const int CAMPAIGNS_SPLASH_RESOURCE_NAME = 0x4009962;
            public const int CAMPAIGNS_TRACKING_URL = 0x4009963;
            public const int SHOW_USB_SCAN_TOAST = 0x4009964;
            public const int SHOW_STARTUP_PROGR_TOAST = 0x4025009;
            public const int LAUNCH_WELCOME_URL_ENABLED = 0x4009965;
            public const int WIFI_AUDIT_NOTIFICATIONS_ENABLED = 0x4009966;
            public const int WIFI_AUDIT_NOTIFIABLE_SECURITY_LEVELS_MASK = 0x4009967;
            public const int WIFI_AUDIT_NOTIFICATIONS_EXCLUDED_SSID_LIST = 0x4009968;
            public const int UPSELLING_TRACKING_URL = 0x400996F;
            public const int INAPP_UPSELLING_ENABLED = 0x4009970;
            public const int INAPP_MYACCOUNT_ENABLED = 0x4009973;
            /// <summary>
            /// The two game mode items are 0x400995C and 0x4009972, far apart in number though
            /// listed together. The order of this listing does not follow the numbers.
            /// </summary>
            public const int GAME_MODE_ON_FULLSCREEN_ACTIVE = 0x400995C;
            public const int GAME_MODE_ON_DEMAND_ACTIVE = 0x4009972;
            public const int INAPP_MYDEVICES_ENABLED = 0x4009974;
            public const int CONFIG_ITEM_MY_ACCOUNT_SHOWED = 0x4009944;
            public const int CONFIG_ITEM_PARENTAL_CONTROL_SHOW_WIZARD = 0x400993A;
            public const int CONFIG_ITEM_PARENTAL_CTRL_FILTERS = 0x400995D;
            public const int CONFIG_ITEM_IS_MANAGED_BY_ADMINISTRATOR = 0x4009921;
            public const int CONFIG_ITEM_ADMIN_TOOL_ACTIVE = 0x4009959;
            public const int CONFIG_ITEM_ADMIN_TOOL_ACCESS_PASS = 0x400995A;
            public const int CONFIG_ITEM_ADMIN_ENABLED_CFG_FLAGS = 0x400995B;
            public const int PARENTAL_CONTROL_ALERTS_ENABLED = 0x4009976;
            public const int CLEANUP_RECOMMENDATION_ALERT_ENABLED = 0x4009978;
            public const int CLEANUP_SYSTEM_FREE_SPACE_NEEDED_FOR_NOTIFY = 0x4009979;
            public const int ADIAG_NOTIFICATIONS = 0x400997A;
            public const int ALERTS_NOTIFICATIONS_HISTORY = 0x400997B;
            public const int ALERTS_NOTIFICATIONS_HISTORY_MAX = 0x400997C;
            public const int CRITICAL_NEWS_ALERTS_ENABLED = 0x400997D;
            /// <summary>
            /// From VPN_ENABLED at 0x4009984 to APPLY_SHOP_DISCCOUNT at 0x4009994, each number is
            /// used once and in order. The three URL_OAUTH items listed among them are numbered
            /// elsewhere, at 0x400906B to 0x400906D.
            /// </summary>
            public const int VPN_ENABLED = 0x4009984;
            public const int VPN_AUTH_TOKEN = 0x4009985;
            public const int VPN_AUTH_ALTERNATE_TOKEN = 0x4009986;
            public const int VPN_TRAFFIC_CONSUMED_PERCENT_FOR_NOTIFY = 0x4009987;
            public const int VPN_AUTH_ID = 0x4009988;
            public const int VPN_AUTH_SECRET = 0x4009989;
            public const int VPN_CONNECTION_COUNTRY = 0x400998A;
            public const int VPN_AUTO_START = 0x400998B;
            public const int VPN_LOGIN_NAME = 0x400998C;
            public const int VPN_TOKEN_EXPIRATION_DATE = 0x400998D;
            public const int VPN_INSTALL_STATUS = 0x400998E;
            public const int VPN_AUTO_START_IF_WIFI_NO_SECURE = 0x400998F;
            public const int INAPP_VPN_SHOP_ENABLED = 0x4009990;
            public const int URL_OAUTH_SERVER_BASE = 0x400906B;
            public const int URL_OAUTH_AUTHORIZE_PATH = 0x400906C;
            public const int URL_OAUTH_TOKEN_PATH = 0x400906D;
            public const int VPN_BACKEND_SERVICE_URL = 0x4009991;
            public const int VPN_LIST_URL_EXCLUSIONS = 0x4009992;
            public const int VPN_REQUIRE_SYSTEM_RESTART = 0x4009993;
            public const int APPLY_SHOP_DISCCOUNT = 0x4009994;
            public const int VPN_TIMER_REFRESH_TOKENS_ENABLED = 0x400999E;
            public const int VPN_CHECK_AFTER_EXPIRATION_REFRESH_TOKEN_MIN = 0x400999F;
            public const int URL_WELCOME_LAUNCHED = 0x40099A1;
            public const int SIMILAR_WEB_IS_AVAILABLE = 0x40099A8;
            /// <summary>
            /// Width and height are consecutive item numbers, 0x40099B2 and 0x40099B3.
            /// </summary>
            public const int SPLASH_CAMPAIGN_WIDTH = 0x40099B2;
            public const int SPLASH_CAMPAIGN_HEIGHT = 0x40099B3;
            public const int CONSOLE_ENDPOINT_VISIBLE = 0x400996E;
            public const int VPN_KILLSWITCH_ENABLED = 0x40099BF;
            #endregion Defines
        }
        #endregion Config Keys

        /// <summary>
        /// A uint enum holding the same fifteen bits as PROTECTION_IDS, plus five higher ones. Its
        /// COM_ members reuse the numbers of the PROTECTION_ID_ members, so each bit has two names.
        /// </summary>
        public class Adminproducts
        {
            /// <summary>
            /// With [Flags], ToString on a combination lists the names of its set bits, and HasFlag
            /// tests a single bit. Because two names share each bit, which name ToString shows for
            /// a bit is not specified by the framework.
            /// </summary>
            [Flags]
            public enum PROTECTION_IDS : uint
            {
                PROTECTION_ID_FILE_RESIDENT = 0x00000002,
                PROTECTION_ID_MAIL_RESIDENT = 0x00000004,
                PROTECTION_ID_FIREWALL = 0x00000040,
                PROTECTION_ID_DEVICE_CONTROL = 0x00000100,
                PROTECTION_ID_EXCHANGE_MAILBOX = 0x00000200,
                PROTECTION_ID_EXCHANGE_TRANSPORT = 0x00000400,
                PROTECTION_ID_EXCHANGE_ANTISPAM = 0x00000800,
                PROTECTION_ID_WEB_MONITOR = 0x00001000,
                PROTECTION_ID_WEB_PROTECTION = 0x00002000,
                PROTECTION_ID_ADVANCED_PROTECTION = 0x00004000,
                PROTECTION_ID_EXCHANGE_CONTENT = 0x00008000,
                PROTECTION_ID_ANTITAMPERING = 0x00040000,
                PROTECTION_ID_DEVICE_ISOLATION = 0x00080000,
                PROTECTION_ID_APPLICATION_CONTROL = 0x00200000,
                PROTECTION_ID_SAFEBOOT = 0x01000000,
                /// <summary>
                /// Bits 25 to 29 exist only in this enum; PROTECTION_IDS has no constants for them.
                /// The highest, 0x20000000, is still below 0x80000000, so any combination of this
                /// enum also fits in an Int32 without changing its number.
                /// </summary>
                PROTECTION_ID_SCRIPTING = 0x02000000,
                PROTECTION_ID_ANTIEXPLOIT = 0x04000000,
                PROTECTION_ID_VULNERABLEDRIVERS = 0x08000000,
                PROTECTION_ID_NETWORKATTACK = 0x10000000,
                PROTECTION_ID_ADV_SECURITY_POLICES = 0x20000000,
                // Names the protection service dashboard uses, matched by the label it shows for each.
                COM_PROT_FILE_MONITORING = PROTECTION_ID_FILE_RESIDENT,
                COM_PROT_MAIL_MONITORING = PROTECTION_ID_MAIL_RESIDENT,
                COM_PROT_FIREWALL = PROTECTION_ID_FIREWALL,
                COM_PROT_DEVICE_MONITORING = PROTECTION_ID_DEVICE_CONTROL,
                COM_PROT_EXCHANGE_MAILBOX = PROTECTION_ID_EXCHANGE_MAILBOX,
                COM_PROT_EXCHANGE_MONITORING = PROTECTION_ID_EXCHANGE_TRANSPORT,
                COM_PROT_EXCHANGE_ANTISPAM = PROTECTION_ID_EXCHANGE_ANTISPAM,
                COM_PROT_WEB_MONITORING = PROTECTION_ID_WEB_MONITOR,
                COM_PROT_ADVANCED_WEB_CONTROL = PROTECTION_ID_WEB_PROTECTION,
                COM_PROT_ZEROTRUST_ENGINE = PROTECTION_ID_ADVANCED_PROTECTION,
                COM_PROT_EXCHANGE_COTENTFILTER = PROTECTION_ID_EXCHANGE_CONTENT,
                COM_PROT_ANTI_TAMPER = PROTECTION_ID_ANTITAMPERING,
                COM_FIREWALL_ISOLATE_COMPUTER = PROTECTION_ID_DEVICE_ISOLATION,
                COM_PROT_APP_CONTROL = PROTECTION_ID_APPLICATION_CONTROL,
                COM_SAFEMODEWITHNETWORK_PROT = PROTECTION_ID_SAFEBOOT,
                COM_PROT_SCRIPT_STANDARD = PROTECTION_ID_SCRIPTING,
                COM_PROT_SCRIPT_REPUTATION = PROTECTION_ID_ANTIEXPLOIT,
                COM_PROT_EXPLOIT = PROTECTION_ID_VULNERABLEDRIVERS,
                COM_PROT_DRIVER = PROTECTION_ID_NETWORKATTACK,
                COM_PROT_NETWORK_ATTACK = PROTECTION_ID_ADV_SECURITY_POLICES,
            };
        }

        #region UAAction
        /// <summary>
        /// Action names, their parameter keys and result codes, all kept in one class. Some texts
        /// serve more than one constant: "URL" for UAACTION_URL and UAACTION_CHECK_URL_ACCESS_URL,
        /// and "Timeout" for UAACTION_ITEM_CFG_TIMEOUT and UAACTION_CHECK_URL_ACCESS_TIMEOUT.
        /// </summary>
        public class UAAction
        {
            public const string UAACTION_TYPE = "ActionType";
            public const string UAACTION_INFO = "Info";
            public const string UAACTION_CONSOLE_TYPE = "ConsoleType";
            public const string UAACTION_CONSOLE_APP_PATH = "ApplicationPath";
            public const string UAACTION_CMD_LINE_ARGS = "CmdLineArgs";
            public const string UAACTION_CMD_LINE_ADDITIONAL_ARGS = "CmdLineAdditionalArgs";
            public const string UAACTION_WEBHELP_TOPIC_ID = "TopicID";
            public const string UAACTION_FOLDER_PATH = "Path";
            public const string UAACTION_REDIRECTOR_APP = "RedirApp";
            public const string UAACTION_REDIRECTOR_PRODID = "ProductID";
            public const string UAACTION_REDIRECTOR_URL_PARAMS = "Params";
            public const string UAACTION_RUN_TASK = "RunTask";
            public const string UAACTION_TASKNAME = "TaskName";
            public const string UAACTION_ACTIVATE_PCTRL = "ActivatePCtrl";
            public const string UAACTION_DEACTIVATE_PCTRL = "DeactivatePCtrl";
            public const string UAACTION_USER_KEY = "User";
            public const string UAACTION_ITEM_CFG_ID = "ItemID";
            public const string UAACTION_ITEM_CFG_VALUE = "ItemValue";
            public const string UAACTION_ITEM_CFG_TIMEOUT = "Timeout";
            public const string UAACTION_URL = "URL";
            public const string UAACTION_PID_PROCESS = "PID";
            public const string UAACTION_APP_FW_ENABLED = "Enabled";
            public const string UAACTION_APP_FW_EXCL_PREV_PROG = "ExclPrevProg";
            public const string UAACTION_STOP_SCAN_IOC = "StopIOCScan";
            public const string UAACTION_START_SCAN_IOC = "StartIOCScan";
            public const string	UABANNERDOWNLOADER_BANNER_PATH_KEY = "BannerPath";
	        public const string UABANNERDOWNLOADER_BANNER_EVENT_TYPE = "BannerEventType";
            public const string UAACTION_LAUNCH_CONSOLE = "LaunchConsole";
	        public const string UAACTION_CLOSE_CONSOLE = "CloseConsole";
            public const string UUACTION_LAUNCH_SCAN = "LaunchScan";
	        public const string UUACTION_RESTART_SYSTEM = "RestartSystem";
            public const string UUACTION_SEND_SMTP_MESSAGE = "SendSMTPMessage";
	        public const string UUACTION_LAUNCH_WEB_HELP_TOPIC = "LaunchWebHelpTopic";
            public const string UUACTION_OPEN_FOLDER = "OpenShellFolder";
	        public const string UUACTION_NOTIFY_OS_CHANGED = "NotifyOSChanged";
            public const string UAACTION_ANALYSIS = "Analysis";
            public const string UAACTION_LAUNCH_REDIRECTOR_URL = "LaunchRedirURL";
	        public const string UAACTION_START_AV = "StartAV";
	        public const string UAACTION_STOP_AV = "StopAV";
	        public const string UAACTION_BEGIN_UPDATE = "BeginUpdate";
	        public const string UAACTION_START_FW = "StartFw";
	        public const string UAACTION_STOP_FW = "StopFw";
	        public const string UAACTION_START_URL_MONITORING = "StartUrlMon";
	        public const string UAACTION_STOP_URL_MONITORING = "StopUrlMon";
	        public const string UAACTION_LAUNCH_MAIN_CONSOLE = "LaunchMainConsole";
	        public const string UUACTION_SHUTDWON_SYSTEM = "ShutDownSystem";
	        public const string UAACTION_START_WIFI_MONITORING = "StartWifiMon";
	        public const string UAACTION_STOP_WIFI_MONITORING = "StopWifiMon";
	        public const string UAACTION_START_SAFE_BROWSING = "StartSafeBrowsing";
	        public const string UAACTION_STOP_SAFE_BROWSING = "StopSafeBrowsing";
	        public const string UAACTION_DOWNLOADFILE = "DownloadFile";
	        public const string UAACTION_INSTALLTOOL = "InstallTool";
	        public const string UAACTION_CHECK_URL_ACCESS = "CheckUrlAccess";
            /// <summary>
            /// "CheckUrlAccess" is the leading part of "CheckUrlAccessHttpStatusCode", so only an
            /// exact comparison tells the two actions apart; StartsWith would not.
            /// </summary>
            public const string UAACTION_CHECK_URL_ACCESS_HTTP_STATUS_CODE = "CheckUrlAccessHttpStatusCode";
            public const string UAACTION_SHOW_FILE_PROPERTIES_DIALOG = "ShowFilePropertiesDialog";
            public const string UAACTION_UPDATE_PRODUCT_ADMINISTRATED = "UpdateProductAdministrated";
            public const string UAACTION_SET_TEMP_CFG = "SetTempCfg";
            public const string UAACTION_LAUNCH_URL = "LaunchURL";
            public const string UAACTION_CLOSE_PROCESS = "CloseProcess";
            public const string UAACTION_CHANGE_APP_FW_STATUS = "ChangeAppFwStatus";


            public const string UAPROCESS_ACTION_CLOSEALL        = "CloseAll";

            /// <summary>
            /// Process results and URL-check results both use Int64 0, 1 and 2 for OK, error and
            /// timeout. PSUACTRLResponses also uses 0 to 2, but there 0 means deny, so those
            /// numbers cannot be read with this set.
            /// </summary>
            public const Int64 UAPROCESS_RESULT_OK               = 0;
            public const Int64 UAPROCESS_RESULT_ERROR            = 1;
            public const Int64 UAPROCESS_RESULT_TIMEOUT          = 2;

            /// <summary>
            /// Window listener notification keys. "Type" is the same text as
            /// AnalysisConfigDefs.NOTIFICATION_ANALYSIS_TYPE.
            /// </summary>
            public const string UAWINDOWLISTENER_NOTIFY_TYPE        = "Type";
            public const string UAWINDOWLISTENER_NOTIFY_DATA        = "Data";
            public const string UAWINDOWLISTENER_NOTIFY_EXTENDEDINFO = "ExtendedInfo";

            /// <summary>
            /// SMTP parameter keys. The user key is "User", the same text as UAACTION_USER_KEY. The
            /// server key is "ServeName" exactly as written, so copy it rather than retyping it.
            /// </summary>
            public const string UAACION_SMTP_USER                   = "User";
            public const string UAACION_SMTP_PASS                   = "Pass";
            public const string UAACION_SMTP_SERVERNAME             = "ServeName";
            public const string UAACION_SMTP_SENDER                 = "Sender";
            public const string UAACION_SMTP_SENDERNAME             = "SenderName";
            public const string UAACION_SMTP_TO                     = "To";
            public const string UAACION_SMTP_CC                     = "Cc";
            public const string UAACION_SMTP_SUBJECT                = "Subject";
            public const string UAACION_SMTP_MESSAGE                = "Message";

            public const string UAACTION_CHECK_URL_ACCESS_URL        = "URL";
            public const string UAACTION_CHECK_URL_ACCESS_TIMEOUT    = "Timeout";

            public const Int64 UAACTION_CHECK_URL_ACCESS_RESULT_OK      = 0;
            public const Int64 UAACTION_CHECK_URL_ACCESS_RESULT_ERROR   = 1;
            public const Int64 UAACTION_CHECK_URL_ACCESS_RESULT_TIMEOUT = 2;
           
        }
        #endregion UAAction

        /// <summary>
        /// Responses are Int32 0, 1 and 2, with RESPONSE_DENY at 0, so a zero or default int reads
        /// as deny. In UAAction the same numbers mean OK, error and timeout, so the two sets cannot
        /// be swapped.
        /// </summary>
        public class PSUACTRLResponses
	    {
            public const Int32 RESPONSE_DENY  = 0;
            public const Int32 RESPONSE_ALLOW = 1;
            public const Int32 RESPONSE_TIMEOUT = 2;
	    };
    }
}
