/*
 * Plain data classes that GUI parts pass to one another as messages. They fall into three groups:
 * window and dialog setup data, result data sent back, and broadcast signals such as refresh,
 * unload, DPI and global actions. Most carry a Sender or Receptor object so a listener can tell
 * whether a message concerns it; MessengerBase supplies both to the types that derive from it. The
 * Tokens enum names screens and panels, and several messages carry one to say which screen is
 * meant. None of the types holds logic beyond setting fields;
 * CommandLineRefreshMessage.CommandParams and the keys in NotificationsActionDataMessage are
 * static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using static BridaRex.Utils.PSCCGuiUtilsDefs;
using BridaRex.Models.Common;
using BridaRex.Models.Common.Firewall;

namespace BridaRex.Utils
{
	/// <summary>
	/// Has only an empty constructor; it serves as a container, so the message types are written as
	/// MessengerTokens.X.
	/// </summary>
	public class MessengerTokens
	{
		public MessengerTokens() { }
		
		//
		// ---------------------------------------------------------
		//

		public class MessengerBase {
			/// <summary>
			/// Both fields are public and null until set; the constructor is the only place that
			/// sets them, so code reads them without going through properties.
			/// </summary>
			public object Sender = null;
			public object Receptor = null;

			public MessengerBase( object sender, object receptor ) {
				Receptor = receptor;
				Sender = sender;
			}
		}

		/// <summary>
		/// Carries a Tokens value naming what to refresh, plus a free-form bag of extra values.
		/// </summary>
		public class RefreshMessage
		{
			public Tokens TokenId = Tokens.UNKNOW;
			/// <summary>
			/// Each instance gets its own empty dictionary, never null, so a receiver can look up
			/// keys without a null check.
			/// </summary>
			public Dictionary<string, object> ExtraData = new Dictionary<string, object>();

			public RefreshMessage(Tokens tokenId)
			{
				TokenId = tokenId;
			}
		}

		//
		// ---------------------------------------------------------
		//

		public class ConfigInitMessage
		{
            public ConfigFramesIds.CONFIG_FRAMES InitScreen = ConfigFramesIds.CONFIG_FRAMES.GENERAL;

            public ConfigInitMessage( ConfigFramesIds.CONFIG_FRAMES screenId ) {
				InitScreen = screenId;
			}
		}

		//
		// ---------------------------------------------------------
		//

		public class ShellDialogInitMessage
		{
			/// <summary>
			/// DESKTOP is 0, so it is also the value of an unassigned VIRTUAL_FOLDER_TYPE.
			/// </summary>
			public enum VIRTUAL_FOLDER_TYPE
			{
				DESKTOP = 0,
				MY_PC
			};

			public object Sender = null;
			/// <summary>
			/// An opaque object carried next to Sender; the response type has a matching
			/// ReceptorTag field.
			/// </summary>
			public object SenderTag = null;
			public string CaptionText = "";
			public string TitleText = "";
			public string AllowDenyTitleText = "";
			/// <summary>
			/// Defaults describe a dialog where folders can be picked, files are listed with
			/// checkboxes, selection is not exclusive and the allow/deny choice is hidden.
			/// </summary>
			public bool CanSelectFolders = true;
			public bool CanSelectVirtualFolders = false;
			public bool ShowFiles = true;
			public bool IsExclusiveSelection = false;
			public bool ShowFilesCheckboxes = true;
			public bool ShowFoldersCheckboxes = true;
			public bool ShowAllowDenyOption = false;
			public bool ShowInsertFileName = false;
			/// <summary>
			/// Both lists start empty rather than null.
			/// </summary>
			public List<string> FileExtensions = new List<string>();
			public List<FilterExtensionDataModel> FilterExtensions = new List<FilterExtensionDataModel>();
			public VIRTUAL_FOLDER_TYPE VirtualFolderType = VIRTUAL_FOLDER_TYPE.DESKTOP;

			public ShellDialogInitMessage( object sender ) {
				Sender = sender;
			}
		}

		//
		// ---------------------------------------------------------
		//

		public class ShellDialogResponseMessage : MessengerBase
		{
			public enum ALLOW_DENY_OPTION
			{
				ALLOW = 0,
				DENY
			};

			/// <summary>
			/// A HashSet keeps each path once; with the default string comparer "C:\A" and "c:\a"
			/// count as two different entries.
			/// </summary>
			public HashSet<string> ListSelectPaths = new HashSet<string>();
			/// <summary>
			/// Holds each virtual folder type at most once.
			/// </summary>
			public HashSet<ShellDialogInitMessage.VIRTUAL_FOLDER_TYPE> ListVirtualFolders = new HashSet<ShellDialogInitMessage.VIRTUAL_FOLDER_TYPE>();
			public ALLOW_DENY_OPTION AllowDenyOption = ALLOW_DENY_OPTION.ALLOW;
			/// <summary>
			/// Stays null unless a filter is chosen.
			/// </summary>
			public FilterExtensionDataModel filterSelected = null;
			public object ReceptorTag = null;

			public ShellDialogResponseMessage(object sender, object receptor) : base(sender, receptor) { }
		}

		//
		// ---------------------------------------------------------
		//

		public class MessageDialogInitMessage : MessengerBase
		{
			/// <summary>
			/// Numeric values: E_INFORMATION 0, E_ERROR 1, E_OK 2, E_CONFIRMATION 3.
			/// </summary>
			public enum DialogType
			{
				E_INFORMATION = 0,
				E_ERROR,
				E_OK,
				E_CONFIRMATION,
				// Names the message dialog model reads: the same types, and a warning of its own.
				ERROR = E_ERROR,
				SUCCESS = E_OK,
				WARNING_CONFIRM = E_CONFIRMATION,
				/// <summary>
				/// Takes the value after WARNING_CONFIRM, so WARNING is 4 and differs from every
				/// other member.
				/// </summary>
				WARNING
			};

            public string CaptionText = "";
			public DialogType Type = DialogType.E_INFORMATION;
			public string Message = "";
			public string OKButtonText = "";
			public string CancelButtonText = "";
			/// <summary>
			/// Colour ids are strings; both buttons default to the accent id.
			/// </summary>
			public string OKButtonColorId = "COLOR_ACCENT";
			public string CancelButtonColorId = "COLOR_ACCENT";

			/// <summary>
			/// This overload leaves Receptor null.
			/// </summary>
			public MessageDialogInitMessage( object sender ) : base (sender, null) { }
			public MessageDialogInitMessage( object sender, object receiver ) : base (sender, receiver) { }
		}

		//
		// ---------------------------------------------------------
		//

		public class MessageDialogUpdateMessage : MessengerBase
		{
			/// <summary>
			/// Carries the same text and colour fields as the init message but no Type, so an
			/// update cannot change the dialog's kind.
			/// </summary>
			public string CaptionText = "";
			public string Message = "";
			public string OKButtonText = "";
			public string CancelButtonText = "";
			public string OKButtonColorId = "COLOR_ACCENT";
			public string CancelButtonColorId = "COLOR_ACCENT";

			public MessageDialogUpdateMessage( object sender ) : base (sender, null) { }
			public MessageDialogUpdateMessage( object sender, object receiver ) : base (sender, receiver) { }
		}

		//
		// ---------------------------------------------------------
		//

		public class MessageDialogResponseMessage
		{
			/// <summary>
			/// Public field that the creator assigns directly; no constructor sets it.
			/// </summary>
			public object Receptor = null;

			public enum DialogAction
			{
				OkAction = 0,
				CancelAction,
				LinkAction
			};

			/// <summary>
			/// Defaults to OkAction, so a response sent without setting ActionResponse reports OK.
			/// </summary>
			public DialogAction ActionResponse = DialogAction.OkAction;

			public MessageDialogResponseMessage( object sender ) {}
		}

		//
		// ---------------------------------------------------------
		//

		public class WizardInitMessage : MessengerBase
		{
			/// <summary>
			/// Both delegates take no arguments and return nothing.
			/// </summary>
			public delegate void ActivateProtection();
			public delegate void MoreInfo();

			public string Title = "";
            public string Start_Text = "";
			public string Description_Text = "";
			/// <summary>
			/// No initializer, so it is 0 unless set.
			/// </summary>
			public int Description_Image;
			public string Activate_Title = "";
			public string Activate_Text = "";
			public string Finish_Text = "";
			public string Error_Text = "";

			/// <summary>
			/// Null until assigned; invoking a null delegate throws NullReferenceException, so
			/// callers check first or use ?.Invoke().
			/// </summary>
			public ActivateProtection ActivateProtectionAction;
			public MoreInfo MoreInfoAction;

			public WizardInitMessage( object sender, object receptor ) : base( sender, receptor ) {}
		}

		//
		// ---------------------------------------------------------
		//

		public class WizardStringsUpdateMessage
		{
			/// <summary>
			/// Holds the wizard's text fields again, without the image and the two callbacks, so
			/// only text can be changed through this type.
			/// </summary>
			public object Receptor = null;
			public string Title = "";
			public string Start_Text = "";
			public string Description_Text = "";
			public string Activate_Title = "";
			public string Activate_Text = "";
			public string Finish_Text = "";
			public string Error_Text = "";

			public WizardStringsUpdateMessage(object receptor)
			{
				Receptor = receptor;
			}
		}

		//
		// ---------------------------------------------------------
		//

		public class WizardActivationResponseMessage
		{
			public object Sender = null;

			public enum ActivationResponse
			{
				OkResponse = 0,
				ErrorResponse
			};

			/// <summary>
			/// Defaults to OkResponse (0); ErrorResponse is 1.
			/// </summary>
			public ActivationResponse Response = ActivationResponse.OkResponse;

            public WizardActivationResponseMessage(object sender)
            {
                Sender = sender; 
            }
		}

		//
		// ---------------------------------------------------------
		//

		public class WizardResponseMessage
		{
			public object Receptor = null;

			public enum WizardResponse
			{
				OkResponse = 0,
				ErrorResponse,
				ConfigResponse
			};

			/// <summary>
			/// ConfigResponse is a third outcome next to OK and error.
			/// </summary>
			public WizardResponse Response = WizardResponse.OkResponse;

			public WizardResponseMessage( object sender ) { }
		}

        //
        // ---------------------------------------------------------
        //

        public class ProcMonWindowInitMessage : MessengerBase
        {
            /// <summary>
            /// Values run from BLOCKED 0 to DOWNLOAD_URL 7.
            /// </summary>
            public enum SortType
            {
                BLOCKED = 0,
                NAME,
                CLASSIFICATION,
                HTTP_CONNECTION,
                SIGNED,
                DISCOVERED,
                LAST_SCAN,
                DOWNLOAD_URL
            };

            /// <summary>
            /// Typed as object, so the receiver has to cast it.
            /// </summary>
            public object processInfo = null;
            /// <summary>
            /// Default is LAST_SCAN, not the zero value BLOCKED.
            /// </summary>
            public SortType sortType = SortType.LAST_SCAN;
            public string processname = string.Empty;

            public ProcMonWindowInitMessage(object _sender, object _receptor)
                : base(_sender, _receptor)
            { }
        }

        public class ProcMonWindowBlockResponseMessage
        {
            public object Sender = null;

            /// <summary>
            /// False unless set.
            /// </summary>
            public bool blocked = false;

            public ProcMonWindowBlockResponseMessage(object sender) { Sender = sender; }
        }

        /// <summary>
        /// Carries a device's name, MAC text and blocked flag; the response type below has the same
        /// three fields.
        /// </summary>
        public class DeviceSettingsWindowInitMessage
        {
            public object Sender = null;

            public string Name = "";
            public string Mac = "";
            public bool Blocked = false;

            public DeviceSettingsWindowInitMessage(object sender) { Sender = sender; }
        }

        public class DeviceSettingsWindowResponseMessage
        {
            public object Receptor = null;

            public enum ResponseTypes
            {
                Ok = 0,
                Cancel
            };

            /// <summary>
            /// Defaults to Ok; Cancel is 1.
            /// </summary>
            public ResponseTypes Response = ResponseTypes.Ok;

            public string Name = "";
            public string Mac = "";
            public bool Blocked = false;
        }

        /// <summary>
        /// No constructor, so fields are set by object initializer; SSID starts empty and Cached
        /// false.
        /// </summary>
        public class WifiAuditInitMessage
        {
            public bool Cached = false;
            public string SSID = string.Empty;
        }

        public class ShowOptionMessage
        {
            /// <summary>
            /// Starts at UNKNOW (0) until assigned.
            /// </summary>
            public Tokens Option = Tokens.UNKNOW;
        }

        public class TuneupRegistryCleanInitMessage
        {
            public object Receptor = null;
            /// <summary>
            /// Typed as object and null by default.
            /// </summary>
            public object regData = null;
        }

        public class TuneupRegistryCleanResponseMessage
        {
            public object Receptor = null;
            public object regSelected = null;
            /// <summary>
            /// A separate count; nothing here keeps it in step with regSelected.
            /// </summary>
            public int selRegCount = 0;  
        }

        public class FirewallEditRulesInitMessage
        {
            public object Receptor = null;
            public RuleData Data = null;
            /// <summary>
            /// False by default.
            /// </summary>
            public bool CanSave = false;
        }

        public class FirewallEditRulesResponseMessage
        {
            public object Receptor = null;
            public enum ResponseTypes
            {
                Add = 0,
                Saved,
                Closed
            }

            /// <summary>
            /// Defaults to Closed, not the zero value Add, so a response sent without setting it
            /// reports a close.
            /// </summary>
            public ResponseTypes Response = ResponseTypes.Closed;
            public RuleData Data = null;
        }

        public class ReportsWindowInitMessage
        {
            public object Sender = null;

            /// <summary>
            /// A plain string; it is not typed as the REPORT_OPTION enum declared below.
            /// </summary>
            public string reportOption = "";

            public ReportsWindowInitMessage(object sender) { Sender = sender; }
        }

        public class PatchManagementScanReportInitMessage
        {
            public object Sender = null;

            /// <summary>
            /// Defaults are a scan (isScan true) that is not quick (quickScan false).
            /// </summary>
            public bool isScan = true;
            public bool quickScan = false;

            public PatchManagementScanReportInitMessage(object sender) { Sender = sender; }
        }

        public class ProxyConfigInitMessage
        {
            public object Receptor = null;
        }

        public class ProxyConfigResponseMessage
        {
            public object Receptor = null;
            public enum ResponseTypes
            {
                Ok = 0,
                Cancel
            };

            public ResponseTypes Response = ResponseTypes.Ok;
        }

        public class PasswordLoginResponseMessage
        {
            /// <summary>
            /// Starts at the unknown status until a result is written.
            /// </summary>
            public PSCCGuiUtilsDefs.Secconsole.eValidationAccessStatus ValidationStatus = PSCCGuiUtilsDefs.Secconsole.eValidationAccessStatus.eValidationUnknown;
        }

        public class GlobalActionMessage
        {
            public enum TAction
            {
                /// <summary>
                /// Values are numbered 0 to 4, ending with ROLLBACK.
                /// </summary>
                eRequireCloseWindow = 0,
                eClosingMainWindow,
                eClosedMainWindow,
                eCloseApplication,
                ROLLBACK
            }

            /// <summary>
            /// Typed as object and null unless set.
            /// </summary>
            public object response;
            /// <summary>
            /// Defaults to eCloseApplication, not the zero value, so a message sent without setting
            /// action asks for the application to close.
            /// </summary>
            public TAction action = TAction.eCloseApplication;
        }
        
        public class AddExtensionDialogInitMessage
        {
            public object Receptor = null;
            public AddExtensionDialogInitMessage(object receptor) { Receptor = receptor; }
        }

        public class AddExtensionDialogReponseMessage
        {
            /// <summary>
            /// Starts empty, never null.
            /// </summary>
            public List<string> extensions = new List<string>();
            public object Receptor = null; 
            public AddExtensionDialogReponseMessage(object receptor) { Receptor = receptor; }
        }

        /// <summary>
        /// No constructor; Edit and IsPredefined both start false, and Tag is an opaque object the
        /// response type also carries.
        /// </summary>
        public class AddEditCategoryExtensionInitMessage
        {
            public string CategoryName = string.Empty;
            public bool Edit = false;
            public bool IsPredefined = false;
            public List<string> Extensions = new List<string>();
            public object Receptor = null;
            public object Tag = null;
        }

        public class AddEditCategoryExtensionResponseMessage
        {
            public string CategoryName = string.Empty;
            public List<string> Extensions = new List<string>();
            public object Receptor = null;
            public object Tag = null; 
        }

        /// <summary>
        /// Empty string until assigned.
        /// </summary>
        public class TuneUpScheduledTaskIdMessage
        {
            public string TaskId = "";
        }

        public class DialogScheduledScanInitMessage
        {
            public object Receptor = null;
            public string taskID = "";

            public DialogScheduledScanInitMessage(object receptor) { Receptor = receptor; }
        }

        public class DialogPatchMgmtScheduledScanInitMessage
        {
            public object Receptor = null;
            public string taskID = "";

            public DialogPatchMgmtScheduledScanInitMessage(object receptor) { Receptor = receptor; }
        }

        /// <summary>
        /// Values 0 to 4, REPORT_ALL first.
        /// </summary>
        public enum REPORT_OPTION
        {
            REPORT_ALL = 0,
            REPORT_DATA_SHIELD,
            REPORT_APP_CONTROL,
            REPORT_SAFE_BROWSING,
            REPORT_TUNE_UP
        }

        public class ParentalControlReportConfigureMessage
        {
            public string CatOrDomainName = string.Empty;
            public bool IsCategory = false;
            public bool IsAllow = false;
            /// <summary>
            /// Typed as object even though it starts as a string.
            /// </summary>
            public object UserData = string.Empty;
            public int CategoryId = -1;
            public paterctrl.TPCTRFilterDate FilterDate = paterctrl.TPCTRFilterDate.eFilterDateLastMonth;

            /// <summary>
            /// Parameter order differs from field order: new(name, true, 7, false, data, date) sets
            /// CategoryId to 7 and IsAllow to false.
            /// </summary>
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
            public Tokens Id = Tokens.UNKNOW;
        }

        public class HomePanelActionsMessage
        {
            /// <summary>
            /// SCROLL_TO_SERVICE_PANELS is 0 and also the field's default.
            /// </summary>
            public enum ACTIONS
            {
                SCROLL_TO_SERVICE_PANELS = 0,
                SCROLL_TO_TOP,
            };

            public ACTIONS Action = ACTIONS.SCROLL_TO_SERVICE_PANELS;
        }

        public class CommandLineRefreshMessage
        {
            /// <summary>
            /// Static, so every instance and every reader share one array; it is null until
            /// assigned and is not per message.
            /// </summary>
            public static string[] CommandParams;
        }

        public class AddAllowDenyDomainsInitMessage
        {
            public object Sender = null;

            public bool IsAllow = true;

            public AddAllowDenyDomainsInitMessage(object sender) { Sender = sender; }
        }

        public class AddAllowDenyDomainsRepsonseMessage
        {
            public object Sender = null;

            /// <summary>
            /// Starts as an empty string; IsAllow defaults to true.
            /// </summary>
            public string url = string.Empty;
            public bool IsAllow = true;

            public AddAllowDenyDomainsRepsonseMessage(object sender) { Sender = sender; }
        }

        public class LicenseWizardInitMessage
        {
            public object Sender = null;

            /// <summary>
            /// Values NORMAL 0, REMEMBER_ACCOUNT 1, ADD_PRODUCT 2, LOGIN 3.
            /// </summary>
            public enum TYPE
            {
                NORMAL = 0,
                REMEMBER_ACCOUNT = 1,
                ADD_PRODUCT,
                LOGIN
            }

            public TYPE Action = TYPE.NORMAL;
            public LicenseWizardInitMessage(object sender) { Sender = sender; }
        }
        
        public class NotificationsHomeMessage
        {
            public enum TYPE
            {
                CHANGE_CURRENT_STATUS = 0,
                CHANGE_TO_VALUE_STATUS,
                REFRESH_NOTIFACTIONS
            };

            public TYPE Type = TYPE.CHANGE_CURRENT_STATUS;

            public enum STATUS
            {
                VISIBLE = 0,
                HIDDEN
            };
            /// <summary>
            /// Defaults to HIDDEN (1), not the zero value VISIBLE.
            /// </summary>
            public STATUS Status = STATUS.HIDDEN;
        }
		
		public class NotificationsDataMessage
		{
			public object Receptor = null;
			public object Data = null;

			public NotificationsDataMessage(object receptor) { Receptor = receptor; }
		}

		public class NotificationsActionDataMessage
		{
			/// <summary>
			/// Static strings shared by every instance; the class does not put them into Data
			/// itself.
			/// </summary>
			public static string NOTIFICATION_DATA = "NOTIFICATION_DATA";
			public static string ACTION_TYPE = "ACTION_TYPE";

			public enum ACTION_TYPES_IDS
			{
				CLOSE = 0,
				ACTIVATE,
				RESTART
			};

			public object Sender = null;
			/// <summary>
			/// Each instance starts with its own empty dictionary.
			/// </summary>
			public Dictionary<string, object> Data = new Dictionary<string, object>();

			public NotificationsActionDataMessage(object sender) { Sender = sender; }			
		}

        #region IN-APP

        public class InAppShopInitMessage
        {
            /// <summary>
            /// Both strings default to null, not empty.
            /// </summary>
            public string ActivationCode = null;
            public string Disccount = null;
        }

        public class InAppUpsellingInitMessage
        {
            public string ActivationCode = null;
        }

        #endregion

        public class UnloadMessage
        {
            public Tokens TokenId = Tokens.UNKNOW;
            /// <summary>
            /// A single object, null by default, unlike the dictionary in RefreshMessage.
            /// </summary>
            public object ExtraData = null;

            public UnloadMessage(Tokens tokenId)
            {
                TokenId = tokenId;
            }
        }

        //
        // ---------------------------------------------------------
        //

        #region ALERTS
        public class AlertInitMessage
        {
            public object Receptor = null;

            public NdkCoreApiLib.INDKStringMap AlertData = null;

            /// <summary>
            /// Stores both arguments as given.
            /// </summary>
            public AlertInitMessage(object receptor, NdkCoreApiLib.INDKStringMap data)
            {
                AlertData = data;
                Receptor = receptor;
            }
        }

        public class AlertRefreshMessage
        {
            public object Receptor = null;
            public NdkCoreApiLib.INDKStringMap Data = null;

            public AlertRefreshMessage(object receptor) { Receptor = receptor; }
        }

        public class AlertClosingMessage
        {
            /// <summary>
            /// A string, not a System.Guid value.
            /// </summary>
            public string Guid = "";

            public AlertClosingMessage(string guid) { Guid = guid; }
        }

        public class AlertResponseMessage
        {
            public string Guid = "";
            public UInt32 Result = 0;

            /// <summary>
            /// The result defaults to 0 when the argument is omitted.
            /// </summary>
            public AlertResponseMessage(string guid, UInt32 result = 0) { Guid = guid; Result = result; }
        }
        #endregion

        public class ReverTimerDialogInitMessage
        {
            public object Sender = null;
            public object Instance = null;

            /// <summary>
            /// True by default.
            /// </summary>
            public bool ShowCancel = true;

            public ReverTimerDialogInitMessage(object sender, object instance) { Sender = sender; Instance = instance; }
        }

        public class ReverTimerDialogResponseMessage
        {
            public object Sender = null;
            /// <summary>
            /// Values CANCEL 0, REVERT_NOW 1, then the four delayed choices 2 to 5.
            /// </summary>
            public enum ResponseType
            {
                CANCEL = 0,
                REVERT_NOW,
                REVERT_AFTER_1_HOUR,
                REVERT_AFTER_4_HOURS,
                REVERT_AFTER_8_HOURS,
                REVERT_AFTER_24_HOURS
            };
            public ResponseType Response = ResponseType.CANCEL;

            public ReverTimerDialogResponseMessage(object sender) { Sender = sender; }
        }

        public class InstallToolMessage
        {
            public enum STATUS
            {
                NOT_INSTALLED = 0,
                INSTALLING,
                INSTALLED
            }

            /// <summary>
            /// The id defaults to "VirtualKey"; status starts at NOT_INSTALLED.
            /// </summary>
            public string id = "VirtualKey";
            public STATUS status = STATUS.NOT_INSTALLED;
        }

        public class DpiChanged
        {
            /// <summary>
            /// 96 is the WPF baseline of one device-independent unit per 1/96 inch, so the scale
            /// factor is dpi/96, e.g. 144 gives 1.5.
            /// </summary>
            public double dpiX = 96;
            public double dpiY = 96;
            public object Sender = null;

            public DpiChanged(object sender) { Sender = sender; }
        }

        public class PanelActionsMessage
        {
            public enum ActionType
            {
                ANIMATE_START = 0,
                ANIMATE_STOP,
                FREEZE_ANIMATIONS,
                UNFREEZE_ANIMATIONS
            }

            /// <summary>
            /// Always set by the constructor, so the initializer only shows the zero value.
            /// </summary>
            public ActionType type = ActionType.ANIMATE_START;
            public PanelActionsMessage(ActionType _type) { type = _type; }
        }

        public class SplashCaducidaMessage : MessengerBase
        {
            public enum ShowType
            {
                NORMAL = 0,
                DISCCOUNT,
                CAMPAIGN
            }

            /// <summary>
            /// Defaults to NORMAL (0).
            /// </summary>
            public ShowType type = ShowType.NORMAL;

            public SplashCaducidaMessage(object sender, object receptor) : base(sender, receptor) { }
        }

        public class SelectParentControlUserMessage
        {
            public object Sender = null;
            /// <summary>
            /// Empty string until set.
            /// </summary>
            public string User = string.Empty;

            public SelectParentControlUserMessage(object sender) { Sender = sender; }
        }

        /// <summary>
        /// Has no fields; receiving a message of this type is the whole signal.
        /// </summary>
        public class UpdateMainConfigMenuMessage  { public UpdateMainConfigMenuMessage() { } }

        public class RefreshPanelsColorMessage
        {
            public string Id = string.Empty;
            /// <summary>
            /// The constructor stores the given dictionary reference, so later changes by the
            /// creator are seen by any receiver holding the message.
            /// </summary>
            public Dictionary<string, string> Colors = null;

            public RefreshPanelsColorMessage(string _id, Dictionary<string, string> _colors)
            {
                Id = _id;
                Colors = _colors;
            }
        }

        /// <summary>
        /// UNKNOW is 0, the default; each later member is numbered one more than the one before, so
        /// inserting a member shifts the numbers of all members after it.
        /// </summary>
        public enum Tokens
        {
			// -- Main Menu
			UNKNOW = 0,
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
            CONFIG_VPN,
            CONFIG_ANTIEXPLOIT,
            CONFIG_PATCH_MANAGEMENT,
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
            DASHBOARD_ANTITHEFT,
            DASHBOARD_ANTIEXPLOIT,
            DASHBOARD_ONLINEBACKUP,
            DASHBOARD_WIFI,
            DASHBOARD_PATERCTRL,
            DASHBOARD_MYPRODUCTS,
            DASHBOARD_INAPPSHOP,
            DASHBOARD_INAPPUPSEL,
            DASHBOARD_INAPPMYACCOUNT,
            DASHBOARD_PATCH_MANAGEMENT,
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
			MYACCOUNT,
            /// <summary>
            /// HOME_PANEL_ members are values separate from the DASHBOARD_ members of the same
            /// names.
            /// </summary>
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
            DASHBOARD_NEWS,
            DASHBOARD_NEXTGEN,
            DASHBOARD_VPN,
            DASHBOARD_PROT_STATUS,
            DASHBOARD_PREMIUM_SERVICES,
            DASHBOARD_SHOP_VPN_INAPP,
            DASHBOARD_DARK_WEB_SCANNER,
            DASHBOARD_PROTECTION_SERVICE,
            FULL_REPORTS,
            DIALOG_FIREWALLRULESDISPLAY
        }
    }
}
