/*
 * Declares, inside MessengerTokens, the payload types that parts of the program exchange as
 * messages, together with the enums that name screens, panels and options. Every payload is a
 * plain holder of public fields with no behaviour beyond setting fields in its constructors. Most
 * are paired by name: an ...InitMessage carries starting values and a Sender or Receptor object,
 * and a matching ...ResponseMessage carries the result back with its own Receptor or Sender. The
 * only shared state is the static fields of CommandLineRefreshMessage and
 * NotificationsActionDataMessage. Many fields are assigned only after construction, so unset
 * fields fall back to the defaults noted on each type.
 */
using NdkCoreApiLib;
using TORTETIXGuiUtilsDefs;
using BridaRex.ConfigModule;
using BridaRex.MainModule;
using BridaRex.Models.Common;
using BridaRex.Models.Common.Firewall;
using System;
using System.Collections.Generic;

namespace BridaRex.Utils
{
    public class MessengerTokens
    {
        /// <summary>
        /// Members are numbered by position from 0, so a Tokens field left unassigned reads as
        /// UNKNOW. Adding a member anywhere but the end shifts the number of every later member.
        /// </summary>
        public enum Tokens
        {
            UNKNOW,
            CONFIG_GENERAL,
            CONFIG_USB,
            CONFIG_WIFI,
            CONFIG_AV,
            CONFIG_FIREWALL,
            CONFIG_PROCMON,
            CONFIG_TUNEUP,
            CONFIG_PATERCTRL,
            CONFIG_DATASHIELD,
            CONFIG_APPCONTROL,
            CONFIG_SAFEBROWSING,
            CONFIG_ANTITHEFT,
            HOME,
            DASHBOARD_AV,
            DASHBOARD_FIREWALL,
            DASHBOARD_APPCONTROL,
            DASHBOARD_PROCMON,
            DASHBOARD_DATASHIELD,
            DASHBOARD_SUPPORT,
            DASHBOARD_CLOUDDRIVE,
            DASHBOARD_USB,
            DASHBOARD_MULTIDEV,
            DASHBOARD_VIRTUALKEY,
            DASHBOARD_DELETESECURE,
            DASHBOARD_FILE_ENCRYPTION,
            DASHBOARD_PASS_MGMT,
            DASHBOARD_SAFEBROWSING,
            DASHBOARD_TUNEUP,
            DASHBOARD_RESCUEKIT,
            DASHBOARD_ANTITHEFT,
            DASHBOARD_ONLINEBACKUP,
            DASHBOARD_WIFI,
            DASHBOARD_PATERCTRL,
            DASHBOARD_MYPRODUCTS,
            DASHBOARD_INAPPSHOP,
            DASHBOARD_INAPPUPSEL,
            DASHBOARD_INAPPMYACCOUNT,
            USB_VACCINE_LIST,
            DIALOG_TUNEUP_TASK_NEW,
            DIALOG_TUNEUP_TASK_UPDATE,
            HOME_ALL_PANELS,
            SETTINGS,
            ABOUT,
            HELP,
            TECH_SUPPORT,
            SHARE_IDEAS,
            DAHSBOARD_MYDEVICES_INAPP,
            MY_ACCOUNT_INAPP,
            HOME_PANEL_AV,
            HOME_PANEL_ANTITHEFT,
            HOME_PANEL_PARENT_CONTROL,
            HOME_PANEL_USB,
            HOME_PANEL_SAFE_BROWSING,
            HOME_PANEL_PROCESS_MONITOR,
            HOME_PANEL_APP_CONTROL,
            HOME_PANEL_FIREWALL,
            HOME_PANEL_WIFI,
            HOME_PANEL_DATA_SHIELD,
            HOME_PANEL_RESCUE_KIT,
            HOME_PANEL_TUNE_UP,
            HOME_PANEL_BACKUP_ONLINE,
            HOME_PANEL_VIRTUAL_KEYBOARD,
            HOME_PANEL_SECURE_DELETE,
            HOME_PANEL_FILE_ENCRYPTION,
            HOME_PANEL_PASS_MNG,
            HOME_PANEL_CLOUD_DRIVE,
            DASHBOARD_TROUBLESHOOTING,
            DASHBOARD_NOTIFICATION_CENTER,
            DASHBOARD_NEWS
        }

        /// <summary>
        /// Base for messages that carry both ends of an exchange. Subclasses whose constructor
        /// takes only a sender pass null, so Receptor stays null until a caller sets it.
        /// </summary>
        public class MessengerBase
        {
            public Object Sender;
            public Object Receptor;

            public MessengerBase(object sender, object receptor)
            {
                Receptor = receptor;
                Sender = sender;
            }
        }

        /// <summary>
        /// Addresses a refresh by screen token. The constructor always creates an empty ExtraData
        /// dictionary, so receivers can read or add keys without a null check.
        /// </summary>
        public class RefreshMessage
        {
            public Tokens TokenId;
            /// <summary>
            /// Keys use the default string comparer, which is ordinal and case-sensitive, so "Path"
            /// and "path" are separate entries.
            /// </summary>
            public Dictionary<string, Object> ExtraData;

            public RefreshMessage(Tokens tokenId)
            {
                this.TokenId = tokenId;
                this.ExtraData = new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// The only constructor overwrites the GENERAL initializer, so every instance holds the
        /// screenId passed in.
        /// </summary>
        public class ConfigInitMessage
        {
            public BridaRex.Models.Common.ConfigFramesIds.CONFIG_FRAMES InitScreen = global::BridaRex.Models.Common.ConfigFramesIds.CONFIG_FRAMES.GENERAL;//Default value

            public ConfigInitMessage(BridaRex.Models.Common.ConfigFramesIds.CONFIG_FRAMES screenId)
            {
                this.InitScreen = screenId;
            }
        }

        /// <summary>
        /// Configures a file and folder picker. The defaults give a picker that can select folders,
        /// shows files and shows checkboxes for both files and folders. Virtual folders, the
        /// allow/deny choice and the file-name box stay off unless a caller turns them on.
        /// </summary>
        public class ShellDialogInitMessage
        {
            public Object Sender;
            /// <summary>
            /// Opaque caller value stored alongside Sender; this type never reads it.
            /// </summary>
            public Object SenderTag;

            public string CaptionText = "";
            public string TitleText = "";

            /// <summary>
            /// Used together with ShowAllowDenyOption, which is false by default.
            /// </summary>
            public string AllowDenyTitleText = "";

            public bool CanSelectFolders = true;
            /// <summary>
            /// VirtualFolderType below matters only when this is turned on.
            /// </summary>
            public bool CanSelectVirtualFolders = false;
            public bool ShowFiles = true;
            public bool ShowFilesCheckboxes = true;
            public bool ShowFoldersCheckboxes = true;
            public bool ShowAllowDenyOption = false;
            public bool ShowInsertFileName = false;

            public enum VIRTUAL_FOLDER_TYPE
            {
                // https://msdn.microsoft.com/en-us/library/windows/desktop/dd378447(v=vs.85).aspx
                DESKTOP,
                MY_PC
            };

            /// <summary>
            /// Not initialized, so it reads as DESKTOP, the first member, until set.
            /// </summary>
            public VIRTUAL_FOLDER_TYPE VirtualFolderType;

            /// <summary>
            /// Both lists start empty and not null, so callers can add entries without creating
            /// them first.
            /// </summary>
            public List<string> FileExtensions = new List<string>();

            public List<FilterExtensionDataModel> FilterExtensions = new List<FilterExtensionDataModel>(); 

            public ShellDialogInitMessage(object sender)
            {
                this.Sender = sender;
            }
        }

        /// <summary>
        /// Result of the picker. Because it derives from MessengerBase, both Sender and Receptor
        /// are set at construction.
        /// </summary>
        public class ShellDialogResponseMessage : MessengerBase
        {
            public enum ALLOW_DENY_OPTION
            {
                ALLOW,
                DENY
            }

            /// <summary>
            /// As a HashSet with the default comparer, paths that are the same string collapse into
            /// one entry. Paths that differ only in case stay separate: "C:\a" and "c:\a" are two
            /// entries.
            /// </summary>
            public HashSet<string> ListSelectPaths = new HashSet<string>();
            /// <summary>
            /// Holds each virtual-folder kind at most once.
            /// </summary>
            public HashSet<ShellDialogInitMessage.VIRTUAL_FOLDER_TYPE> ListVirtualFolders = new HashSet<ShellDialogInitMessage.VIRTUAL_FOLDER_TYPE>();
            public FilterExtensionDataModel filterSelected = null;
            /// <summary>
            /// Opaque value for the receiver, kept in addition to MessengerBase.Receptor.
            /// </summary>
            public object ReceptorTag = null;

            /// <summary>
            /// 0 is ALLOW, so a response whose option is never set reports allow.
            /// </summary>
            public ALLOW_DENY_OPTION AllowDenyOption = 0;

            public ShellDialogResponseMessage(object sender, object receptor) : base(sender, receptor)
            {

            }
        }

        /// <summary>
        /// The one-argument constructor leaves Receptor null. The two-argument form sets both ends.
        /// </summary>
        public class MessageDialogInitMessage : MessengerBase
        {
            public enum DialogType
            {
                E_INFORMATION,
                E_ERROR,
                E_OK,
                E_CONFIRMATION
            }

            /// <summary>
            /// Not initialized, so it reads as E_INFORMATION until set.
            /// </summary>
            public DialogType Type;
            public string CaptionText = "";
            public string Message = "";
            public string OKButtonText = "";
            public string CancelButtonText = "";

            public MessageDialogInitMessage(object sender)
                : base(sender, null)
            {
            }

            public MessageDialogInitMessage(object sender, object receiver)
                : base(sender, receiver)
            {
            }
        }

        /// <summary>
        /// Carries the same four texts as MessageDialogInitMessage but no dialog type.
        /// </summary>
        public class MessageDialogUpdateMessage : MessengerBase
        {
            public string CaptionText = "";
            public string Message = "";
            public string OKButtonText = "";
            public string CancelButtonText = "";

            public MessageDialogUpdateMessage(object sender)
                : base(sender, null)
            {
            }

            public MessageDialogUpdateMessage(object sender, object receiver)
                : base(sender, receiver)
            {
            }
        }

        /// <summary>
        /// Unlike the dialog init types, this does not derive from MessengerBase. Receptor and
        /// ActionResponse are assigned after construction; until then ActionResponse reads as
        /// OkAction, the value 0.
        /// </summary>
        public class MessageDialogResponseMessage
        {
            public enum DialogAction
            {
                OkAction,
                CancelAction,
                LinkAction
            }

            public Object Receptor;
            public DialogAction ActionResponse;

            public MessageDialogResponseMessage(Object sender)
            {
            }
        }

        public class WizardInitMessage
        {
            public object Sender;

            public string Title = "";
            public string Start_Text = "";
            public string Description_Text = "";
            /// <summary>
            /// An int image index, 0 unless set.
            /// </summary>
            public int Description_Image = 0;
            public string Activate_Title = "";
            public string Activate_Text = "";
            public string Finish_Text = "";
            public string Error_Text = "";

            public delegate void ActivateProtection();
            public delegate void MoreInfo();

            /// <summary>
            /// Both delegates start null unless a caller assigns them, so code that invokes them
            /// must check for null first.
            /// </summary>
            public ActivateProtection ActivateProtectionAction;
            public MoreInfo MoreInfoAction;

            public WizardInitMessage(object sender)
            {
                this.Sender = sender;
            }
        }

        /// <summary>
        /// Holds the same text fields as WizardInitMessage, without Sender, the image index or the
        /// callbacks.
        /// </summary>
        public class WizardStringsUpdateMessage
        {
            public string Title = "";
            public string Start_Text = "";
            public string Description_Text = "";
            public string Activate_Title = "";
            public string Activate_Text = "";
            public string Finish_Text = "";
            public string Error_Text = "";
        }

        public class WizardActivationResponseMessage
        {
            public enum ActivationResponse
            {
                OkResponse,
                ErrorResponse
            }

            public Object Sender;
            /// <summary>
            /// Reads as OkResponse, the value 0, until set.
            /// </summary>
            public ActivationResponse Response;

            public WizardActivationResponseMessage(Object sender)
            {
                this.Sender = sender;
            }
        }

        /// <summary>
        /// Receptor and Response are assigned after construction. An unset Response reads as
        /// OkResponse.
        /// </summary>
        public class WizardResponseMessage
        {
            public enum WizardResponse
            {
                OkResponse,
                ErrorResponse,
                ConfigResponse
            }

            public Object Receptor;
            public WizardResponse Response;

            public WizardResponseMessage(Object sender)
            {
            }
        }

        public class ProcMonWindowInitMessage
        {
            public enum SortType
            {
                BLOCKED,
                NAME,
                CLASSIFICATION,
                HTTP_CONNECTION,
                SIGNED,
                DISCOVERED,
                LAST_SCAN,
                DOWNLOAD_URL
            }

            public Object Sender;
            /// <summary>
            /// Typed as object, so a receiver must cast it to whatever type the sender stored.
            /// </summary>
            public Object processInfo;
            public String processname = String.Empty;
            /// <summary>
            /// The default is LAST_SCAN, not the first member, so an unset sort orders by last
            /// scan.
            /// </summary>
            public SortType sortType = SortType.LAST_SCAN;

            public ProcMonWindowInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        public class ProcMonWindowBlockResponseMessage
        {
            public Object Sender;
            /// <summary>
            /// False unless the sender sets it.
            /// </summary>
            public bool blocked;

            public ProcMonWindowBlockResponseMessage(Object sender)
            {
                this.Sender = sender;
            }
        }

        public class DialogCredentialsInitMessage
        {
            public enum CredentialsStatus
            {
                DIALOG_CREDENTIALS_INPUT,
                DIALOG_CREDENTIALS_WAIT,
                DIALOG_CREDENTIALS_ERROR,
                DIALOG_CREDENTIALS_HIDDEN
            };

            public Object Sender;
            /// <summary>
            /// Reads as DIALOG_CREDENTIALS_INPUT, the value 0, until set.
            /// </summary>
            public CredentialsStatus credStatus;

            public DialogCredentialsInitMessage(Object sender)
            {
                this.Sender = sender;
            }
        }

        public class DialogCredentialsResponseMessage
        {
            public Object Sender;
            public bool status;

            public DialogCredentialsResponseMessage(Object sender)
            {
                this.Sender = sender;
            }
        }

        public class DeviceSettingsWindowInitMessage
        {
            public Object Sender;
            public string Name = "";
            public string Mac = "";
            public bool Blocked = false;

            public DeviceSettingsWindowInitMessage(Object sender)
            {
                this.Sender = sender;
            }

        }

        /// <summary>
        /// Returns the edited device values. Response reads as Ok, the value 0, unless set, so a
        /// message that is built but never given a response reports Ok.
        /// </summary>
        public class DeviceSettingsWindowResponseMessage
        {
            public enum ResponseTypes
            {
                Ok,
                Cancel
            }

            public Object Receptor;
            public ResponseTypes Response;

            public string Name = "";
            public string Mac = "";
            public bool Blocked = false;

            public DeviceSettingsWindowResponseMessage()
            {
            }
        }

        /// <summary>
        /// SSID starts as an empty string rather than null.
        /// </summary>
        public class WifiAuditInitMessage
        {
            public string SSID = string.Empty;
            public bool Cached = false;

            public WifiAuditInitMessage()
            {
            }
        }

        public class ShowOptionMessage
        {
            /// <summary>
            /// Reads as UNKNOW unless set.
            /// </summary>
            public Tokens Option;

            public ShowOptionMessage()
            {

            }
        }

        /// <summary>
        /// Declared at MessengerTokens level. ReportsWindowInitMessage.reportOption below is a
        /// string, not this enum.
        /// </summary>
        public enum REPORT_OPTION
        {
            REPORT_ALL,
            REPORT_DATA_SHIELD,
            REPORT_APP_CONTROL,
            REPORT_SAFE_BROWSING,
            REPORT_TUNE_UP
        }

        public class TuneupRegistryCleanInitMessage
        {
            public Object Receptor;
            /// <summary>
            /// Typed as object; the receiver must know the concrete type.
            /// </summary>
            public object regData;

            public TuneupRegistryCleanInitMessage()
            {
            }
        }

        public class TuneupRegistryCleanResponseMessage
        {
            public Object Receptor;
            public Object regSelected;
            /// <summary>
            /// Count of selected entries, 0 until the sender sets it.
            /// </summary>
            public int selRegCount = 0;

            public TuneupRegistryCleanResponseMessage()
            {
            }
        }

        public class FirewallEditRulesInitMessage
        {
            public Object Receptor;
            public RuleData Data;

            /// <summary>
            /// False by default.
            /// </summary>
            public bool CanSave = false;

            public FirewallEditRulesInitMessage()
            {
            }
        }

        public class FirewallEditRulesResponseMessage
        {
            public enum ResponseTypes
            {
                Add,
                Saved,
                Closed
            }

            public Object Receptor;
            public RuleData Data;

            /// <summary>
            /// The default is Closed, not Add (the value 0), so an unset response counts as closed.
            /// </summary>
            public ResponseTypes Response = ResponseTypes.Closed;

            public FirewallEditRulesResponseMessage()
            {
            }
        }

        public class ReportsWindowInitMessage
        {
            public Object Sender;
            /// <summary>
            /// A free-form string, empty by default.
            /// </summary>
            public String reportOption = "";

            public ReportsWindowInitMessage(Object sender)
            {
                this.Sender = sender;
            }
        }

        public class ProxyConfigInitMessage
        {
            public Object Receptor;

            public ProxyConfigInitMessage()
            {
            }
        }

        public class ProxyConfigResponseMessage
        {
            public enum ResponseTypes
            {
                Ok,
                Cancel
            }

            public Object Receptor;
            /// <summary>
            /// Reads as Ok, the value 0, until set.
            /// </summary>
            public ResponseTypes Response;

            public ProxyConfigResponseMessage()
            {
            }
        }

        public class PasswordLoginResponseMessage
        {
            /// <summary>
            /// Starts as eValidationUnknown, so a response that is never filled in reports no known
            /// validation result.
            /// </summary>
            public Secconsole.eValidationAccessStatus ValidationStatus = Secconsole.eValidationAccessStatus.eValidationUnknown;
        }

        public class GlobalActionMessage
        {
            public enum TAction
            {
                eClosingMainWindow,
                eCloseApplication
            };

            /// <summary>
            /// The default is eCloseApplication, the second member, not the value 0.
            /// </summary>
            public TAction action = TAction.eCloseApplication;

            public GlobalActionMessage()
            {

            }
        }

        public class AddExtensionDialogInitMessage
        {
            public Object Receptor;

            public AddExtensionDialogInitMessage(object receptor)
            {
                Receptor = receptor;
            }
        }

        public class AddExtensionDialogReponseMessage
        {
            public Object Receptor;
            /// <summary>
            /// Starts as an empty list, not null.
            /// </summary>
            public List<String> extensions = new List<string>();
            public AddExtensionDialogReponseMessage(object receptor)
            {
                Receptor = receptor;
            }
        }

        /// <summary>
        /// Edit is false by default. CategoryName and Extensions start empty, and Tag is an opaque
        /// value that travels to the matching response.
        /// </summary>
        public class AddEditCategoryExtensionInitMessage
        {
            public bool Edit = false;
            public Object Receptor;
            public string CategoryName = string.Empty;
            public List<string> Extensions = new List<string>();
            public object Tag;
            public AddEditCategoryExtensionInitMessage()
            {
            }
        }

        /// <summary>
        /// Mirrors the init message's category fields, except Edit, so a receiver can match the two
        /// through Tag.
        /// </summary>
        public class AddEditCategoryExtensionResponseMessage
        {
            public Object Receptor;
            public string CategoryName = string.Empty;
            public List<string> Extensions = new List<string>();
            public object Tag;

            public AddEditCategoryExtensionResponseMessage()
            {
            }
        }

        public class TuneUpScheduledTaskIdMessage
        {
            public string TaskId = "";

            public TuneUpScheduledTaskIdMessage()
            {
            }
        }

        public class DialogScheduledScanInitMessage
        {
            public Object Receptor;
            /// <summary>
            /// Empty until the sender sets it.
            /// </summary>
            public string taskID = "";

            public DialogScheduledScanInitMessage(object receptor)
            {
                Receptor = receptor;
            }
        }

        /// <summary>
        /// The constructor assigns all six fields, so the field initializers are replaced by the
        /// arguments. catId is stored as CategoryId and catOrDomainName as CatOrDomainName.
        /// </summary>
        public class ParentalControlReportConfigureMessage
        {
            public bool IsCategory = false;
            public bool IsAllow;
            public string CatOrDomainName = string.Empty;
            public object UserData = string.Empty;
            public int CategoryId = -1;
            public paterctrl.TPCTRFilterDate FilterDate = paterctrl.TPCTRFilterDate.eFilterDateLastMonth;

            public ParentalControlReportConfigureMessage(string catOrDomainName, bool isCategory, int catId, bool isAllow, object userData, paterctrl.TPCTRFilterDate filterDate)
            {
                CatOrDomainName = catOrDomainName;
                IsCategory = isCategory;
                IsAllow = isAllow;
                UserData = userData;
                CategoryId = catId;
                FilterDate = filterDate;
            }
        }

        public class NavigationHomeMessage
        {
            /// <summary>
            /// Reads as UNKNOW unless set.
            /// </summary>
            public MessengerTokens.Tokens Id;
        }

        public class HomePanelActionsMessage
        {
            public enum ACTIONS
            {
                SCROLL_TO_SERVICE_PANELS,
                SCROLL_TO_TOP
            }

            /// <summary>
            /// Reads as SCROLL_TO_SERVICE_PANELS, the value 0, unless set.
            /// </summary>
            public MessengerTokens.HomePanelActionsMessage.ACTIONS Action;
        }

        public class CommandLineRefreshMessage
        {
            /// <summary>
            /// Static, so the array is shared by the whole application domain rather than carried
            /// per message. It is null until assigned.
            /// </summary>
            public static string[] CommandParams;
        }

        public class AddAllowDenyDomainsInitMessage
        {
            public Object Sender;
            /// <summary>
            /// True by default.
            /// </summary>
            public bool IsAllow = true;

            public AddAllowDenyDomainsInitMessage(object sender)
            {
                Sender = sender;
            }
        }

        public class AddAllowDenyDomainsRepsonseMessage
        {
            public Object Sender;
            public bool IsAllow = true;

            /// <summary>
            /// Empty until the sender sets it.
            /// </summary>
            public string url = string.Empty;

            public AddAllowDenyDomainsRepsonseMessage(object sender)
            {
                Sender = sender;
            }
        }

        public class LicenseWizardInitMessage
        {
            public enum TYPE
            {
                NORMAL,
                REMEMBER_ACCOUNT,
                ADD_PRODUCT
            };

            public Object Sender;
            /// <summary>
            /// Reads as NORMAL, the value 0, unless set.
            /// </summary>
            public TYPE Action;

            public LicenseWizardInitMessage(object sender)
            {
                Sender = sender;
            }
        }

        public class NotificationsHomeMessage
        {
            public enum STATUS
            {
                VISIBLE,
                HIDDEN
            }
            public enum TYPE
            {
                CHANGE_CURRENT_STATUS,
                CHANGE_TO_VALUE_STATUS,
                REFRESH_NOTIFACTIONS
            }

            /// <summary>
            /// Type reads as CHANGE_CURRENT_STATUS, the value 0, unless set. Status defaults to
            /// HIDDEN explicitly.
            /// </summary>
            public TYPE Type;
            public STATUS Status = STATUS.HIDDEN;
        }

        public class NotificationsDataMessage
        {
            public Object Receptor;
            /// <summary>
            /// Typed as object, null until set.
            /// </summary>
            public Object Data;

            public NotificationsDataMessage(Object receptor)
            {
                Receptor = receptor;
            }
        }

        public class NotificationsActionDataMessage
        {
            public Object Sender;
            /// <summary>
            /// Starts empty. It is keyed by the names held in NOTIFICATION_DATA and ACTION_TYPE
            /// below.
            /// </summary>
            public Dictionary<string, object> Data = new Dictionary<string, object>();

            /// <summary>
            /// These key names are static and not readonly, so they are shared by every instance
            /// and any reassignment changes the key that all users look up.
            /// </summary>
            public static string NOTIFICATION_DATA = "NOTIFICATION_DATA";
            public static string ACTION_TYPE = "ACTION_TYPE";

            public enum ACTION_TYPES_IDS
            {
                CLOSE,
                ACTIVATE,
                RESTART
            }

            public NotificationsActionDataMessage(Object sender)
            {
                Sender = sender;
            }
        }

        public class InAppShopInitMessage
        {
            /// <summary>
            /// Null unless set.
            /// </summary>
            public string ActivationCode;
        }

        public class InAppUpsellingInitMessage
        {
            public string ActivationCode;
        }

        /// <summary>
        /// Unlike RefreshMessage, ExtraData starts null, so receivers must null-check it before
        /// use.
        /// </summary>
        public class UnloadMessage
        {
            public Tokens TokenId;
            public object ExtraData;

            public UnloadMessage(Tokens tokenId)
            {
                this.TokenId = tokenId;
                this.ExtraData = null;
            }
        }

        public class AlertInitMessage
        {
            public Object Receptor;
            /// <summary>
            /// Set from the constructor's data argument, which may be null.
            /// </summary>
            public INDKStringMap AlertData;

            public AlertInitMessage(object receptor, INDKStringMap data)
            {
                AlertData = data;
                Receptor = receptor;
            }
        }

        public class AlertRefreshMessage
        {
            public Object Receptor;
            /// <summary>
            /// Left null by the constructor and filled afterwards.
            /// </summary>
            public INDKStringMap Data;

            public AlertRefreshMessage(object receptor)
            {
                Receptor = receptor;
            }
        }

        public class AlertResponseMessage
        {
            public uint Result;
            public String Guid = "";
            /// <summary>
            /// result defaults to 0u when the argument is omitted.
            /// </summary>
            public AlertResponseMessage(string guid, uint result = 0u)
            {
                Guid = guid;
                Result = result;
            }
        }

        public class ReverTimerDialogInitMessage
        {
            public object Sender;
            public object Instance;
            /// <summary>
            /// True by default.
            /// </summary>
            public bool ShowCancel = true;

            public ReverTimerDialogInitMessage(object sender, object instance)
            {
                Sender = sender;
                Instance = instance;
            }
        }

        public class ReverTimerDialogResponseMessage
        {
            public enum ResponseType
            {
                CANCEL,
                REVERT_NOW, // Revert it now
                REVERT_AFTER_1_HOUR,// Revert it after 1 hour
                REVERT_AFTER_4_HOURS,// Revert it after 4 hours
                REVERT_AFTER_8_HOURS,// Revert it after 8 hours
                REVERT_AFTER_24_HOURS// Revert it after 24 hours
            }
            public object Sender;
            /// <summary>
            /// Reads as CANCEL, the value 0, until set.
            /// </summary>
            public ResponseType Response;

            public ReverTimerDialogResponseMessage(object sender)
            {
                Sender = sender;
            }
        }

        public class InstallToolMessage
        {
            public enum STATUS
            {
                NOT_INSTALLED,
                INSTALLING,
                INSTALLED
            }
            
            /// <summary>
            /// Defaults to "VirtualKey". status reads as NOT_INSTALLED, the value 0, until set.
            /// </summary>
            public string id = "VirtualKey";
            public STATUS status;
        }
    }
}
