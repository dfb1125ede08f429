/*
 * Sends usage telemetry to Google Analytics through its Measurement Protocol, one HTTP POST per
 * hit. Each public track method first checks the static Active switch. It then gets a table of
 * common parameters from baseValues (protocol version, tracking id, machine and product
 * identifiers, language, screen size), adds the hit type and its own parameters, and passes the
 * table to postData. postData encodes the table as a form body on a new thread and posts it to the
 * URL that baseValues last read, through a proxy that LoadProxyData reads once per process.
 * Callers never wait on the network and never see a failure, because errors are only logged.
 */
using System;
using System.Linq;
using System.Net;
using System.Collections;
using System.Globalization;
using System.Threading;

namespace BridaRex.Utils
{
    /// <summary>
    /// Class to track tools based on Google Universal Analytics
    /// https://developers.google.com/analytics/devguides/collection/protocol/v1/reference
    /// </summary>
    class GoogleTracker
    {
        #region Fields
        /// <summary>
        /// Endpoint for every post. It starts empty and is overwritten on each baseValues call that
        /// reaches the URL lookup, so postData uses the value from the latest hit built.
        /// </summary>
        private static string googleURL = "";
        /// <summary>
        /// Sent as parameter v on every hit, before anything that can fail in baseValues.
        /// </summary>
        private static string googleVersion = "1";
        /// <summary>
        /// Refreshed from the product property AnalyticsId on each baseValues call. The client id
        /// actually sent as cid is the machine id instead.
        /// </summary>
        private static string googleClientID = "";
        /// <summary>
        /// Sent as the application name (an) on every hit that gets that far in baseValues.
        /// </summary>
        public static readonly string DEFAULT_APPNAME = "PANDA_CONSOLE";

        /// <summary>
        /// Master switch checked at the start of each public track method; when it is false, those
        /// methods build and send nothing. It is a plain static field, so a change affects every
        /// later call on any thread.
        /// </summary>
        public static Boolean Active = true;

        // Google page hostnames
        public static readonly string PAGE_HOSTNAME_HOME = "HOME";
        public static readonly string PAGE_LICENSE_WIZARD = "LICENSE_WIZARD";
        public static readonly string PAGE_PAGE_CONFIG = "CONFIG";
        public static readonly string PAGE_PAGE_DASHBOARDS = "DASHBOARDS";

        // Google Events Categories and Actions
        public static readonly string EVENT_CATEGORY_LICENSE = "LICENSE";
        public static readonly string EVENT_CATEGORY_LOADED_SCAN = "SCAN";
        public static readonly string EVENT_CATEGORY_REPORTS = "REPORTS";
        public static readonly string EVENT_CATEGORY_TUNEUP = "TUNEUP";
        public static readonly string EVENT_CATEGORY_LOADED = "LOADS";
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

        // Should be with ACTION_<now>
        public static readonly string EVENT_ACTIONS_ACTIVATION_BEGIN = "ACTIVATION_BEGIN";
        public static readonly string EVENT_ACTIONS_ACTIVATION_OK = "ACTIVATION_OK";
        public static readonly string EVENT_ACTIONS_ACTIVATION_ERROR = "ACTIVATION_ERROR";
        public static readonly string EVENT_ACTIONS_MY_ACCOUNT_ERROR = "MY_ACCOUNT_ERROR";
        

        public static readonly string EVENT_ACTIONS_LOADED_FIRST_LAUNCH = "FIRST_LAUNCH";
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

        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_TUNEUP = "TUNEUP";
        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_BOOT_MANAGER = "BOOT_MANAGER";
        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_PROCMON = "PROCMON";
        public static readonly string EVENT_ACTIONS_GENERIC_MODULE_PARENT_CTRL = "PARENTAL_CONTROL";
        public static readonly string EVENT_ACTIONS_GENERIC_INIT = "INIT";
        public static readonly string EVENT_ACTIONS_GENERIC_FINISH = "FINISH";
        public static readonly string EVENT_ACTIONS_GENERIC_LOAD = "LOAD";
        public static readonly string EVENT_ACTIONS_GENERIC_CANCEL = "CANCEL";
        public static readonly string EVENT_ACTIONS_GENERIC_CLOSE = "CLOSE";

        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_LOGO = "PUSH_LOGO";
        public static readonly string EVENT_ACTIONS_ACTIVITY_PUSH_UPGRADE_TO_PRO = "PUSH_UPGRADE_TO_PRO";

        public static readonly string EVENT_ACTIONS_INAPP_LOAD_BROWSER = "LOAD_BROWSER";
        public static readonly string EVENT_ACTIONS_INAPP_LOAD_BROWSER_COMPLETED = "LOAD_BROWSER_COMPLETED";
        public static readonly string EVENT_ACTIONS_INAPP_ACTIVATION_BEGIN = "ACTIVATION_BEGIN";
        public static readonly string EVENT_ACTIONS_INAPP_ACTIVATION_END_OK = "ACTIVATION_END_OK";
        public static readonly string EVENT_ACTIONS_INAPP_ACTIVATION_END_ERROR = "ACTIVATION_END_ERROR";
        public static readonly string EVENT_ACTIONS_INAPP_LAUNCH_SHOP = "INAPP_LAUNCH_SHOP";
        public static readonly string EVENT_ACTIONS_INAPP_LAUNCH_UPSELLING = "INAPP_LAUNCH_UPSELLING";

        public static readonly string EVENT_ACTIONS_INAPP_TYPE_UPSELLING = "UPSELLING";
        public static readonly string EVENT_ACTIONS_INAPP_TYPE_SHOP = "SHOP";

        /// <summary>
        /// Several groups share the same string values, such as TRUE and FALSE here and
        /// ACTIVATION_BEGIN in two groups, so only the accompanying category tells such events
        /// apart.
        /// </summary>
        public static readonly string EVENT_ACTIONS_NVIDIA_OPTIMUS_ENABLED = "TRUE";
        public static readonly string EVENT_ACTIONS_NVIDIA_OPTIMUS_DISABLED = "FALSE";

        public static readonly string EVENT_ACTIONS_CATEGORY_COMPUTER_TYPE_LAPTOP = "LAPTOP";
        public static readonly string EVENT_ACTIONS_CATEGORY_COMPUTER_TYPE_DESKTOP = "DESKTOP";

        public static readonly string EVENT_ACTIONS_HARDWARE_ACELERATION_ENABLED = "TRUE";
        public static readonly string EVENT_ACTIONS_HARDWARE_ACELERATION_DISABLED = "FALSE";

        /// <summary>
        /// Proxy settings cached by LoadProxyData. proxyLoaded becomes true after the first attempt
        /// whether or not it succeeded, so a failed read leaves these empty and no proxy is used
        /// for the rest of the process.
        /// </summary>
        private static bool proxyLoaded = false;
        private static string proxyServer = "";
        private static string proxyPort = "";
        private static string proxyUser = "";
        private static string proxyPass = "";
        #endregion
        #region Public Functions
        /// <summary>
        /// Track event
        /// </summary>
        /// <param name="category">Event category</param>
        /// <param name="action">Event action</param>
        /// <param name="label">Event label</param>
        /// <param name="value">Event value</param>
        public static void trackEvent(string trackingID, string category, string action, string label, string value)
        {
            // A null or empty label or value is left out of the hit instead of being sent as an
            // empty parameter. For example, trackEvent(id, "LICENSE", "ACTIVATION_OK", null, "")
            // posts t=event, ec=LICENSE and ea=ACTIVATION_OK plus the base values.
            if (Active)
            {
                Hashtable hashValues = baseValues(trackingID);
                if (hashValues != null)
                {
                    // Hashtable.Add throws on a repeated key, so hit-specific keys must not clash
                    // with any key baseValues has already added.
                    hashValues.Add("t", "event");
                    hashValues.Add("ec", category);
                    hashValues.Add("ea", action);
                    if (label != null && label.Length > 0)
                    {
                        hashValues.Add("el", label);
                    }
                    if (value != null && value.Length > 0)
                    {
                        hashValues.Add("ev", value);
                    }

                    postData(hashValues);
                }
            }
        }

        /// <summary>
        /// Track screeen visit
        /// </summary>
        /// <param name="mainScreenName">Name for the screen/section</param>
        /// <param name="secondaryScreenName">Name of the subsection</param>
        /// <param name="thirdScreenName">Name of the lower subsection</param>
        public static void trackScreenVisit(string trackingID, string mainScreenName, string secondaryScreenName, string thirdScreenName)
        {
            if (Active)
            {
                // Joins the non-empty parts with underscores: ("HOME", "ALERTS", null) gives
                // "HOME_ALERTS" and ("HOME", "", "X") gives "HOME_X". The main name is used as it
                // is, even when null or empty.
                string screenName = mainScreenName;
                if (secondaryScreenName != null && secondaryScreenName.Length > 0)
                {
                    screenName += "_" + secondaryScreenName;
                }
                if (thirdScreenName != null && thirdScreenName.Length > 0)
                {
                    screenName += "_" + thirdScreenName;
                }
                // Delegates to the two-argument overload, which checks Active again and sends the
                // joined name as cd.
                trackScreenVisit(trackingID, screenName);
            }
        }

        /// <summary>
        /// Track screeen visit
        /// </summary>
        /// <param name="screenName">Name of the screen</param>
        public static void trackScreenVisit(string trackingID, string screenName)
        {
            if (Active)
            {
                Hashtable hashValues = baseValues(trackingID);
                if (hashValues != null)
                {
                    hashValues.Add("t", "screenview");
                    // Here cd carries the screen name; the numbered custom dimensions cd1 to cd6
                    // come from baseValues.
                    hashValues.Add("cd", screenName);

                    postData(hashValues);
                }
            }
        }

        /// <summary>
        /// Track page view
        /// </summary>
        /// <param name="hostname">Page hostname</param>
        /// <param name="page">Page path</param>
        /// <param name="title">Page title</param>
        public static void trackPage(string trackingID, string hostname, string page, string title)
        {
            if (Active)
            {
                Hashtable hashValues = baseValues(trackingID);
                if (hashValues != null)
                {
                    // Hostname, page and title are added even when null or empty. When encoding,
                    // postData writes no key or value for an entry whose value is null.
                    hashValues.Add("t", "pageview");
                    hashValues.Add("dh", hostname);
                    hashValues.Add("dp", page);
                    hashValues.Add("dt", title);
                    postData(hashValues);
                }
            }
        }

        /// <summary>
        /// Amounts arrive as strings and are passed through without parsing, so the caller controls
        /// their format; for example, revenue "19.99" is sent as tr=19.99.
        /// </summary>
        public static void ecommerceTransaction(string trackingID, string id, string affiliation, string revenue, string shipping, string tax, string currency)
        {
            if(Active)
            {
                Hashtable hashValues = baseValues(trackingID);
                if (hashValues != null)
                {
                    hashValues.Add("t", "transaction");
                    hashValues.Add("ti", id);
                    hashValues.Add("ta", affiliation);
                    hashValues.Add("tr", revenue);
                    hashValues.Add("ts", shipping);
                    hashValues.Add("tt", tax);
                    hashValues.Add("cu", currency);
                    postData(hashValues);
                }
            }
        }

        /// <summary>
        /// An item is tied to a transaction only by passing the same id as ti. Nothing in this
        /// class keeps the two calls in step.
        /// </summary>
        public static void ecommerceItem(string trackingID, string id, string name, string price, string quantity, string code, string category, string currency)
        {
            if (Active)
            {
                Hashtable hashValues = baseValues(trackingID);
                if (hashValues != null)
                {
                    hashValues.Add("t", "item");
                    hashValues.Add("ti", id);
                    hashValues.Add("in", name);
                    hashValues.Add("ip", price);
                    hashValues.Add("iq", quantity);
                    hashValues.Add("ic", code);
                    hashValues.Add("iv", category);
                    hashValues.Add("cu", currency);
                    postData(hashValues);
                }
            }
        }

        /// <summary>
        /// Action, network and target are passed through unchanged as sa, sn and st.
        /// </summary>
        public static void trackSocial(string trackingID, string action, string network, string target)
        {
            if (Active)
            {
                Hashtable hashValues = baseValues(trackingID);
                if (hashValues != null)
                {
                    hashValues.Add("t", "social");
                    hashValues.Add("sa", action);
                    hashValues.Add("sn", network);
                    hashValues.Add("st", target);
                    postData(hashValues);
                }
            }
        }

        public static void trackException(string trackingID, string description, bool fatal)
        {
            if (Active)
            {
                // There is no null check on the table here. baseValues creates and returns a table
                // on every path, including when its lookups throw.
                Hashtable hashValues = baseValues(trackingID);
                hashValues.Add("t", "exception");
                hashValues.Add("exd", description);
                // The boolean is sent as 1 for fatal and 0 otherwise.
                hashValues.Add("exf", fatal ? "1" : "0");
                postData(hashValues);
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Builds the parameters common to every hit. The version is added before the try, so even
        /// a failed lookup yields a table with v. If any step inside the try throws, the error is
        /// logged and the table is returned holding only the keys added before the failure, while
        /// googleURL may keep its previous value.
        /// </summary>
        private static Hashtable baseValues(string trackingID)
        {
            Hashtable hashValues = new Hashtable();
            hashValues.Add("v", googleVersion);

            try
            {
                // A null or empty tracking id is replaced by a fixed fallback id after a verbose
                // log entry, so the hit is still sent.
                if (trackingID != null && trackingID.Length > 0)
                {
                    hashValues.Add("tid", trackingID);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Verbose, "baseValues() -> Error getting track id. Using unknow property container");
                    hashValues.Add("tid", "UA-00000000-0");
                }

                // uid is added only when a machine id exists, whereas cid and cd1 below take the
                // same machine id unconditionally.
                if (GlobalDataModel.Instance.ProductInfoData.MachineID != null && GlobalDataModel.Instance.ProductInfoData.MachineID.Length > 0)
                {
                    hashValues.Add("uid", GlobalDataModel.Instance.ProductInfoData.MachineID);
                }
                hashValues.Add("ul", GlobalDataModel.Instance.LangData.LangId);
                hashValues.Add("av", GlobalDataModel.Instance.ProductInfoData.ProductVersion);
                hashValues.Add("an", DEFAULT_APPNAME);

                // Both statics are refreshed on every hit; postData later reads googleURL on its
                // worker thread.
                googleClientID = GlobalDataModel.Instance.ProductInfoData.ProductProperties["AnalyticsId"].ToString();
                googleURL = GlobalDataModel.Instance.ProductInfoData.ProductURLs["URL_GOOGLE_ANALYTICS"];

                hashValues.Add("cid", GlobalDataModel.Instance.ProductInfoData.MachineID);
                hashValues.Add("geoid", GlobalDataModel.Instance.ProductInfoData.Country);
                hashValues.Add("cd1", GlobalDataModel.Instance.ProductInfoData.MachineID);
                hashValues.Add("cd2", GlobalDataModel.Instance.ProductInfoData.ProductID);
                hashValues.Add("cd3", GlobalDataModel.Instance.ProductInfoData.ProductVersionType);
                hashValues.Add("cd4", GlobalDataModel.Instance.ProductInfoData.CustomID);
                hashValues.Add("cd5", GlobalDataModel.Instance.ProductInfoData.Country);

                // cd6 takes the license ids as the single string that the license data supplies.
                hashValues.Add("cd6", GlobalDataModel.Instance.LicenseData.GroupedData.ProductLicenseIdListAsString);
                // Screen resolution comes from the primary screen's bounds; for example, a width
                // of 1920 and a height of 1080 become sr=1920x1080.
                string screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString();
                string screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
                hashValues.Add("sr", screenWidth + "x" + screenHeight);
            }
            catch (Exception)
            {
                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "IMPORTANT ERROR: Error getting analytics ids");
            }

            return hashValues;
        }

        /// <summary>
        /// Starts a new thread per hit and returns true at once, so the result never shows whether
        /// the post succeeded. The thread is created with default settings, which makes it a
        /// foreground thread.
        /// </summary>
        private static bool postData(Hashtable values)
        {
            Thread trackThread = new Thread(delegate()
            {
                try
                {
                    string postData = "";
                    // Builds a body of key=value pairs joined by &, escaping each value with
                    // Uri.EscapeDataString while writing keys as they are. Parameter order follows
                    // Hashtable enumeration, not the order of the Add calls.
                    foreach (object key in values.Keys)
                    {
                        if (postData != "")
                        {
                            postData += "&";
                        }

                        if (values[key] != null)
                        {
                            postData += key.ToString() + "=" + Uri.EscapeDataString(values[key].ToString());
                        }
                    }

                    // Loads proxy settings at most once per process; later calls return
                    // immediately.
                    LoadProxyData();

                    using (WebClientEx client = new WebClientEx())
                    {
                        WebProxy myProxy = null;

                        if (proxyServer != null && proxyServer.Length > 0)
                        {
                            myProxy = new WebProxy();

                            if (proxyPort != null && proxyPort.Length > 0)
                            {
                                if (proxyServer.Contains("http:") || proxyServer.Contains("https:"))
                                {
                                    myProxy.Address = new Uri(proxyServer + ":" + proxyPort);
                                }
                                else
                                {
                                    myProxy.Address = new Uri("http://" + proxyServer + ":" + proxyPort);
                                }
                            }
                            else
                            {
                                myProxy.Address = new Uri(proxyServer);
                            }

                            // Whenever a proxy is configured, the stored user and password are
                            // attached even if both are empty. Default credentials are turned off
                            // so that these are the ones offered.
                            myProxy.Credentials = new NetworkCredential(proxyUser, proxyPass);
                            myProxy.UseDefaultCredentials = false;
                            myProxy.BypassProxyOnLocal = false;
                        }
                        if (myProxy != null)
                        {
                            client.Proxy = myProxy;
                        }

                        // In the format string, {0}.{1} is the OS version, {2}.{3} the runtime
                        // version, {4} the current culture and {5} the value from
                        // OSUtils.GetBrowserVersion. So OS 6.1, runtime 4.0, culture en-US and
                        // browser 11 give "Mozilla/5.0 (compatible; MSIE 11.0; Windows NT 6.1;
                        // .NET CLR 4.0; en-US)".
                        client.Headers.Add("user-agent",
                            String.Format(
                                "Mozilla/5.0 (compatible; MSIE {5}.0; Windows NT {0}.{1}; .NET CLR {2}.{3}; {4})",
                                Environment.OSVersion.Version.Major,
                                Environment.OSVersion.Version.Minor,
                                Environment.Version.Major,
                                Environment.Version.Minor,
                                CultureInfo.CurrentCulture,
                                OSUtils.GetBrowserVersion().ToString()
                            )
                        );
                        // The response body is not examined; only the client's status code is
                        // checked below.
                        string response = client.UploadString(googleURL, "POST", postData);

                        if (client.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Verbose, "Error {0} posting to analytics", client.StatusCode.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure on the worker thread, including a malformed proxy URI or a
                    // network error, is logged here instead of reaching the caller.
                    Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Verbose, "Exception posting to analytics. {0}", e.ToString());
                }
            });
            trackThread.Start();

            return true;
        }

        /// <summary>
        /// Reads the proxy configuration through NDKProxy, first initializing it with
        /// PSUAConsole.dat if needed. It copies server, port, user and password into the static
        /// fields, reading each element in its own COMUtils.CallMethod call. If the configuration
        /// object or its map is missing, the fields stay empty and no proxy is used.
        /// </summary>
        private static void LoadProxyData()
        {
            if (!proxyLoaded)
            {
                try
                {
                    NDKProxy psuProxy = NDKProxy.getInstance();
                    if (!psuProxy.Initialized)
                    {
                        psuProxy.Initialize("PSUAConsole.dat");
                    }

                    PSCCGUIUtilsLib.ICCGUIProxy proxyConfig = psuProxy.getObject("PSCCGUIUtils.Proxy") as PSCCGUIUtilsLib.ICCGUIProxy;

                    if (proxyConfig != null)
                    {
                        // Obtengo los datos de configuracion del proxy
                        NdkCoreApiLib.INDKStringMap mapProxyConfig = null;
                        COMUtils.CallMethod(delegate()
                        {
                            mapProxyConfig = proxyConfig.GetProxyConfig() as NdkCoreApiLib.INDKStringMap;
                        }, false);

                        if (mapProxyConfig != null)
                        {
                            // Obtengo el valor de usar proxy
                            COMUtils.CallMethod(delegate()
                            {
                                proxyServer = Convert.ToString(mapProxyConfig.GetElement("_prxSrvr"));
                            }, false);
                            COMUtils.CallMethod(delegate()
                            {
                                proxyPort = Convert.ToString(mapProxyConfig.GetElement("_prxPort"));
                            }, false);
                            COMUtils.CallMethod(delegate()
                            {
                                proxyUser = Convert.ToString(mapProxyConfig.GetElement("_prxUser"));
                            }, false);
                            COMUtils.CallMethod(delegate()
                            {
                                proxyPass = Convert.ToString(mapProxyConfig.GetElement("_prxPass"));
                            }, false);

                            // Keeps the port a non-null string, so the length checks in postData
                            // treat missing and empty alike.
                            if (string.IsNullOrEmpty(proxyPort))
                            {
                                proxyPort = "";
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Verbose, "Error loading proxy", e.ToString());
                }

                // Set outside the try, so a failed load is never retried.
                proxyLoaded = true;
            }
        }

        #endregion
    }
}
