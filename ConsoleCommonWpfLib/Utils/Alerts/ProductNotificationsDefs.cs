using System;

namespace ConsoleCommonWpfLib.Utils.Alerts
{
    /// <summary>
    /// Definitions to manage product alerts/notifications
    /// </summary>
    public class ProductNotificationsDefs
    {
        //-------------------------------------------------------
        //------------Definitions for product notifications
        //-------------------------------------------------------
        /// <summary>
        /// Base value for product notifications
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_BASE = 67147776;

        /// <summary>
        /// Periodic splash notification
        /// data: NotDataType_Bool asShbool -> show / hide
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_SPLASH_PERIODIC = 67147777;

        /// <summary>
        /// Toast message notification
        /// data: NotDataType_Map asMap -> NOTIF_DATA_TOAST_XXXX
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_CAMPAIGN_TOAST = 67147778;

        /// <summary>
        /// Notification of device connected 
        /// data: NotDataType_Map asMap -> NOTIF_DATA_DEVICE_XXXX
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_DEV_USB_CONNECTED = 67147779;

        /// <summary>
        /// Notification to request to open a wizard
        /// data: NotDataType_Map asMap -> Type Map 
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_SHOW_WIZARD = 67147780;

        /// <summary>
        /// Notification to display a generic request type alert
        /// data: NotDataType_Map asMap -> Type Map 
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_GENERIC_REQUEST = 67147781;

        /// <summary>
        /// Notification to display a generic information type alert
        /// data: NotDataType_Map asMap -> Type Map 
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_GENERIC_INFORMATION = 67147782;

        /// <summary>
        /// Notification to request to display a Tune Up Cleaner recommendation.
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_TUNEUP_CLEAN_RECOMMANDATION = 67147783;

        /// <summary>
        /// Notification to show the critical news
        /// data: NotDataType_String asString the link to notice
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_CRITICAL_NEWS = 67147784;

        /// <summary>
        /// Notification to block an operation for unprotected sites
        /// data: NotDataType_Map asMap --> contains url and institutionGUId and institutionalName
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_SECURED_ACTION = 67147785;

        /// <summary>
        /// Module informs about the status of the VPN Activate
        /// </summary> 
        public const uint PRODUCT_NOTIFICATION_VPN_ACTIVATION_STATUS = 67147786;
        
        /// <summary>
        /// Module informs about VPN traffic
        /// </summary>
        public const uint PRODUCT_NOTIFICATION_VPN_TRAFFIC = 67147787;
        

        //Defintion of Data for each type

        //Notification campaigns
        /// <summary>
        /// data: Int Time to be displayed toast message campaign
        /// </summary>
        public const string NOTIF_DATA_TOAST_VIEWINGTIME = "ToastViewingTime";

        /// <summary>
        /// data: Int Size High of toast message campaign
        /// </summary>
        public const string NOTIF_DATA_TOAST_SIZE_HIGH = "ToastSizeHigh";

        /// <summary>
        /// data: Int Size Width of toast message campaign
        /// </summary>
        public const string NOTIF_DATA_TOAST_SIZE_WIDTH = "ToastSizeWidth";

        /// <summary>
        /// data: Int Position of toast message campaign <see cref="POSITION_TOAST_TASK_BAR"/>
        /// </summary>
        public const string NOTIF_DATA_TOAST_POSITION = "ToastPosition";

        /// <summary>
        /// data: String >> Path of the campaigns content file
        /// </summary>
        public const string NOTIF_DATA_TOAST_PATH_CONTENT = "ToastPathContent";

        /// <summary>
        /// data: String >> Campaign id
        /// </summary>
        public const string NOTIF_DATA_TOAST_CAMPAIGN_ID = "CampaignID";

        /// <summary>
        /// data: String >> Campaign resource
        /// </summary>
        public const string NOTIF_DATA_TOAST_RESOURCE = "ResourceDescr";

        /// <summary>
        /// data: String >> Campaign url resource
        /// </summary>
        public const string NOTIF_DATA_TOAST_URL_RESOURCE = "UrlResource";

        /// <summary>
        /// data: Wizard ID to launch
        /// </summary>
        public const string NOTIF_DATA_TOAST_WIZARD_ID = "WizardID";

        /// <summary>
        /// Position value for Toast campaign to show it bellow the task bar
        /// </summary>
        public const uint POSITION_TOAST_TASK_BAR = 1;

        /// <summary>
        /// Position value for Toast campaign to show it at the center of the desktop
        /// </summary>
        public const int POSITION_TOAST_DESKTOP_CENTER = 2;

        //Notification devices
        /// <summary>
        /// data: String FriendlyName
        /// </summary>
        public const string NOTIF_DATA_DEVICE_FRIENDLY_NAME = "FriendlyName";

        /// <summary>
        /// data: String InstanceId
        /// </summary>
        public const string NOTIF_DATA_DEVICE_INSTANCE_ID = "InstanceId";
    }
}
