/*
 * Holds two groups of compile-time constants and no behavior. One class gathers string keys,
 * query-parameter prefixes, action names and placeholder tokens tied to product URLs. The other
 * numbers version types from 0 to 9. Because every member is const, the compiler copies each value
 * into the code that reads it, so a changed value takes effect only in code that is rebuilt
 * against this one.
 */
using System;
using Microsoft.Win32;
using System.Management;
using System.Windows;

namespace BridaRex.Utils
{
	/// <summary>
	/// The string values come in four shapes: keys whose value spells their own identifier,
	/// parameter prefixes ending in "=", action names mostly beginning with "Launch", and
	/// placeholders wrapped in braces. The identifier prefix does not always tell which shape a
	/// value has.
	/// </summary>
	class ProductURLDefs
	{
		/// <summary>
		/// In this run each key's value is the same text as its identifier, so a key found as a
		/// string can be matched to its constant by name.
		/// </summary>
		public const String URL_REDIRECTOR_DOWNLOAD = "URL_REDIRECTOR_DOWNLOAD";
		public const String URL_REDIRECTOR_CI = "URL_REDIRECTOR_CI";
		public const String URL_REDIRECTOR_WEBHELP = "URL_REDIRECTOR_WEBHELP";
		public const String URL_REDIRECTOR_HOME = "URL_REDIRECTOR_HOME";
		public const String URL_REDIRECTOR_YOUROPINION = "URL_REDIRECTOR_YOUROPINION";
		public const String URL_REDIRECTOR_FORUM = "URL_REDIRECTOR_FORUM";
		public const String URL_REDIRECTOR_TECHSUPPORT = "URL_REDIRECTOR_TECHSUPPORT";
		public const String URL_REDIRECTOR_NEWFEATURES = "URL_REDIRECTOR_NEWFEATURES";
		public const String URL_REDIRECTOR_SHOP = "URL_REDIRECTOR_SHOP";
		public const String URL_REDIRECTOR_MYSHOP = "URL_REDIRECTOR_MYSHOP";
		public const String URL_REDIRECTOR_KRE_RULE = "URL_REDIRECTOR_KRE_RULE";
		public const String URL_REDIRECTOR_PROFEATURES = "URL_REDIRECTOR_PROFEATURES";
		public const String URL_REDIRECTOR_UPSELLING = "URL_REDIRECTOR_UPSELLING";
		public const String URL_REDIRECTOR_CLOUD_CLEANER_HELP = "URL_REDIRECTOR_CLOUD_CLEANER_HELP";
		public const String URL_REDIRECTOR_DISINFECT_TOOLS = "URL_REDIRECTOR_DISINFECT_TOOLS";
		public const String URL_REDIRECTOR_WHEREIS_MYCODE = "URL_REDIRECTOR_WHEREIS_MYCODE";
		/// <summary>
		/// This key differs in spelling and in value from URL_REDIRECTOR_NEWFEATURES, so the two
		/// strings never compare equal and are separate keys.
		/// </summary>
		public const String URL_REDIRECTOR_NEW_FREATURES = "URL_REDIRECTOR_NEW_FREATURES";
		public const String URL_REDIRECTOR_BACKUP_ONLINE = "URL_REDIRECTOR_BACKUP_ONLINE";
		public const String URL_REDIRECTOR_CLOUD_DRIVE = "URL_REDIRECTOR_CLOUD_DRIVE";
		public const String URL_REDIRECTOR_MULTIDEVICES = "URL_REDIRECTOR_MULTIDEVICES";
		public const String URL_REDIRECTOR_COMPANYHOME = "URL_REDIRECTOR_COMPANYHOME";
		public const String URL_REDIRECTOR_PANDAHOME = "URL_REDIRECTOR_PANDAHOME";
		public const String URL_HELP_APPLICATION_CONTROL = "URL_HELP_APPLICATION_CONTROL";
		public const String URL_HELP_DATASHIELD = "URL_HELP_DATASHIELD";
		public const String URL_HELP_APPLICATION_CONTROL_NOTIF = "URL_HELP_APPLICATION_CONTROL_NOTIF";
		public const String URL_INAPP_SHOP = "URL_INAPP_SHOP";
		public const String URL_WELCOME_URL = "URL_WELCOME_URL";
		public const String URL_WIFI_AUDIT_MOREINFO = "URL_WIFI_AUDIT_MOREINFO";
		public const String URL_ANTITTHEFT_URL = "URL_ANTITTHEFT_URL";
		public const String URL_ANTITTHEFT_HELP_URL = "URL_ANTITTHEFT_HELP_URL";
		public const String URL_INAPP_UPSELLING = "URL_INAPP_UPSELLING";
		public const String URL_INAPP_MYACCOUNT = "URL_INAPP_MYACCOUNT";
		public const String URL_INAPP_SHOP_UPSELLING = "URL_INAPP_SHOP_UPSELLING";
		public const String URL_INAPP_RENEWALS = "URL_INAPP_RENEWALS";
		public const String URL_REDIRECTOR_MYDEVICES = "URL_REDIRECTOR_MYDEVICES";
		public const String URL_GOOGLE_ANALYTICS = "URL_GOOGLE_ANALYTICS";
		public const String URL_INAPP_MYDEVICES = "URL_INAPP_MYDEVICES";
		public const String URL_HELP_DSA = "URL_HELP_DSA";
		/// <summary>
		/// Each prefix ends with "=", so appending a value gives a name=value pair; for example
		/// "prod=" followed by 12 gives "prod=12". None holds "?" or "&amp;", so whatever joins
		/// several pairs into a query must add those separators. Case is stored as written, which
		/// mixes "IDVIRUS=", "ErrorCode=" and "lang=".
		/// </summary>
		public const String URL_PARAM_IDVIRUS = "IDVIRUS=";
		public const String URL_PARAM_PRODUCTID_PARAM = "prod=";
		public const String URL_PARAM_ERRORCODE_PARAM = "ErrorCode=";
		public const String URL_PARAM_LANGID_PARAM =  "lang=";
		public const String URL_PARAM_TOPICID_PARAM = "TopicId=";
		public const String URL_PARAM_CUSTOMID_PARAM = "custom=";
		public const String URL_PARAM_DATA = "Data=";
		public const String URL_PARAM_TRACK = "utm_content=";
		/// <summary>
		/// Action names do not repeat the matching key's text. URL_EXTENDED_ACTION_WEBHELP holds
		/// "WebHelpURL", not "URL_REDIRECTOR_WEBHELP", so a value from one group never equals a
		/// value from the other.
		/// </summary>
		public const String URL_EXTENDED_ACTION_WEBHELP = "WebHelpURL";
		public const String URL_EXTENDED_ACTION_CI = "CollectiveInteligenceURL";
		public const String URL_EXTENDED_ACTION_TECH_SUPPORT = "TechSupportURL";
		public const String URL_EXTENDED_ACTION_YOUR_OPINION = "YourOpinionURL";
		public const String URL_EXTENDED_ACTION_UPSELLING = "UpsellingURL";
		public const String URL_EXTENDED_ACTION_MY_ACCOUNT_HELP = "LaunchMyAccountHelpUrl";
		public const String URL_EXTENDED_ACTION_MY_ACCOUNT = "LaunchMyAccountUrl";
		public const String URL_EXTENDED_ACTION_RENEWALS = "LaunchRenewalsUrl";
		public const String URL_EXTENDED_ACTION_SHOP = "LaunchShopUrl";
		public const String URL_EXTENDED_ACTION_ACTIVATION_ERROR_HELP = "LaunchActivationErrorHelpUrl";
		public const String URL_EXTENDED_ACTION_ACTIVATION_RENEW_HELP = "LaunchActivationRenewHelpUrl";
		public const String URL_EXTENDED_ACTION_KRE = "LaunchKREUrlAction";
		public const String URL_EXTENDED_ACTION_CLOUD_CLEANER_HELP = "LaunchCloudCleanerHelpUrl";
		public const String URL_EXTENDED_ACTION_DISINFECT_TOOLS_HELP = "LaunchDisinfectToolsUrl";
		public const String URL_EXTENDED_ACTION_FORUM = "LaunchForumUrl";
		/// <summary>
		/// These six keep the URL_REDIRECTOR_ prefix but hold "Launch..." action-style values like
		/// the URL_EXTENDED_ACTION_ group. Code that picks a group by the identifier's prefix would
		/// get the wrong shape for them.
		/// </summary>
		public const String URL_REDIRECTOR_FACEBOOK_COMMUNITY = "LaunchFacebookCommunityUrl";
		public const String URL_REDIRECTOR_TWITTER_COMMUNITY = "LaunchTwitterCommunityUrl";
		public const String URL_REDIRECTOR_TRIAL_PCOP = "LaunchTrialPCOPUrl";
		public const String URL_REDIRECTOR_FACEBOOK = "LaunchFacebookUrl";
		public const String URL_REDIRECTOR_TWITTER = "LaunchTwitterUrl";
		public const String URL_REDIRECTOR_BLOG = "LaunchBlogUrl";
		public const String URL_EXTENDED_ACTION_SEND_TO_SUPPORT = "LaunchSendToSupportUrl";
		public const String URL_EXTENDED_ACTION_WHEREIS_MYCODE = "LaunchWhereIsMyCode";
		public const String URL_EXTENDED_ACTION_NEW_FEATURES = "LaunchNewFeaturesUrl";
		public const String URL_EXTENDED_ACTION_BACKUP_ONLINE = "LaunchBackupOnlineURL";
		public const String URL_EXTENDED_ACTION_CLOUD_DRIVE = "LaunchCloudDriveURL";
		public const String URL_EXTENDED_ACTION_MULTIDEVICES = "LaunchMultiDevicesURL";
		public const String URL_EXTENDED_ACTION_COMPANYHOME = "LaunchCompanyHomeURL";
		public const String URL_EXTENDED_ACTION_PANDAHOME = "LaunchPandaHomeURL";
		public const String URL_EXTENDED_ACTION_HELP_APPLICATION_CONTROL = "LaunchAppControlHelpURL";
		public const String URL_EXTENDED_ACTION_HELP_APPLICATION_CONTROL_NOTIF = "LaunchAppControlNotifHelpURL";
		public const String URL_EXTENDED_ACTION_HELP_DATASHIELD = "LaunchDatashieldHelpURL";
		public const String URL_EXTENDED_ACTION_WELCOME = "LaunchWelcomeURL";
		public const String URL_EXTENDED_WIFI_AUDIT_MOREINFO = "LaunchWifiAuditMoreInfoURL";
		public const String URL_EXTENDED_ACTION_ANTITHEFT = "LaunchAntitheftURL";
		public const String URL_EXTENDED_ACTION_ANTITHEFT_HELP = "LaunchAntitheftHelpURL";
		public const String URL_EXTENDED_ACTION_MYDEVICES = "LaunchMyDevicesURL";
		public const String URL_EXTENDED_ACTION_DSA_HELP = "LaunchDSAHelpURL";
		/// <summary>
		/// Each token includes its braces, so a case-sensitive String.Replace of "{Lang}" with "en"
		/// turns "/{Lang}/help" into "/en/help". A lowercase "{lang}" would be left untouched.
		/// </summary>
		public const String REPLACE_VALUE_PRODUCTID = "{ProductID}";
		public const String REPLACE_VALUE_LANG = "{Lang}";
		public const String REPLACE_VALUE_INDADATA = "{Data}";
	}

	/// <summary>
	/// The values run 0 through 9 with no gaps and no repeats, so an int v equals one of them
	/// exactly when 0 &lt;= v &lt;= 9. Because these are plain ints rather than an enum, the
	/// compiler does not restrict a version-type argument to this set.
	/// </summary>
	class ProductVersionTypeDefs
	{
		/// <summary>
		/// Zero is also the default of an int field or array element, so a version type that was
		/// never assigned reads as VERSION_TYPE_NORMAL.
		/// </summary>
		public const int VERSION_TYPE_NORMAL = 0;
		public const int VERSION_TYPE_SHAREWARE = 1;
		public const int VERSION_TYPE_ESD = 2;
		public const int VERSION_TYPE_OEM = 3;
		public const int VERSION_TYPE_BETA = 4;
		public const int VERSION_TYPE_BETA_NOSERV = 5;
		public const int VERSION_TYPE_SUBSCRIPTION = 6;
		public const int VERSION_TYPE_TRIAL = 7;
		public const int VERSION_TYPE_PROMO = 8;
		public const int VERSION_TYPE_PRO_SPONSORIZED = 9;
	}
}
