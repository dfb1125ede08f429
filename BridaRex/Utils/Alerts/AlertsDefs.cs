namespace BridaRex.Utils.Alerts
{
    /// <summary>
    /// Shared names for alert kinds and for the keys of the data each alert carries. The key
    /// strings must match on both the producing and the consuming side, so renaming a value breaks
    /// the exchange even though the code still compiles.
    /// </summary>
    public class AlertsDefs
    {
        /// <summary>
        /// The numeric values identify the alert kind in the data, so existing numbers must not be
        /// renumbered or reused. New kinds go after News = 32, and Proactive stays apart at 100.
        /// </summary>
        public enum IdType
        {
            // Defined values
            GenericMalware = 0,  // Malware alert
            /// <summary>
            /// The comment beside this value calls it a GMA alert.
            /// </summary>
            Grayware = 1,  // GMA alert
            Firewall = 2,  // Firewall alert
            NeedReboot = 3,  // Tell the user he needs to reboot
            Synchronization = 4,  // Tell the user he is synchronized
            Administration = 5,  // Tell the user an admin did something
            FollowSteps = 6,  // Used after a reboot saying what means are needed to solve an antivirus alert
            RestoredElements = 7,  // A notification to say that quarantined elements have been restored
            DeviceControl = 8,  // A device control alert
            IDS = 9, // IDS alert
            GenericError = 10,  // A notification that stores a generic error
            DangerousOperation = 11, // Gets an user response to a dangerous operation
            SynchronizationNeedReboot = 12,  // Happens after a synchronization that implies a reboot
            AutoUpdateDone = 13,  // A notification that a firms/config update has been done
            ProxyConfiguration = 14,  //If Proxy server need configuration (auto-upd error)
            ShowActivation = 15,  // Tells to user to activate ALNERO. After the first installation.
            AskToUser = 16, // Application control: Ask to user to allow/deny.
            AskFolderAccess = 17, //Folder access: Ask to user to know if it is allowed to take that action.
            PageBlocked = 18, //Web Content Control: Page blocked.
            ProgrammedTuneup = 19, // Ask if user want execute scan now or postpone it.
            AppControlAsk = 20, // Ask to user because a registered AY behavior: force ask/deny
            AppControlDenied = 21, // Deny a registered AY behavior: force-deny
            UntrustedFile = 22 ,//UF detection in AE lib
            Exploit = 23,
            BlackList = 24,
            FormNeedReboot2 = 25,
            MalwareToast = 26,
            ScanUSB = 27, //USB scanning alert
            StartupProgram = 28, //CI notify new programs on start-up
            WifiAutoAudit = 29,
            Universal = 30,
            CleanupRecommendation = 31,
            News = 32,
            // Proactive alert
            Proactive = 100
        }

        // Common keys
        public const string KEY_TYPE_ID = "FormType";
        /// <summary>
        /// The key names alone do not say whether they line up with the IdType values.
        /// </summary>
        public const string KEY_TYPE_COMMON_ALERT_TYPE = "EventID";
        public const string KEY_TYPE_COMMON_IS_ASK = "ResponseNeeded";
        public const string KEY_TYPE_COMMON_PATH = "Path";
        public const string KEY_TYPE_COMMON_RISKLEVEL = "RiskLevel";
        public const string KEY_TYPE_COMMON_RESULT = "Result";
        public const string KEY_TYPE_GROUP_ID = "GroupID";
        public const string KEY_TYPE_ASK_TYPE = "AskType";
        public const string KEY_TYPE_HELP_TOPIC_ID = "HelpTopicId";
        public const string KEY_TYPE_DETAILS_ENABLED = "DetailsEnabled";
        public const string KEY_TYPE_TARGET_PATH = "TargetPath";
        public const string KEY_TYPE_IS_PROACTIVE_ALERT = "IsProactiveAlert";
        public const string KEY_TYPE_FILTER_BY_FIELD = "FilterByField";
        public const string KEY_TYPE_FILTER_FIELD = "FilterField";
        public const string KEY_TYPE_ALERT_EXPIRATION_DATE = "AlertExpirationDate";
        public const string KEY_TYPE_ALERT_LIST = "AlertList";
        public const string KEY_TYPE_SEVERITY = "Severity";
        public const string KEY_IS_NEED_PARSE_BY_SESSION = "IsNeedParseBySession";
        public const string KEY_USER_ID = "UserId";
        public const string KEY_GLOBAL_IN_NOTIF_CENTER = "GlobalInNotifCenter";
        public const string KEY_ACTION_NOTIF_ACTION = "NotifAction";
        public const string KEY_ACTION_ACTION_CENTER_GROUP = "ActionCenterGroup";
        public const string KEY_ACTION_CENTER_EXPIRATION_TIME = "ActionCenterExpTime";
        public const string KEY_TEXT_ACTION_CENTER_NOTIFICATION = "ActionCenterText";
        public const string KEY_TEXT_ACTION_CENTER_NOTIFICATION2 = "ActionCenterText2";
        public const string KEY_TYPE_TITLE = "TitleText";
        public const string KEY_TYPE_TITLE_PLURAL = "TitleTextPlural";

        // FormType specific extra data
        /// <summary>
        /// In Alert type which is a folder scanning so we have to add folder name to title.
        /// </summary>
        public const string KEY_TASK_NAME     = "TaskName";

        //Toast position
        public const string NOTIF_DATA_TOAST_POSITION = "ToastPosition";
        public enum ToastPosition
        {
            /// <summary>
            /// Numbering starts at 1, so a default ToastPosition of 0 matches no defined position.
            /// </summary>
            POSITION_TOAST_TASK_BAR=1,   //Below notification icon at the taskbar
            POSITION_TOAST_DESKTOP_CENTER = 2, //Centered at the screen
        }

        // Toast data
        public const string NOTIF_DATA_TOAST_VIEWINGTIME = "ToastViewingTime";
        /// <summary>
        /// The spelling "High" is part of the key string and must stay as written to keep matching
        /// the stored data.
        /// </summary>
        public const string NOTIF_DATA_TOAST_SIZE_HIGH = "ToastSizeHigh";
        public const string NOTIF_DATA_TOAST_SIZE_WIDTH = "ToastSizeWidth";
        public const string NOTIF_DATA_TOAST_PATH_CONTENT = "ToastPathContent";
        public const string NOTIF_DATA_TOAST_CAMPAIGN_ID = "CampaignID";
        public const string NOTIF_DATA_TOAST_RESOURCE = "ResourceDescr";
        public const string NOTIF_DATA_TOAST_URL_RESOURCE = "UrlResource";
        public const string NOTIF_DATA_TOAST_WIZARD_ID = "WizardID";
        public const string NOTIF_DATA_TOAST_ALLOW_TRANSPARENCY = "AllowTransparency";

        public const string KEY_TYPE_MAIN_TEXT         = "MainText";   // Main text that may be filled by form
        public const string KEY_TYPE_SECONDARY_TEXT    = "SecondaryText";   // Secondary text that may be filled by form
        public const string KEY_TYPE_BUTTON_TEXT       = "ButtonText";   // Button text that may be filled by form
        public const string KEY_TYPE_DETAIL_TEXT       = "DetailsText"; // Details text for some forms like antivirus
        public const string KEY_TYPE_DETAIL_TEXT2      = "DetailsText2"; // Details text for some forms like antivirus
        public const string KEY_TYPE_ELEMENTTYPE_TEXT  = "ElementTypeText"; // Element type (file/folder) that may be allowed/denied in firewall alert buttons
        public const string KEY_TYPE_ELEMENTTYPE_TEXT2 = "ElementTypeAlternativeText"; // Element type (file/folder) that may be allowed/denied in firewall alert buttons
        public const string KEY_TYPE_ASK_APPNAME       = "AppName"; // This is the name of firewall application
        /// <summary>
        /// Source and destination keys share values as the side comments describe, so a reader
        /// should not assume that IPDst always holds the remote end.
        /// </summary>
        public const string KEY_TYPE_ASK_REMOTEIP      = "IPDst"; // IP of remote in firewall alert. Also IPSrc fills this key
        public const string KEY_TYPE_ASK_SOURCEIP      = "IPSrc"; // IP of source in firewall alert. Also IPDst fills this key
        public const string KEY_TYPE_ASK_REMOTEPORT    = "PortDst"; // Remote port in firewall alert. Also PortSrc fills this key
        public const string KEY_TYPE_ASK_SOURCEPORT    = "PortSrc"; // Source port in firewall alert. Also PortDst fills this key
        public const string KEY_TYPE_ASK_SIGNEDBY      = "SignedBy"; // Signature in app firewall alert
        public const string KEY_TYPE_ASK_PORTTEXT      = "PortText"; // Description of port in app firewall alert
        public const string KEY_TYPE_ASK_DIRECTION     = "Direction"; // Direction of packet in app firewall alert
        public const string KEY_TYPE_ASK_RISKTEXT      = "Risk"; // Risk explanation of alert
        public const string KEY_TYPE_COMMON_ALERT_RESPONSE = "Response"; // User responde of alert

        public const string KEY_TYPE_INFORMATION_MALWARETYPE = "MWType"; // Info type of malware
        public const string KEY_TYPE_INFORMATION_MALWARENAME = "MalwareName"; // Info name of malware

        /// <summary>
        /// The name suggests a Unix timestamp, that is, seconds since 1970-01-01 UTC.
        /// </summary>
        public const string KEY_HISTORY_CREATE_UNIXTIME = "CreationUnixTime";

        /// <summary>
        /// Despite the constant's name, the stored key is "BytesSize".
        /// </summary>
        public const string KEY_BYTES_RECOVERED = "BytesSize"; // Amount of bytes recovered on device control

        public const string KEY_TOTAL_SIZE           = "TotalSize";
        /// <summary>
        /// The constant name says "free" but the key is "TotalFilesSize", and it is paired with a
        /// separate unit key, so the value alone may not be in bytes.
        /// </summary>
        public const string KEY_TOTAL_FREE_SIZE      = "TotalFilesSize";
        public const string KEY_TOTAL_FREE_SIZE_UNIT = "TotalFilesSizeUnit";

        // Defined values
        public enum UpdateAlertResult
        {
            /// <summary>
            /// These values are read from KEY_TYPE_PRODUCT_UPDATE_RESULT data, and 0 means that
            /// nothing was updated.
            /// </summary>
            NOTHING_UPDATE = 0,
            CONFIG_UPDATE  = 1,
            FIRMS_UPDATE   = 2
        }

        // Generic user text

        public const string KEY_TYPE_TEXT1         = "Text1";   // User text that may be filled by form
        public const string KEY_TYPE_TEXT2         = "Text2";   // User text that may be filled by form
        public const string KEY_TYPE_TEXT3         = "Text3";   // User text that may be filled by form
        public const string KEY_TYPE_TEXT4         = "Text4";   // User text that may be filled by form
        public const string KEY_TYPE_TEXT5         = "Text5";   // User text that may be filled by form
        public const string KEY_TYPE_TEXT6         = "Text6";   // User text that may be filled by form
        public const string KEY_TYPE_OPTION_TEXT1  = "Option1"; // Option text that may be filled by form
        public const string KEY_TYPE_OPTION_TEXT2  = "Option2"; // Option text that may be filled by form
        public const string KEY_TYPE_IMAGE_ID      = "ImageID"; // Image at the bottom that is filled with native image
        public const string KEY_TYPE_IMAGE_PATH    = "ImagePath"; // Image path at the bottom that is filled with user image
        public const string KEY_TYPE_MAIN_ICON_ID  = "MainIconID"; // Icon in current form
        public const string KEY_TYPE_NOTIF_OID_TECH = "NOTIFY_OID_TECH";
        public const string KEY_TYPE_URL_CATEGORY_LIST = "NOTIFY_URL_CATEGORY_LIST";
        public const string KEY_CATEGORY_DENIED = "CategoryDenied";
        public const string KEY_TYPE_PRODUCT_UPDATE_RESULT = "ProductUpdateResult";
        /// <summary>
        /// This lowercase "path" differs from KEY_TYPE_COMMON_PATH ("Path"). Any lookup that is
        /// case-sensitive treats them as two separate keys.
        /// </summary>
        public const string KEY_TYPE_DEVICE_CONTROL_NAME = "path";

        // IDS specific
        public const string KEY_TYPE_IDS_INTRUSION_TYPE = "AttackType";

        public const string KEY_TYPE_RESTORATION_PATH = "RestorationPath";
        public const string KEY_TYPE_ELEMENTS_COUNTER = "ElementsCounter";

        public const string KEY_TYPE_FULLURL = "FullURL";

        /// <summary>
        /// This key is lowercase, unlike most others, so a case-sensitive match must keep the exact
        /// casing.
        /// </summary>
        public const string KEY_TYPE_ACTION_NAME = "action";
        public const string KEY_TYPE_BUTTON_ACTION = "ButtonAction";

        #region Interception Analysis fields

	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_ANALYSIS_SOURCE_ID = "InterceptionSourceID";
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_SAMPLE_TYPE = "InterceptionSampleType";
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_TECHNOLOGY_ID = "InterceptionTechID";
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_RECOMMENDED_ACTION = "InterceptionRecommAction";
	    /// <summary>
	    /// The locator buffer and its size are sent under separate keys, and a reader needs both to
	    /// read the buffer.
	    /// </summary>
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_SAMPLE_LOCATOR_BUFFER = "InterceptionSampleLocatorBuffer";
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_SAMPLE_LOCATOR_SIZE = "InterceptionSampleLocatorBufferSize";
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_VOLUME_MOUNT_OPERATION = "InterceptionVolumeMountOperation";
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_RULE_GUID = "InterceptionRuleGUID";
	    public const string NOTIFICATIONDATA_KEY_INTERCEPTION_RULE_SHOW_ID = "InterceptionRuleShowID";

        #endregion Interception Analysis fields

        // Wifi audit
        public const string KEY_TYPE_SSID = "WlanSSID";
        public const string KEY_TYPE_SECURITY_LEVEL = "SecurityLevel";

        // Startup programs
        public const string KEY_TYPE_LIST_PROGRAMS = "NewProgsStartUp";

        public const string KEY_ORIGIN = "Origin";
        public const string KEY_EXECUTED_BY = "ExecutedBy";
        public const string KEY_PUBLISHER = "Publisher";
    }
}
