/*
 * Builds Google Analytics Measurement Protocol hits (event, screenview, pageview, transaction,
 * item, social and exception) and posts each one on its own thread. Every public tracking method
 * first checks the static Active flag. It then asks baseValues for a Hashtable of shared
 * parameters, adds its own hit fields and hands the table to postData. baseValues also refreshes
 * googleURL, the endpoint that postData reads later, so it must run before postData for each hit.
 * postData loads the proxy settings once through LoadProxyData, posts the URL-encoded body, and
 * keeps a GoogleTrackerPendings store of bodies whose delivery failed. After a later successful
 * post it replays one stored body, holding syncLock while it does so.
 */
using ConsoleCommonGlobalModels.Utils;
using Microsoft.VisualStudio.OLE.Interop;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using LoggerArea = BridaRex.Utils.Logger.Areas;


namespace BridaRex.Utils
{
    class GoogleTracker
    {
        /// <summary>
        /// Held around the pick, send and remove sequence on the pending store, so concurrent
        /// posting threads do not work on the same pending item at once.
        /// </summary>
        private static readonly object syncLock = new Object();

        /// <summary>
        /// Starts empty and is overwritten by every baseValues call from the URL_GOOGLE_ANALYTICS
        /// product URL; postData posts here, so its value is whatever the most recent baseValues
        /// call set.
        /// </summary>
        private static string googleURL = "";
        /// <summary>
        /// Sent as the "v" protocol version parameter at the start of every hit.
        /// </summary>
        private static string googleVersion = "1";
        /// <summary>
        /// Refreshed from the AnalyticsId product property in baseValues; the hits send the machine
        /// ID as "cid", not this value.
        /// </summary>
        private static string googleClientID = "";
        /// <summary>
        /// Sent as the application name "an" on every hit.
        /// </summary>
        public static readonly string DEFAULT_APPNAME = "PANDA_CONSOLE";
        /// <summary>
        /// Checked at the start of every tracking method. It is set during type initialization to
        /// the inverse of Logger.IsEnabled(), so tracking starts off when logging is enabled. It is
        /// public and writable, so other code can switch tracking on or off at run time.
        /// </summary>
        public static Boolean Active = !Logger.IsEnabled();
        /// <summary>
        /// Hostname, page and title values meant for the trackPage parameters.
        /// </summary>
        public static readonly string PAGE_HOSTNAME_HOME = "HOME";
        public static readonly string PAGE_LICENSE_WIZARD = "LICENSE_WIZARD";
        public static readonly string PAGE_PAGE_CONFIG = "CONFIG";
        public static readonly string PAGE_PAGE_DASHBOARDS = "DASHBOARDS";
        #region TAGS
        /// <summary>
        /// Category names, sent as the event category "ec" by trackEvent.
        /// </summary>
        public static readonly string EVENT_CATEGORY_LICENSE = "LICENSE";
        public static readonly string EVENT_CATEGORY_LOADED_SCAN = "SCAN";

        public static readonly string EVENT_CATEGORY_REPORTS = "REPORTS";
        public static readonly string EVENT_CATEGORY_TUNEUP = "TUNEUP";

        public static readonly string EVENT_CATEGORY_LOADED = "LOADS";
        public static readonly string EVENT_CATEGORY_ACTIONS = "ACTIONS";
        public static readonly string EVENT_CATEGORY_INSTALL = "INSTALL";
        public static readonly string EVENT_CATEGORY_UNINSTALL = "UNINSTALL";
        public static readonly string EVENT_CATEGORY_ACTIVITY = "ACTIVITY";
        public static readonly string EVENT_CATEGORY_INAPP = "INAPP";
        public static readonly string EVENT_CATEGORY_MY_ACCOUNT = "MY_ACCOUNT";
        public static readonly string EVENT_CATEGORY_ALIVE = "ALIVE";
        public static readonly string EVENT_CATEGORY_OPTIMUS_ENABLED = "OPTIMUS_ENABLED";
        public static readonly string EVENT_CATEGORY_COMPUTER_TYPE = "COMPUTER_TYPE";
        public static readonly string EVENT_CATEGORY_HARDWARE_ACELERATION = "HARDWARE_ACELERATION";
        public static readonly string EVENT_CATEGORY_WIN_FULL_VER = "WIN_FULL_VER";
        public static readonly string EVENT_CATEGORY_NET_FRAMEWORK = "NET_FRAMEWORK";
        public static readonly string EVENT_CATEGORY_AV_DEFAULT_IN_SYSTEM = "AV_DEFAULT_IN_SYSTEM";
        public static readonly string EVENT_CATEGORY_DSA = "DSA";
        public static readonly string EVENT_CATEGORY_NEWS = "NEWS";
        public static readonly string EVENT_CATEGORY_NOTIFICATION_CENTER = "NOTIFICATION_CENTER";
        public static readonly string EVENT_CATEGORY_VPN = "VPN";
        public static readonly string EVENT_CATEGORY_PAS_LOGIN = "PAS_LOGIN";
        public static readonly string EVENT_CATEGORY_PAS_REFRESH = "PAS_REFRESH";
        #endregion

        #region VPN_AND_PAS_ACTIONS
        //VPN Events (activate and deactivate get "_FROM_<source>" appended)
        public static readonly string EVENT_ACTIONS_EVENT_CATEGORY_VPN_ACTIVATE = "ACTIVATE";
        /// <summary>
        /// Only the category keeps these actions apart from same-named actions in other categories.
        /// </summary>
        public static readonly string EVENT_ACTIONS_EVENT_CATEGORY_VPN_DEACTIVATE = "DEACTIVATE";
        public static readonly string EVENT_ACTIONS_EVENT_CATEGORY_VPN_ERRORS = "ERRORS";
        public static readonly string EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED = "TIME_NEEDED_TO_CHANGE_TO_UNLIMITED";
        public static readonly string EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_TOO_MUCH = "TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_TOO_MUCH";
        public static readonly string EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_EXCEPTION = "TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_EXCEPTION";

        //PAS (authorization server) Events; the HTTP error and exception labels get the status or HRESULT appended
        public static readonly string EVENT_ACTION_PAS_OK = "OK";
        public static readonly string EVENT_ACTION_PAS_ERROR = "ERROR";
        /// <summary>
        /// With a status appended, HTTP_ERROR_ plus 503 gives the action "HTTP_ERROR_503";
        /// EXCEPTION_ works the same way with an HRESULT.
        /// </summary>
        public static readonly string EVENT_ACTION_PAS_HTTP_ERROR = "HTTP_ERROR_";
        public static readonly string EVENT_ACTION_PAS_EXCEPTION = "EXCEPTION_";
        public static readonly string EVENT_ACTION_PAS_REFRESH_INVALID_SCOPES = "INVALID_SCOPES";
        public static readonly string EVENT_ACTION_PAS_REFRESH_INVALID_TOKEN = "INVALID_TOKEN";
        public static readonly string EVENT_ACTION_PAS_REFRESH_TOKEN_LIFE_REMAINING = "TOKEN_LIFE_REMAINING";
        #endregion

        #region ACTIONS_TYPES
        //LICENSE Events
        public static readonly string EVENT_ACTIONS_ACTIVATION_BEGIN = "ACTIVATION_BEGIN";
        /// <summary>
        /// The INAPP group reuses the string ACTIVATION_BEGIN, so reports can tell the two apart
        /// only by the LICENSE or INAPP category.
        /// </summary>
        public static readonly string EVENT_ACTIONS_ACTIVATION_OK = "ACTIVATION_OK";
        public static readonly string EVENT_ACTIONS_ACTIVATION_ERROR = "ACTIVATION_ERROR";

        //MY_ACCOUNT Events
        public static readonly string EVENT_ACTIONS_MY_ACCOUNT_ERROR = "MY_ACCOUNT_ERROR";
        public static readonly string EVENT_ACTIONS_MY_ACCOUNT_MAX_CHECK_TRIES_RAISED = "MAX_CHECK_TRIES_RAISED";

        //LOAD Events
        public static readonly string EVENT_ACTIONS_LOADED_FIRST_LAUNCH = "FIRST_LAUNCH";
        /// <summary>
        /// Same text as PAGE_HOSTNAME_HOME, but this one is used as an action value, not a
        /// hostname.
        /// </summary>
        public static readonly string EVENT_ACTIONS_LOADED_HOME = "HOME";
        public static readonly string EVENT_ACTIONS_LOADED_ALERTS = "ALERTS";
        public static readonly string EVENT_ACTIONS_LOADED_USB_BOOT = "USB_BOOT";
        public static readonly string EVENT_ACTIONS_LOADED_QUARANTINE = "QUARANTINE";
        public static readonly string EVENT_ACTIONS_LOADED_PROXY_CONFIG = "PROXY_CONFIG";
        public static readonly string EVENT_ACTIONS_LOADED_SECURIZATION = "SECURIZATION";
        public static readonly string EVENT_ACTIONS_LOADED_SECURIZATION_WITH_ACTION = "SECURIZATION_WITH_ACTION";
        public static readonly string EVENT_ACTIONS_LOADED_AUDITORIES = "AUDITORIES";
        public static readonly string EVENT_ACTIONS_LOADED_TUNEUP_PROG_MGR = "TUNEUP_PROG_MGR";
        public static readonly string EVENT_ACTIONS_LOADED_TUNEUP_CLEAN = "TUNEUP_CLEAN";
        public static readonly string EVENT_ACTIONS_LOADED_DSA_WIZARD = "DSA_WIZARD";

        //ACTIONS Events
        public static readonly string EVENT_ACTIONS_ACTIONS_ACTION = "ACTION";
        public static readonly string EVENT_ACTIONS_ACTIONS_LAUNCH_URL = "LAUNCH_URL";

        //GENERIC MODULE
        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_TUNEUP = "TUNEUP";
        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_BOOT_MANAGER = "BOOT_MANAGER";
        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_PROCMON = "PROCMON";
        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_PARENT_CTRL = "PARENTAL_CONTROL";
        public static readonly string EVENT_ACTIONS_GENERIC_INIT = "INIT";
        public static readonly string EVENT_ACTIONS_GENERIC_FINISH = "FINISH";
        public static readonly string EVENT_ACTIONS_GENERIC_LOAD = "LOAD";
        /// <summary>
        /// CANCEL is also the DSA cancel action; the category sent with it tells the two apart.
        /// </summary>
        public static readonly string EVENT_ACTIONS_GENERIC_CANCEL = "CANCEL";
        public static readonly string EVENT_ACTIONS_GENERIC_CLOSE = "CLOSE";

        /// <summary>
        /// Action values for user clicks and scan launches, meant for the ACTIVITY category.
        /// </summary>
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_LOGO = "PUSH_LOGO";
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_COUNTERS = "PUSH_COUNTERS";
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_UPGRADE_TO_PRO = "PUSH_UPGRADE_TO_PRO";
        public static readonly string EVENT_ACTIONS_ACTIVITY_LAUNCH_SCAN_FROM_PANEL_AV = "LAUNCH_SCAN_FROM_PANEL_AV";
        public static readonly string EVENT_ACTIONS_ACTIVITY_LAUNCH_SCAN_FROM_DASHBOARD_AV = "LAUNCH_SCAN_FROM_DASHBOARD_AV";
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_SCROLL_TO_TOP = "PUSH_SCROLL_TO_TOP";
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_USER_ICON = "PUSH_USER_ICON";
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_HOME_BELL_ICON = "PUSH_HOME_BELL_ICON";
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_HOME_NEWS_ICON = "PUSH_HOME_NEWS_ICON";

        //INAPP Events
        public static readonly string EVENT_ACTIONS_INAPP_LOAD_BROWSER = "LOAD_BROWSER";
        /// <summary>
        /// The INAPP_TYPE values near the end of this group are bare type names, while the LAUNCH
        /// values carry an INAPP_ prefix.
        /// </summary>
        public static readonly string EVENT_ACTIONS_INAPP_LOAD_BROWSER_COMPLETED = "LOAD_BROWSER_COMPLETED";
        public static readonly string EVENT_ACTIONS_INAPP_ACTIVATION_BEGIN = "ACTIVATION_BEGIN";
        public static readonly string EVENT_ACTIONS_INAPP_ACTIVATION_END_OK = "ACTIVATION_END_OK";
        public static readonly string EVENT_ACTIONS_INAPP_ACTIVATION_END_ERROR = "ACTIVATION_END_ERROR";
        public static readonly string EVENT_ACTIONS_INAPP_LAUNCH_SHOP = "INAPP_LAUNCH_SHOP";
        public static readonly string EVENT_ACTIONS_INAPP_LAUNCH_UPSELLING = "INAPP_LAUNCH_UPSELLING";
        public static readonly string EVENT_ACTIONS_INAPP_LAUNCH_CONSOLE = "INAPP_LAUNCH_CONSOLE";
        public static readonly string EVENT_ACTIONS_INAPP_TYPE_UPSELLING = "UPSELLING";
        public static readonly string EVENT_ACTIONS_INAPP_TYPE_SHOP = "SHOP";

        // OPTIMUS EVENT [ CATEGORY - ACTION - LABEL]
        public static readonly string EVENT_ACTIONS_NVIDIA_OPTIMUS_ENABLED = "TRUE";
        public static readonly string EVENT_ACTIONS_NVIDIA_OPTIMUS_DISABLED = "FALSE";

        // COMPUTER TYPE
        public static readonly string EVENT_ACTIONS_CATEGORY_COMPUTER_TYPE_LAPTOP = "LAPTOP";
        /// <summary>
        /// Pairs with LAPTOP as the action value of the COMPUTER_TYPE category.
        /// </summary>
        public static readonly string EVENT_ACTIONS_CATEGORY_COMPUTER_TYPE_DESKTOP = "DESKTOP";

        // HARWARE ACELERATION
        public static readonly string EVENT_ACTIONS_HARDWARE_ACELERATION_ENABLED = "TRUE";
        public static readonly string EVENT_ACTIONS_HARDWARE_ACELERATION_DISABLED = "FALSE";

        // DSA
        public static readonly string EVENT_ACTIONS_CATEGORY_DSA_PUSH_LINK = "PUSH_LINK";
        /// <summary>
        /// Action values for the DSA category; CANCEL here has the same text as the generic CANCEL.
        /// </summary>
        public static readonly string EVENT_ACTIONS_CATEGORY_DSA_ACCEPT = "ACCEPT";
        public static readonly string EVENT_ACTIONS_CATEGORY_DSA_CANCEL = "CANCEL";

        // NEWS [CATEGORY - ACTION - LABEL]
        public static readonly string EVENT_ACTIONS_CATEGORY_NEWS_LAUNCHED_FROM_DASHBOARD = "LAUNCHED_FROM_DASHBOARD";
        /// <summary>
        /// These NEWS actions record where a news item was opened from.
        /// </summary>
        public static readonly string EVENT_ACTIONS_CATEGORY_NEWS_LAUNCHED_FROM_NOTIFICATION = "LAUNCHED_FROM_NOTIFICATION";
        public static readonly string EVENT_ACTIONS_CATEGORY_NEWS_LAUNCHED_FROM_ALERT = "LAUNCHED_FROM_ALERT";

        // NOTIFICATION CENTER
        public static readonly string EVENT_ACTIONS_CATEGORY_NOTIFICATION_CENTER_ACTIVATE_PROTECTION = "ACTIVATE_PROTECTION";
        /// <summary>
        /// Action values for the NOTIFICATION_CENTER category, one per button or link the user can
        /// press.
        /// </summary>
        public static readonly string EVENT_ACTIONS_CATEGORY_NOTIFICATION_CENTER_RESTART_PC = "RESTART_PC";
        public static readonly string EVENT_ACTIONS_CATEGORY_NOTIFICATION_CENTER_SHOW_MY_ACCOUNT = "SHOW_MY_ACCOUNT";
        public static readonly string EVENT_ACTIONS_CATEGORY_NOTIFICATION_CENTER_LAUNCH_NEW_URL = "LAUNCH_NEW_URL";
        public static readonly string EVENT_ACTIONS_CATEGORY_NOTIFICATION_CENTER_LAUNCH_DSA = "LAUNCH_DSA";
        public static readonly string EVENT_ACTIONS_CATEGORY_NOTIFICATION_CENTER_DISCARD = "DISCARD";
        public static readonly string EVENT_ACTIONS_CATEGORY_NOTIFICATION_CENTER_LAUNCH_TUNEUP = "LAUNCH_TUNEUP";


        #endregion

        /// <summary>
        /// Builds an event hit with t=event, ec and ea. The label "el" and value "ev" are added
        /// only when they are non-empty. For example, trackEvent(id, "LICENSE", "ACTIVATION_OK",
        /// "", null) sends neither el nor ev. When Active is false nothing is built or sent.
        /// </summary>
        public static void trackEvent(string trackingID, string category, string action, string label = null, string value = null)
        {
            if (Active)
            {
                Hashtable values = baseValues(trackingID);
                // baseValues returns a table even when it fails partway, so this check passes and
                // the hit can go out with only some of the shared fields.
                if (values != null)
                {
                    // Hashtable.Add throws on a duplicate key, so a hit field must never use a key
                    // that baseValues has already added (such as v, tid, cid, cd1 to cd6 or sr).
                    values.Add("t", "event");
                    values.Add("ec", category);
                    values.Add("ea", action);
                    if (label != null && label.Length > 0)
                    {
                        values.Add("el", label);
                    }
                    if (value != null && value.Length > 0)
                    {
                        values.Add("ev", value);
                    }
                    postData(values);
                }
            }

        }

        /// <summary>
        /// Joins the non-empty parts with underscores into one screen name, then sends it through
        /// the two-argument overload. For example, ("HOME", "ALERTS", null) becomes "HOME_ALERTS"
        /// and ("HOME", "", "X") becomes "HOME_X". A null or empty main part is kept as the start
        /// of the name.
        /// </summary>
        public static void trackScreenVisit(string trackingID, string mainScreenName, string secondaryScreenName, string thirdScreenName)
        {
            if (Active)
            {
                string screenName = mainScreenName;

                if (secondaryScreenName != null && secondaryScreenName.Length > 0)
                {
                    screenName += "_" + secondaryScreenName;
                }
                if (thirdScreenName != null && thirdScreenName.Length > 0)
                {
                    screenName += "_" + thirdScreenName;
                }

                trackScreenVisit(trackingID, screenName);
            }

        }

        /// <summary>
        /// Sends a screenview hit; the screen name goes under the "cd" parameter.
        /// </summary>
        public static void trackScreenVisit(string trackingID, string screenName)
        {
            if (Active)
            {
                Hashtable values = baseValues(trackingID);
                if (values != null)
                {
                    values.Add("t", "screenview");
                    values.Add("cd", screenName);
                    postData(values);
                }
            }

        }

        /// <summary>
        /// Sends a pageview hit with hostname "dh", path "dp" and title "dt", passed through
        /// unchanged; postData skips any of them that is null.
        /// </summary>
        public static void trackPage(string trackingID, string hostname, string page, string title)
        {
            if (Active)
            {
                Hashtable values = baseValues(trackingID);
                if (values != null)
                {
                    values.Add("t", "pageview");
                    values.Add("dh", hostname);
                    values.Add("dp", page);
                    values.Add("dt", title);
                    postData(values);
                }
            }

        }

        /// <summary>
        /// Sends a transaction hit. Revenue, shipping and tax are strings passed through as given,
        /// so the caller decides their number format. An item hit with the same id in "ti" belongs
        /// to this transaction.
        /// </summary>
        public static void ecommerceTransaction(string trackingID, string id, string affiliation, string revenue, string shipping, string tax, string currency)
        {
            if (Active)
            {
                Hashtable values = baseValues(trackingID);
                if (values != null)
                {
                    values.Add("t", "transaction");
                    values.Add("ti", id);
                    values.Add("ta", affiliation);
                    values.Add("tr", revenue);
                    values.Add("ts", shipping);
                    values.Add("tt", tax);
                    values.Add("cu", currency);
                    postData(values);
                }
            }
        }

        /// <summary>
        /// Sends an item hit. "ti" must match the id of the transaction it belongs to; price and
        /// quantity are strings passed through unchanged.
        /// </summary>
        public static void ecommerceItem(string trackingID, string id, string name, string price, string quantity, string code, string category, string currency)
        {
            if (Active)
            {
                Hashtable values = baseValues(trackingID);
                if (values != null)
                {
                    values.Add("t", "item");
                    values.Add("ti", id);
                    values.Add("in", name);
                    values.Add("ip", price);
                    values.Add("iq", quantity);
                    values.Add("ic", code);
                    values.Add("iv", category);
                    values.Add("cu", currency);
                    postData(values);
                }
            }
        }

        /// <summary>
        /// Sends a social hit with action "sa", network "sn" and target "st".
        /// </summary>
        public static void trackSocial(string trackingID, string action, string network, string target)
        {
            if (Active)
            {
                Hashtable values = baseValues(trackingID);
                if (values != null)
                {
                    values.Add("t", "social");
                    values.Add("sa", action);
                    values.Add("sn", network);
                    values.Add("st", target);
                    postData(values);
                }
            }

        }

        /// <summary>
        /// Sends an exception hit with the description in "exd" and "exf" set to "1" for fatal and
        /// "0" otherwise. Unlike the other methods it skips the null check on the base table.
        /// </summary>
        public static void trackException(string trackingID, string description, bool fatal)
        {
            if (Active)
            {
                Hashtable values = baseValues(trackingID);
                values.Add("t", "exception");
                values.Add("exd", description);
                values.Add("exf", (fatal ? "1" : "0"));
                postData(values);
            }
        }

        /// <summary>
        /// Builds a one-line summary of product version type, custom id, license ids, OS version
        /// and days in use, each with a short prefix, for example "V-… C-… L-… OS-10.0.19045.0
        /// UD-…". The OS part is Environment.OSVersion.Version in its default text form.
        /// </summary>
        public static string GetCriticalInfoToMasiveAnalytics()
        {
          return "V-"+ GlobalDataModel.Instance.ProductInfoData.ProductVersionType + " C-"+ GlobalDataModel.Instance.ProductInfoData.CustomID+" L-"+ GlobalDataModel.Instance.LicenseData.GroupedData.ProductLicenseIdListAsString + " OS-"+ Environment.OSVersion.Version + " UD-"+ GlobalDataModel.Instance.ProductInfoData.UsingDays;
        }

        /************************
         * PRIVATE METHODS      *
         ************************/
        private static Hashtable baseValues(string trackingID)
        {
            // Builds the parameters shared by every hit and refreshes googleClientID and googleURL
            // as a side effect. "v" is added before the try block, so it is present even when
            // every later step fails. Any exception is logged and swallowed, and the table built
            // so far is returned, so callers get a partial table rather than an error.
            Hashtable values = new Hashtable();
            values.Add("v", googleVersion);

            try
            {
                // A null or empty tracking id is replaced by a fixed placeholder id, and a verbose
                // trace records that this happened.
                if (trackingID != null && trackingID.Length > 0)
                {
                    values.Add("tid", trackingID);
                }
                else
                {
                    Logger.GetLogger().TraceMessage(LoggerArea.GENERIC_AREA, Logger.LogLevel.Verbose, "baseValues() -> Error getting track id. Using unknow property container", new object[] { });
                    values.Add("tid", "UA-00000000-0");
                }
                // "uid" is added only for a non-empty machine ID, yet "cid" and "cd1" below take
                // the same value unconditionally; if it is null, postData leaves those keys out of
                // the body.
                if (GlobalDataModel.Instance.ProductInfoData.MachineID != null && GlobalDataModel.Instance.ProductInfoData.MachineID.Length > 0)
                {
                    values.Add("uid", GlobalDataModel.Instance.ProductInfoData.MachineID);
                }
                values.Add("ul", GlobalDataModel.Instance.LangData.LangId);
                values.Add("av", GlobalDataModel.Instance.ProductInfoData.ProductVersion);
                values.Add("an", DEFAULT_APPNAME);

                // If either lookup throws, the remaining fields are skipped and googleURL keeps
                // its previous value, which is empty until one call succeeds.
                googleClientID = GlobalDataModel.Instance.ProductInfoData.ProductProperties["AnalyticsId"].ToString();
                googleURL = GlobalDataModel.Instance.ProductInfoData.ProductURLs["URL_GOOGLE_ANALYTICS"];

                //  Static Values for all products                            
                values.Add("cid", GlobalDataModel.Instance.ProductInfoData.MachineID);
                values.Add("geoid", GlobalDataModel.Instance.ProductInfoData.Country);

                ///  CUSTOM DIMENSIONS
                values.Add("cd1", GlobalDataModel.Instance.ProductInfoData.MachineID);
                values.Add("cd2", GlobalDataModel.Instance.ProductInfoData.ProductID);
                values.Add("cd3", GlobalDataModel.Instance.ProductInfoData.ProductVersionType);
                values.Add("cd4", GlobalDataModel.Instance.ProductInfoData.CustomID);
                values.Add("cd5", GlobalDataModel.Instance.ProductInfoData.Country);
                values.Add("cd6", GlobalDataModel.Instance.LicenseData.GroupedData.ProductLicenseIdListAsString);
                // Screen resolution of the primary display as width x height, so a 1920 by 1080
                // screen gives sr=1920x1080.
                int width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                values.Add("sr", width + "x" + height);

            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Error, "IMPORTANT ERROR: Error getting analytics ids", new object[] { });
            }

            return values;
        }

        /// <summary>
        /// Returns true as soon as the thread starts, so the result says nothing about delivery.
        /// Each call creates a new Thread; a new Thread is a foreground thread by default, so a
        /// post still running can keep the process alive at exit. The body is posted once, and on
        /// success one stored body is replayed. A WebException stores this body for later; any
        /// other failure is only logged.
        /// </summary>
        private static Boolean postData(Hashtable values)
        {
            Thread thr = new Thread(new ThreadStart(delegate
            {
                string post_data = "";
                try
                {

                    // Hashtable order is unspecified, so the order of keys in the body can change.
                    // Each value is URL-encoded, and {t: "event", ec: "LICENSE"} becomes
                    // "t=event&ec=LICENSE" in some order. A null value is skipped, but the "&" for
                    // its position has already been written.
                    foreach (string key in values.Keys)
                    {
                        if (post_data != "") post_data += "&";
                        if (values[key] != null)
                        {
                            post_data += key + "=" + System.Net.WebUtility.UrlEncode(values[key].ToString());
                        }

                    }

                    // Runs on the posting thread; after the first call the cached proxy fields are
                    // reused.
                    LoadProxyData();

                    using (var client = new WebClientEx())
                    {

                        WebProxy proxy = null;
                        if (proxyServer != null && proxyServer.Length > 0)
                        {
                            proxy = new WebProxy();
                            if (proxyPort != null && proxyPort.Length > 0)
                            {
                                if (proxyServer.Contains("http:") || proxyServer.Contains("https:"))
                                {
                                    proxy.Address = new Uri(proxyServer + ":" + proxyPort);
                                }
                                else
                                {
                                    proxy.Address = new Uri("http://" + proxyServer + ":" + proxyPort);
                                }

                            }
                            else
                            {

                                proxy.Address = new Uri(proxyServer);

                            }
                            // Credentials are set whenever a proxy is used, even if user and
                            // password are empty strings.
                            proxy.Credentials = new NetworkCredential(proxyUser, proxyPass);
                            proxy.UseDefaultCredentials = false;
                            proxy.BypassProxyOnLocal = false;
                        }
                        
                        if (proxy != null)
                        {
                            client.Proxy = proxy;
                        }
                        // The placeholders are filled as follows: {0}.{1} is the OS major.minor
                        // version, {2}.{3} the CLR major.minor version, {4} the current culture
                        // name and {5} the browser version from OSUtils. This gives, for example,
                        // "Mozilla/5.0 (compatible; MSIE 11.0; Windows NT 10.0; .NET CLR 4.0;
                        // en-US)".
                        client.Headers.Add("user-agent", string.Format("Mozilla/5.0 (compatible; MSIE {5}.0; Windows NT {0}.{1}; .NET CLR {2}.{3}; {4})", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor, Environment.Version.Major, Environment.Version.Minor, CultureInfo.CurrentCulture, OSUtils.GetBrowserVersion() ));
                        // WebClient throws a WebException when the request fails or the server
                        // answers with an error status; such failures go to the catch that stores
                        // the body. StatusCode is the value WebClientEx reports for the last
                        // request.
                        client.UploadString(googleURL, "POST", post_data);
                        if (client.StatusCode == HttpStatusCode.OK)
                        {

                            // Each successful post replays at most one stored body, so a backlog
                            // drains one item per new hit. The stored Url text is a form body and
                            // is posted to googleURL like a fresh hit.
                            GoogleTrackerPendings instance = GoogleTrackerPendings.Instance();
                            GoogleTrackerPendingsItem currentItem = null;
                            try
                            {
                                lock (syncLock)
                                {
                                    currentItem = instance.GetPendingItem();
                                    if (currentItem != null)
                                    {
                                        if (currentItem.Url != null)
                                        {
                                            client.UploadString(googleURL, "POST", currentItem.Url);
                                            Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "There is pendind tracks. Send one. Url to send:{0}", new object[] { currentItem.Url });
                                            if (client.StatusCode == HttpStatusCode.OK)
                                            {
                                                Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Pending track send OK. Url sended:{0}", new object[] { currentItem.Url });
                                                // The item is removed and the store saved only on an
                                                // OK status; otherwise it stays in the store for a
                                                // later try.
                                                instance.Remove(currentItem);
                                                instance.Save();
                                            }


                                        }
                                        else
                                        {
                                            // An item with a null Url can never be sent, so it is
                                            // removed instead of being retried.
                                            Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Url params empty. Remove it", new object[] { });
                                            instance.Remove(currentItem);
                                            instance.Save();
                                        }
                                    }
                                }
                             
                            }
                            catch (Exception ee)
                            {
                                // Replay failures, WebExceptions included, are caught here and do
                                // not reach the outer catch that stores bodies. The item is passed
                                // back to the store with Add(item) and the store is saved.
                                if (currentItem != null)
                                {
                                    Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Exception sending by second try. Increment counter to avoid excesive sends. Url to increment:{0}", new object[] { currentItem.Url });
                                    instance.Add(currentItem);
                                    instance.Save();
                                }                               
                            }


                        }
                        else
                        {
                            // A non-OK status without an exception is only logged; the hit is not
                            // stored for a retry.
                            Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Error {0} posting to analytics", new object[] { client.StatusCode.ToString() });
                        }
                    }
                }
                catch (WebException e)
                {
                    // The failed body is stored for a retry. Before storing, every occurrence of
                    // the raw tid text in the encoded body is replaced with the
                    // AnalyticsConnectionRetriesProperty value. If that property is not a string,
                    // the "as" cast gives null, and String.Replace with a null new value removes
                    // the tid text entirely. The body is stored only if it is non-empty and the
                    // tid is not the literal text "null".
                    Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Connection exception posting to analytics. {0}", new object[] { e.ToString() });
                    GoogleTrackerPendings instance = GoogleTrackerPendings.Instance();
                    Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Replace tid {0} by {1}", new object[] { values["tid"].ToString(),GlobalDataModel.Instance.ProductInfoData.ProductProperties["AnalyticsConnectionRetriesProperty"] as string });
                    string url = post_data.Replace(values["tid"].ToString(), GlobalDataModel.Instance.ProductInfoData.ProductProperties["AnalyticsConnectionRetriesProperty"] as string);
                    if (url != null && url.Length > 0 && values["tid"] != null && values["tid"].ToString()!="null")
                    {
                        Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Caching url to do after. Url:{0}", new object[] { url });
                        instance.Add(url);
                        instance.Save();
                    }
                   
                }
                catch (Exception e)
                {
                   // Any other failure, including a bad proxy URI, is logged, and the hit is
                   // dropped without being stored.
                   Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Exception posting to analytics. {0}", new object[] { e.ToString() });
                }

            }));
            // One thread per hit; nothing waits for it or limits how many run at once.
            thr.Start();


            return true;
        }

        /// <summary>
        /// Proxy settings are cached for the life of the process; empty strings mean no proxy is
        /// used and postData connects directly.
        /// </summary>
        private static Boolean proxyLoaded = false;
        private static string proxyServer = "";
        private static string proxyPort = "";
        private static string proxyUser = "";
        private static string proxyPass = "";
        /// <summary>
        /// Reads the proxy server, port, user and password from the PSCCGUIUtils.Proxy object
        /// obtained through NDKProxy, with each read wrapped in COMUtils.CallMethod. If the object
        /// or its config map is missing, the fields keep their empty defaults. Any exception is
        /// logged at verbose level and swallowed.
        /// </summary>
        private static void LoadProxyData()
        {
            if (proxyLoaded == false)
            {
                try
                {
                    NDKProxy proxyObject = NDKProxy.getInstance("BridaRex.dat");
                    ICCGUIProxy psCCGUIProxyFromAPI = proxyObject.getObject("PSCCGUIUtils.Proxy") as ICCGUIProxy;
                    if (psCCGUIProxyFromAPI != null)
                    {
                        INDKStringMap proxyConfig = null;
                        COMUtils.CallMethod(() =>
                        {
                            proxyConfig = psCCGUIProxyFromAPI.GetProxyConfig() as INDKStringMap;
                        }, false);
                       
                        if (proxyConfig != null)
                        {
                            COMUtils.CallMethod(() =>
                            {
                                proxyServer = (Convert.ToString(proxyConfig.GetElement("_prxSrvr")));
                            }, false);
                           
                            COMUtils.CallMethod(() =>
                            {
                                proxyPort = (Convert.ToString(proxyConfig.GetElement("_prxPort")));
                            }, false);
                           
                            COMUtils.CallMethod(() =>
                            {
                                proxyUser = (Convert.ToString(proxyConfig.GetElement("_prxUser")));
                            }, false);
                            COMUtils.CallMethod(() =>
                            {
                                proxyPass = (Convert.ToString(proxyConfig.GetElement("_prxPass")));
                            }, false);

                            // Turns a null port into "", so the length check in postData does not
                            // have to handle null.
                            if (String.IsNullOrEmpty(proxyPort))
                            {
                                proxyPort = "";
                            }
                        }
              
                   }
                }
                catch (System.Exception e)
                {
                  Logger.GetLogger().TraceMessage(LoggerArea.GOOGLE_TRACKER, Logger.LogLevel.Verbose, "Error loading proxy", new object[] { e.ToString() });
                }

            }
            // Set outside the if and the try, so a failed load is never retried and later posts go
            // out without a proxy.
            proxyLoaded = true;

        }
    }
}
