/*
 * Defines the Tokens enumeration and a set of plain data classes, each a bag of public fields
 * whose defaults come from initializers. Many come in Init and Response pairs that point at each
 * other's endpoints through Sender or Receptor object references. No class here validates or
 * copies its data: collections are allocated empty per instance, constructor arguments are stored
 * as given, and enum fields start at the values noted on each class. Several messages carry a
 * Tokens value to name the screen or panel they concern.
 */
using System;

using System.Collections.Generic;
using NdkCoreApiLib;
using BridaRex.Models.Config;
using System.Diagnostics.Contracts;
using BridaRex.Models.Common;
using BridaRex.Models.Common.Firewall;
using BridaRex.Models.Common.Firewall.WifiAudit;
using PSCCGuiUtilsDefs;

namespace BridaRex.Utils
{
    /// <summary>
    /// Acts only as a container: the enum and message types are nested, so outside code names them
    /// as MessengerTokens.Tokens, MessengerTokens.RefreshMessage and so on.
    /// </summary>
    public class MessengerTokens
    {
        /// <summary>
        /// Identifiers carried by RefreshMessage, ShowOptionMessage, NavigationHomeMessage and
        /// UnloadMessage. Values are implicit and count from 0 in declaration order, so UNKNOW is 0
        /// and is also what default(Tokens) yields; inserting a member anywhere but the end
        /// renumbers every later member.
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
            //Token for refresh HomePanel items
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
            HOME_PANEL_CLOUD_DRIVE
            ,
            /// <summary>
            /// Last member; appending after it leaves all existing numeric values unchanged.
            /// </summary>
            DASHBOARD_TROUBLESHOOTING
        }
        /// <summary>
        /// Base holding the two endpoint references of a message; in this file only
        /// ShellDialogResponseMessage derives from it. The constructor takes sender first, then
        /// receptor.
        /// </summary>
        public class MessengerBase
        {
            public Object Sender = null;
            public Object Receptor = null;

            public MessengerBase(Object sender, Object receptor)
            {
                Receptor = receptor;
                Sender = sender;
            }
        }
        /// <summary>
        /// Pairs a token with an optional bag of extra named values.
        /// </summary>
        public class RefreshMessage
        {
            public MessengerTokens.Tokens TokenId = MessengerTokens.Tokens.UNKNOW;
            /// <summary>
            /// Allocated per instance, so it is never null unless reassigned; lookups use the
            /// default string comparer, which is case-sensitive.
            /// </summary>
            public Dictionary<String, Object> ExtraData = new Dictionary<string, object>();
            public RefreshMessage(MessengerTokens.Tokens tokenId)
            {
                this.TokenId = tokenId;
            }
        }

        /// <summary>
        /// The only constructor assigns InitScreen, so the GENERAL initializer is always replaced
        /// by the argument.
        /// </summary>
        public class ConfigInitMessage
        {
            public ConfigMainModel.CONFIG_FRAMES InitScreen = ConfigMainModel.CONFIG_FRAMES.GENERAL;
            public ConfigInitMessage(ConfigMainModel.CONFIG_FRAMES screenId)
            {
                this.InitScreen = screenId;
            }
        }

        /// <summary>
        /// Options for a shell browse dialog. Defaults: folders selectable, files listed,
        /// checkboxes on files and folders, while virtual folders, the allow/deny choice and
        /// file-name entry are off and the virtual folder type is DESKTOP.
        /// </summary>
        public class ShellDialogInitMessage
        {
            public Object Sender = null;
            public Object SenderTag = null;
            public String CaptionText = "";
            public String TitleText = "";
            public String AllowDenyTitleText = "";
            public bool CanSelectFolders = true;
            public bool CanSelectVirtualFolders = false;
            public bool ShowFiles = true;
            public bool ShowFilesCheckboxes = true;
            public bool ShowFoldersCheckboxes = true;
            public bool ShowAllowDenyOption = false;
            public bool ShowInsertFileName = false;
            /// <summary>
            /// Both lists start empty per instance; nothing in this class checks that
            /// FileExtensions and FilterExtensions agree.
            /// </summary>
            public List<String> FileExtensions = new List<string>();
            public List<FilterExtensionDataModel> FilterExtensions = new List<FilterExtensionDataModel>();
            public VIRTUAL_FOLDER_TYPE VirtualFolderType = VIRTUAL_FOLDER_TYPE.DESKTOP;
            public enum VIRTUAL_FOLDER_TYPE
            {
                DESKTOP,
                MY_PC
            }
            public ShellDialogInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        public class ShellDialogResponseMessage : MessengerBase
        {
            /// <summary>
            /// HashSet with the default comparer drops exact duplicates only: C:\Temp and c:\temp
            /// are kept as two separate entries.
            /// </summary>
            public HashSet<String> ListSelectPaths = new HashSet<string>();
            public HashSet<ShellDialogInitMessage.VIRTUAL_FOLDER_TYPE> ListVirtualFolders = new HashSet<MessengerTokens.ShellDialogInitMessage.VIRTUAL_FOLDER_TYPE>();
            /// <summary>
            /// Stays null unless a filter is assigned.
            /// </summary>
            public FilterExtensionDataModel filterSelected = null;

            public Object ReceptorTag = null;
            public enum ALLOW_DENY_OPTION
            {
                ALLOW,
                DENY
            }

            /// <summary>
            /// Defaults to ALLOW, so a response built without setting it reads as allow.
            /// </summary>
            public ALLOW_DENY_OPTION AllowDenyOption = ALLOW_DENY_OPTION.ALLOW;

            public ShellDialogResponseMessage(Object sender, Object receptor)
                : base(sender, receptor)
            {

            }

        }

        /// <summary>
        /// Content of a message box; Type defaults to E_INFORMATION and every text field to the
        /// empty string.
        /// </summary>
        public class MessageDialogInitMessage
        {
            public Object Sender = null;
            public String CaptionText = "";
            public enum DialogType { E_INFORMATION, E_ERROR, E_OK, E_CONFIRMATION }
            public DialogType Type = DialogType.E_INFORMATION;
            public String Message = "";
            public String OKButtonText = "";
            public String CancelButtonText = "";

            public MessageDialogInitMessage(Object sender)
            {
                Sender = sender;
            }
        }


        /// <summary>
        /// Same text fields as MessageDialogInitMessage but no dialog type, so only the wording can
        /// change through it.
        /// </summary>
        public class MessageDialogUpdateMessage
        {
            public Object Sender = null;
            public String CaptionText = "";
            public String Message = "";
            public String OKButtonText = "";
            public String CancelButtonText = "";

            public MessageDialogUpdateMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// Receptor starts null and is filled only by assignment; ActionResponse defaults to
        /// OkAction, so an unset response reads as OK.
        /// </summary>
        public class MessageDialogResponseMessage
        {
            public Object Receptor = null;
            public enum DialogAction { OkAction, CancelAction, LinkAction }
            public DialogAction ActionResponse = DialogAction.OkAction;

            public MessageDialogResponseMessage(Object sender)
            {
            }
        }

        /// <summary>
        /// Texts, an image number and two callbacks for a wizard. Both delegate fields start null,
        /// so they must be assigned, or checked for null, before being invoked.
        /// </summary>
        public class WizardInitMessage
        {
            public Object Sender = null;
            public String Title = "";
            public String Start_Text = "";

            /// <summary>
            /// Plain int with no range check; defaults to 0.
            /// </summary>
            public int Description_Image;
            public String Description_Text = "";

            public String Activate_Title = "";
            public String Activate_Text = "";
            public delegate void ActivateProtection();
            public ActivateProtection ActivateProtectionAction;

            public String Finish_Text = "";

            public String Error_Text = "";

            public delegate void MoreInfo();
            public MoreInfo MoreInfoAction;

            public WizardInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// Same text fields as WizardInitMessage, without sender, image or callbacks; each starts
        /// empty.
        /// </summary>
        public class WizardStringsUpdateMessage
        {
            public String Title = "";
            public String Start_Text = "";

            public String Description_Text = "";

            public String Activate_Title = "";
            public String Activate_Text = "";

            public String Finish_Text = "";

            public String Error_Text = "";

            public WizardStringsUpdateMessage()
            {
            }
        }


        /// <summary>
        /// Response defaults to OkResponse when left unset.
        /// </summary>
        public class WizardActivationResponseMessage
        {
            public Object Sender = null;
            public enum ActivationResponse { OkResponse, ErrorResponse }

            public ActivationResponse Response = ActivationResponse.OkResponse;

            public WizardActivationResponseMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// Receptor is set only by assignment and Response defaults to OkResponse, the same pattern
        /// as MessageDialogResponseMessage.
        /// </summary>
        public class WizardResponseMessage
        {
            public Object Receptor = null;
            public enum WizardResponse { OkResponse, ErrorResponse, ConfigResponse }
            public WizardResponse Response = WizardResponse.OkResponse;

            public WizardResponseMessage(Object sender)
            {
            }
        }

        /// <summary>
        /// sortType defaults to LAST_SCAN and processname to the empty string; processInfo is typed
        /// object, so its content is not checked here.
        /// </summary>
        public class ProcMonWindowInitMessage
        {
            public Object Sender = null;
            public Object processInfo = null;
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
            public SortType sortType = SortType.LAST_SCAN;
            public String processname = String.Empty;

            public ProcMonWindowInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// blocked starts false.
        /// </summary>
        public class ProcMonWindowBlockResponseMessage
        {
            public Object Sender = null;
            public bool blocked = false;

            public ProcMonWindowBlockResponseMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// credStatus defaults to DIALOG_CREDENTIALS_INPUT.
        /// </summary>
        public class DialogCredentialsInitMessage
        {
            public Object Sender = null;
            public enum CredentialsStatus
            {
                DIALOG_CREDENTIALS_INPUT,
                DIALOG_CREDENTIALS_WAIT,
                DIALOG_CREDENTIALS_ERROR,
                DIALOG_CREDENTIALS_HIDDEN
            }

            public CredentialsStatus credStatus = CredentialsStatus.DIALOG_CREDENTIALS_INPUT;

            public DialogCredentialsInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// status starts false.
        /// </summary>
        public class DialogCredentialsResponseMessage
        {
            public Object Sender = null;
            public bool status = false;

            public DialogCredentialsResponseMessage(Object sender)
            {
                Sender = sender;
            }
        }

        public class DeviceSettingsWindowInitMessage
        {
            public Object Sender = null;
            public String Name = "";
            public String Mac = "";
            public bool Blocked = false;

            public DeviceSettingsWindowInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// Has no constructor, so Receptor stays null until assigned; Response defaults to Ok and
        /// the device fields have the same names and defaults as in
        /// DeviceSettingsWindowInitMessage.
        /// </summary>
        public class DeviceSettingsWindowResponseMessage
        {
            public Object Receptor = null;
            public enum ResponseTypes
            {
                Ok,
                Cancel
            }
            public ResponseTypes Response = ResponseTypes.Ok;

            public String Name = "";
            public String Mac = "";
            public bool Blocked = false;
        }

        /// <summary>
        /// SSID starts empty rather than null, and Cached starts false.
        /// </summary>
        public class WifiAuditInitMessage
        {
            public bool Cached = false;
            public String SSID = String.Empty;
        }

        /// <summary>
        /// Option starts as UNKNOW.
        /// </summary>
        public class ShowOptionMessage
        {
            public Tokens Option = Tokens.UNKNOW;
            public ShowOptionMessage() { }
        }

        /// <summary>
        /// Both fields start null; regData is an untyped reference stored as given.
        /// </summary>
        public class TuneupRegistryCleanInitMessage
        {
            public Object Receptor = null;
            public object regData = null;
        }
        /// <summary>
        /// selRegCount is a separate field that nothing in this class ties to regSelected; whoever
        /// fills the message keeps the two consistent.
        /// </summary>
        public class TuneupRegistryCleanResponseMessage
        {
            public Object Receptor = null;
            public object regSelected = null;
            public int selRegCount = 0;
        }

        /// <summary>
        /// CanSave defaults to false and Data to null.
        /// </summary>
        public class FirewallEditRulesInitMessage
        {
            public Object Receptor = null;
            public RuleData Data = null;
            public bool CanSave = false;
        }
        public class FirewallEditRulesResponseMessage
        {
            public Object Receptor = null;
            public enum ResponseTypes
            {
                Add,
                Saved,
                Closed
            }
            /// <summary>
            /// Defaults to Closed, so a response built without setting Response reads as closed
            /// rather than added or saved.
            /// </summary>
            public ResponseTypes Response = ResponseTypes.Closed;
            public RuleData Data = null;
        }

        /// <summary>
        /// reportOption is a plain string with an empty default; no conversion to or from
        /// REPORT_OPTION happens here.
        /// </summary>
        public class ReportsWindowInitMessage
        {
            public Object Sender = null;
            public String reportOption = "";

            public ReportsWindowInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        public class ProxyConfigInitMessage
        {
            public Object Receptor = null;
        }
        /// <summary>
        /// Response defaults to Ok.
        /// </summary>
        public class ProxyConfigResponseMessage
        {
            public Object Receptor = null;
            public enum ResponseTypes
            {
                Ok,
                Cancel
            }
            public ResponseTypes Response = ResponseTypes.Ok;
        }

        public class PasswordLoginResponseMessage
        {
            /// <summary>
            /// Starts at eValidationUnknown until a result is assigned.
            /// </summary>
            public PSCCGuiUtilsDefs.Secconsole.eValidationAccessStatus ValidationStatus = PSCCGuiUtilsDefs.Secconsole.eValidationAccessStatus.eValidationUnknown;
        }

        /// <summary>
        /// Report filters; implicit values count from 0 with REPORT_ALL first.
        /// </summary>
        public enum REPORT_OPTION
        {
            REPORT_ALL,
            REPORT_DATA_SHIELD,
            REPORT_APP_CONTROL,
            REPORT_SAFE_BROWSING,
            REPORT_TUNE_UP
        }

        /// <summary>
        /// action defaults to eCloseApplication, not eClosingMainWindow, when left unset.
        /// </summary>
        public class GlobalActionMessage
        {
            public enum TAction
            {
                eClosingMainWindow,
                eCloseApplication
            }
            public TAction action = TAction.eCloseApplication;
        }

        public class AddExtensionDialogInitMessage
        {
            public object Receptor = null;

            public AddExtensionDialogInitMessage(object receptor)
            {
                this.Receptor = receptor;
            }
        }

        /// <summary>
        /// extensions starts as an empty list per instance; Receptor is set by the constructor.
        /// </summary>
        public class AddExtensionDialogReponseMessage
        {
            public List<string> extensions = new List<string>();
            public object Receptor = null;

            public AddExtensionDialogReponseMessage(object receptor)
            {
                this.Receptor = receptor;
            }
        }

        /// <summary>
        /// Edit defaults to false, CategoryName starts empty and Extensions as an empty list; Tag
        /// is an untyped reference stored as given.
        /// </summary>
        public class AddEditCategoryExtensionInitMessage
        {
            public string CategoryName = string.Empty;
            public bool Edit = false;
            public List<string> Extensions = new List<string>();
            public object Receptor = null;
            public object Tag = null;
        }

        /// <summary>
        /// Same fields as AddEditCategoryExtensionInitMessage except Edit.
        /// </summary>
        public class AddEditCategoryExtensionResponseMessage
        {
            public string CategoryName = string.Empty;
            public List<string> Extensions = new List<string>();
            public object Receptor = null;
            public object Tag = null;
        }

        /// <summary>
        /// TaskId starts empty.
        /// </summary>
        public class TuneUpScheduledTaskIdMessage
        {
            public string TaskId = "";
        }

        /// <summary>
        /// taskID starts empty; only Receptor is set by the constructor.
        /// </summary>
        public class DialogScheduledScanInitMessage
        {
            public object Receptor = null;
            public String taskID = "";

            public DialogScheduledScanInitMessage(object receptor)
            {
                this.Receptor = receptor;
            }
        }

        /// <summary>
        /// The only constructor sets all six fields, so the initializer values (empty name,
        /// CategoryId -1, eFilterDateLastMonth, empty-string UserData) are always replaced.
        /// </summary>
        public class ParentalControlReportConfigureMessage
        {
            public string CatOrDomainName = string.Empty;
            public bool IsCategory = false;
            public bool IsAllow = false;
            public paterctrl.TPCTRFilterDate FilterDate = paterctrl.TPCTRFilterDate.eFilterDateLastMonth;

            public Object UserData = String.Empty;
            public int CategoryId = -1;

            /// <summary>
            /// Argument order differs from field order: catId comes third and isAllow fourth.
            /// Example: ("news", true, 7, false, null, d) gives CatOrDomainName news, IsCategory
            /// true, CategoryId 7, IsAllow false, UserData null and FilterDate d.
            /// </summary>
            public ParentalControlReportConfigureMessage(String catOrDomainName, bool isCategory, int catId, bool isAllow, Object userData, paterctrl.TPCTRFilterDate filterDate)
            {
                this.CatOrDomainName = catOrDomainName;
                this.IsCategory = isCategory;
                this.IsAllow = isAllow;
                this.UserData = userData;
                this.CategoryId = catId;
                this.FilterDate = filterDate;
            }


        }

        /// <summary>
        /// Id starts as UNKNOW.
        /// </summary>
        public class NavigationHomeMessage
        {
            public Tokens Id = Tokens.UNKNOW;
        }

        public class HomePanelActionsMessage
        {
            public enum ACTIONS
            {
                SCROLL_TO_SERVICE_PANELS,
                SCROLL_TO_TOP
            }
            /// <summary>
            /// Defaults to SCROLL_TO_SERVICE_PANELS.
            /// </summary>
            public ACTIONS Action = ACTIONS.SCROLL_TO_SERVICE_PANELS;
        }

        public class CommandLineRefreshMessage
        {
            /// <summary>
            /// Static field: one array shared by the whole process, not by message instances; it
            /// stays null until assigned, and each assignment replaces what every reader sees.
            /// </summary>
            public static String[] CommandParams = null;
        }

        /// <summary>
        /// IsAllow defaults to true.
        /// </summary>
        public class AddAllowDenyDomainsInitMessage
        {
            public Object Sender = null;
            public Boolean IsAllow = true;

            public AddAllowDenyDomainsInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// url starts empty and IsAllow starts true.
        /// </summary>
        public class AddAllowDenyDomainsRepsonseMessage
        {
            public Object Sender = null;
            public String url = String.Empty;
            public Boolean IsAllow = true;

            public AddAllowDenyDomainsRepsonseMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// Action defaults to NORMAL.
        /// </summary>
        public class LicenseWizardInitMessage
        {
            public Object Sender = null;
            public enum TYPE { NORMAL, REMEMBER_ACCOUNT, ADD_PRODUCT }
            public TYPE Action = TYPE.NORMAL;

            public LicenseWizardInitMessage(Object sender)
            {
                Sender = sender;
            }
        }

        /// <summary>
        /// Type defaults to CHANGE_CURRENT_STATUS and Status to HIDDEN.
        /// </summary>
        public class NotificationsHomeMessage
        {
            public enum STATUS { VISIBLE, HIDDEN }
            public enum TYPE { CHANGE_CURRENT_STATUS, CHANGE_TO_VALUE_STATUS, REFRESH_NOTIFACTIONS };

            public TYPE Type = TYPE.CHANGE_CURRENT_STATUS;
            public STATUS Status = STATUS.HIDDEN;
        }

        /// <summary>
        /// Data is an untyped reference, null until assigned.
        /// </summary>
        public class NotificationsDataMessage
        {
            public Object Receptor = null;

            public Object Data = null;

            public NotificationsDataMessage(Object receptor)
            {
                this.Receptor = receptor;
            }
        }

        /// <summary>
        /// ActivationCode defaults to null, not the empty string, so readers must handle null.
        /// </summary>
        public class InAppShopInitMessage
        {
            public string ActivationCode = null;
        }
        public class InAppUpsellingInitMessage
        {
            public string ActivationCode = null;
        }

        /// <summary>
        /// Unlike RefreshMessage, ExtraData here is a single object that starts null.
        /// </summary>
        public class UnloadMessage
        {
            public Tokens TokenId = Tokens.UNKNOW;
            public object ExtraData = null;
            public UnloadMessage(Tokens tokenId)
            {
                this.TokenId = tokenId;
            }
        }

        /// <summary>
        /// Stores both references as given; a null map is accepted.
        /// </summary>
        public class AlertInitMessage
        {
            public Object Receptor = null;
            public INDKStringMap AlertData = null;
            public AlertInitMessage(Object receptor, INDKStringMap data)
            {
                AlertData = data;
                Receptor = receptor;
            }
        }

        /// <summary>
        /// Data starts null; only Receptor is set by the constructor.
        /// </summary>
        public class AlertRefreshMessage
        {
            public Object Receptor = null;
            public INDKStringMap Data = null;
            public AlertRefreshMessage(Object receptor)
            {
                this.Receptor = receptor;
            }
        }

        /// <summary>
        /// Result is an unsigned 32-bit value that is 0 when the second argument is omitted.
        /// </summary>
        public class AlertResponseMessage
        {
            public String Guid = String.Empty;
            public UInt32 Result = 0;
            public AlertResponseMessage(String guid, UInt32 result = 0)
            {
                this.Guid = guid;
                this.Result = result;
            }
        }

        public class ReverTimerDialogInitMessage
        {
            /// <summary>
            /// Sender and Instance are declared in this one statement and both start null.
            /// </summary>
            public Object Sender = null,
                            Instance = null;
            /// <summary>
            /// ShowCancel defaults to true.
            /// </summary>
            public Boolean  ShowCancel = true;

            public ReverTimerDialogInitMessage(Object sender, Object instance)
            {
                Sender = sender;
                this.Instance = instance;
            }
        }

        /// <summary>
        /// Response defaults to CANCEL, so a response built without setting it reads as cancel.
        /// </summary>
        public class ReverTimerDialogResponseMessage
        {
            public enum ResponseType
            {
                CANCEL,
                REVERT_NOW,
                REVERT_AFTER_1_HOUR,
                REVERT_AFTER_4_HOURS,
                REVERT_AFTER_8_HOURS,
                REVERT_AFTER_24_HOURS
            }

            public Object Sender = null;
            public ResponseType Response = ResponseType.CANCEL;

            public ReverTimerDialogResponseMessage(Object sender)
            {
                Sender = sender;
            }
        }
    }
}
