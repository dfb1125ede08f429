/*
 * Sends back-end tracking events through a COM tracking object that it gets from the NDK proxy.
 * The constructor looks up the tracking object. Initialize reads a URL from the configuration
 * object by item ID and starts the tracking system with that URL. Each Send method runs only when
 * the object exists and Initialize has succeeded; otherwise it silently does nothing. Each Send
 * method builds a fresh string map of parameters and passes it, under an event name, to
 * SendEventTrack. If the map cannot be created, the event is still sent, with a null map.
 */
using NdkCoreApiLib;
using System;

namespace BridaRex.Utils
{
    /// <summary>
    /// Class for mange back-end tracking.
    /// </summary>
    class TrackingUtils
    {
        //Tracking constants
        public const string TRACKING_SHOW_UPSELLING_ACCESS_ACTION = "upsellingacc";
        /// <summary>
        /// Event names passed to SendEventTrack by the upselling, my-account and my-devices access
        /// methods, in that order.
        /// </summary>
        public const string TRACKING_SHOW_MYACCOUNT_ACCESS_ACTION = "myaccountacc";
        public const string TRACKING_SHOW_MYDEVICES_ACCESS_ACTION = "mydevicesacc";
        /// <summary>
        /// Parameter key under which the access and shop-show methods store sourceEvent;
        /// TRACKING_CAMPAIGN_LAUNCHFROM holds the same text.
        /// </summary>
        public const string TRACKING_PARAM_LAUNCHFROM = "launchfrom";
        /// <summary>
        /// Key that the two shop-show methods set to the string "true" or "false" from their
        /// renewal flag.
        /// </summary>
        public const string TRACKING_SHOW_RENEWAL = "showrenewal";

        /// <summary>
        /// Widget source values for the launchfrom parameter; none of them is read inside this
        /// class.
        /// </summary>
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_WIFI = "TTTWidgetWifiPro_1x1";
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_SAFE_BROWSING = "TTTWidgetSafeBrowsingPro_1x1";
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_APP_CONTROL = "TTWidgetAppControlPro_1x1";
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_CLOUD_DRIVE = "TTWidgetCloudDrivePro_1x2";
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_TUNEUP = "TTWidgetTuneupPro_1x1";

        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_FIREWALL = "TTTWidgetFirewallPro_1x1";
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_DATASHIELD = "TTTWidgetDataShieldPro_1x1";
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_PCONTROL = "TTWidgetParentCtrlPro_1x1";

        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_UPSELLING_1x2 = "TTWidgetUpselling_1x2";
        public const string TRACKING_UPSELLING_LAUNCHFROM_WIDGET_UPSELLING_1x3 = "TTWidgetUpselling_1x3";

        

        /// <summary>
        /// TRACKING_UPSELLING_LAUNCHFROM_MENU and TRACKING_MYACCOUNT_LAUNCHFROM_MENU are the same
        /// string, so only the event name tells those two events apart.
        /// </summary>
        public const string TRACKING_UPSELLING_LAUNCHFROM_MENU = "MenuConsole";
        public const string TRACKING_MYACCOUNT_LAUNCHFROM_MENU = "MenuConsole";
        public const string TRACKING_MYACCOUNT_LAUNCHFROM_BUTTON_MAINMENU = "ButtonMainMenu";
        public const string TRACKING_MYACCOUNT_LAUNCHFROM_MYPRODUCTS = "MyProducts";
        public const string TRACKING_MYACCOUNT_LAUNCHFROM_ACT_WIZARD = "ActWizard";


        public const string TRACKING_MYDEVICES_LAUNCHFROM_MULTIDEV_MYDEVICES_BUTTON = "MultiDevMyDev";
        public const string TRACKING_MYDEVICES_LAUNCHFROM_ANTHITHEFT_MYDEVICES_BUTTON = "AntitheftvMyDev";
        public const string TRACKING_MYDEVICES_LAUNCHFROM_ANTHITHEFT_OTHER_DEVICES = "AntitheftOtherDevs";

        public const string TRACKING_CLOSE_AUT = "closeau";
        public const string TRACKING_CLOSE_MAN = "closeman";

        /// <summary>
        /// "shopshow" is the event name of both shop-show methods, and "shopacc" is the event name
        /// of SendShopAccessTracking.
        /// </summary>
        public const string TRACKING_SHOWING_SHOP = "shopshow";
        public const string TRACKING_SHOW_SHOP_ACTION = "shopacc";
        /// <summary>
        /// Parameter keys: campaignid and resource are used by the campaign and toast methods, and
        /// error is written only when the error argument is not uint.MaxValue.
        /// </summary>
        public const string TRACKING_CAMPAIGN_ID = "campaignid";
        public const string TRACKING_CAMPAIGN_RESOURCE = "resource";
        public const string TRACKING_CAMPAIGN_LAUNCHFROM = "launchfrom";
        public const string TRACKING_CAMPAIGN_ERROR = "error";
        /// <summary>
        /// Key that receives the status argument in both shop-show methods.
        /// </summary>
        public const string TRACKING_LOAD_TIME = "ltime";

        public const string TRACKING_SOURCE_LINK_MYPRODUCTS = "MyProductLnkRenewal";
        public const string TRACKING_SOURCE_HOME_REMIND_MESSAGE = "HomeRemindMsg";
        public const string TRACKING_SOURCE_ACT_WIZARD_BUY_LNK = "ActWizardBuyLnk";

        public const string TRACKING_SPLASH_PREEXPIRATION = "PreexpSplash";
        public const string TRACKING_SPLASH_EXPIRATION = "ExpSplash";

        public const string TRACKING_MENU_SHOP = "HomeMenuShop";

        public const string TRACKING_CONVERT_TO_FREE_LNK_RENREWAL = "ConvertToFreeRenewallLnk";

        public const string TRACKING_PERIOD_SPLASH_PREEXPIRATION = "PeriodPreexpSplash";

        public const string TRACKING_PERIOD_SPLASH_EXPIRATION = "PeriodExpSplash";

        public const string TRACKING_SOURCE_WIDGET_TIP_1x2 = "WidgetTip_1x2";

        public const string TRACKING_SOURCE_UPSELLING_INAPP = "UpsellingInApp";

        public const string TRACKING_SOURCE_HOME = "Home";

        /// <summary>
        /// Status codes kept as strings; this class does not read them.
        /// </summary>
        public const string TRACKING_EVENT_SUCCESS = "0";
        public const string TRACKING_EVENT_CONNECTION_FAILED = "9001";
        public const string TRACKING_EVENT_NAVIGATION_SHOP_FAILED = "9002";
        public const string TRACKING_EVENT_SHOW_HIDDEN = "9003";
        public const string TRACKING_EVENT_CONSOLE_CLOSED = "9004";

        public const string TRACKING_LTIME_START = "start";
        public const string TRACKING_LTIME_END = "end";

        /// <summary>
        /// Stays null if the NDK lookup fails or the object does not implement the interface, so
        /// every Send method checks it before use.
        /// </summary>
        private PSCCGUIUtilsLib.ICCGUITrackingEvts m_ptrTrackingObj;

        /// <summary>
        /// Written only inside Initialize. A later Initialize can reset it to false only if the URL
        /// read succeeds and InitializeTrackingSystem then fails.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Field initializers run before the constructor body, so ndk is ready when the constructor
        /// uses it.
        /// </summary>
        private NDKProxy ndk = NDKProxy.getInstance("BridaRex.dat");

        public TrackingUtils()
        {
            // The as-cast yields null instead of throwing when the object has another type.
            m_ptrTrackingObj = ndk.getObject("PSCCGUIUTILS.TrackingEvents") as PSCCGUIUtilsLib.ICCGUITrackingEvts;
        }

        /// <summary>
        /// Needs the constructor to have found the tracking object. It reads the URL stored under
        /// itemUrlID, and only if that read succeeds does it call InitializeTrackingSystem and
        /// record the outcome.
        /// </summary>
        public void Initialize(int itemUrlID)
        {
            if (m_ptrTrackingObj != null)
            {
                PSCCGUIUtilsLib.ICCGUIConfig ptrConfiguration = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;

                if (ptrConfiguration != null)
                {
                    string url = string.Empty;

                    // The URL lambda runs inside CallMethod; only a SUCCEEDED result lets the
                    // tracking system start with the value it assigned.
                    if (COMUtils.SUCCEEDED(COMUtils.CallMethod(() =>
                        url = Convert.ToString(ptrConfiguration.GetConfigValue(itemUrlID)))))
                    {
                        initialized = COMUtils.SUCCEEDED(COMUtils.CallMethod(() =>
                            m_ptrTrackingObj.InitializeTrackingSystem(url)));
                    }
                }
            }
        }

        public bool Initialized()
        {
            return initialized;
        }

        /// <summary>
        /// Each call gets a new map from the NDK, so parameters never carry over from one event to
        /// the next.
        /// </summary>
        public void SendUpsellingAccessTracking(string sourceEvent)
        {
            if (m_ptrTrackingObj != null && Initialized())
            {
                INDKStringMap ptrParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (ptrParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_PARAM_LAUNCHFROM, sourceEvent)
                    );
                }

                // Runs even when the map is null or SetElement failed; CallMethod results are
                // ignored, so the caller gets no failure signal.
                COMUtils.CallMethod(() =>
                    m_ptrTrackingObj.SendEventTrack(TRACKING_SHOW_UPSELLING_ACCESS_ACTION, ptrParams)
                );
            }
        }

        /// <summary>
        /// Same flow as SendUpsellingAccessTracking, with the event name "myaccountacc".
        /// </summary>
        public void SendMyAccountAccessTracking(string sourceEvent)
        {
            if (m_ptrTrackingObj != null && Initialized())
            {
                INDKStringMap ptrParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (ptrParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_PARAM_LAUNCHFROM, sourceEvent)
                    );
                }

                COMUtils.CallMethod(() =>
                    m_ptrTrackingObj.SendEventTrack(TRACKING_SHOW_MYACCOUNT_ACCESS_ACTION, ptrParams)
                );
            }
        }

        /// <summary>
        /// Same flow as SendUpsellingAccessTracking, with the event name "mydevicesacc".
        /// </summary>
        public void SendMyDevicesAccessTracking(string sourceEvent)
        {
            if (m_ptrTrackingObj != null && Initialized())
            {
                INDKStringMap ptrParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (ptrParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_PARAM_LAUNCHFROM, sourceEvent)
                    );
                }

                COMUtils.CallMethod(() =>
                    m_ptrTrackingObj.SendEventTrack(TRACKING_SHOW_MYDEVICES_ACCESS_ACTION, ptrParams)
                );
            }
        }

        /// <summary>
        /// Sends "shopacc" with launchfrom, then also writes the source to the shared
        /// browser-params object.
        /// </summary>
        public void SendShopAccessTracking(string sourceEvent)
        {
            if (m_ptrTrackingObj != null && Initialized())
            {
                INDKStringMap ptrParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (ptrParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_PARAM_LAUNCHFROM, sourceEvent));                    
                }

                COMUtils.CallMethod(() =>
                    m_ptrTrackingObj.SendEventTrack(TRACKING_SHOW_SHOP_ACTION, ptrParams)
                );

                // The source goes into a separate NDK object, found by UA_BROWSERPARAMS, under the
                // key "LaunchFrom". This step runs after the event is sent and whether or not the
                // send succeeded.
                INDKStringMap ptrBrowserParams = ndk.getObject(UAObjectDefs.UA_BROWSERPARAMS) as INDKStringMap;

                if (ptrBrowserParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrBrowserParams.SetElement("LaunchFrom", sourceEvent)
                    );
                }
            }
        }

        /// <summary>
        /// Sends "shopshow" with launchfrom, ltime (from status), showrenewal and, optionally,
        /// error. uint.MaxValue means no error: error 0 writes error=0, while error 4294967295
        /// leaves the key out.
        /// </summary>
        public void SendShopShowTracking(string sourceEvent, string status, bool renewal, uint error)
        {
            if (m_ptrTrackingObj != null && Initialized())
            {
                INDKStringMap ptrParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (ptrParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_PARAM_LAUNCHFROM, sourceEvent));
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_LOAD_TIME, status));
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_SHOW_RENEWAL, renewal ? "true": "false"));

                    // Uses uint.MaxValue as the "no error" marker, so that value can never be
                    // reported as an error.
                    if (error != uint.MaxValue)
                    {
                        COMUtils.CallMethod(() =>
                            ptrParams.SetElement(TRACKING_CAMPAIGN_ERROR, error));
                    }
                }

                COMUtils.CallMethod(() =>
                    m_ptrTrackingObj.SendEventTrack(TRACKING_SHOWING_SHOP, ptrParams));
            }
        }

        /// <summary>
        /// Same event and sentinel rule as SendShopShowTracking, but it identifies the source by
        /// campaignid and resource instead of launchfrom.
        /// </summary>
        public void SendShopShowFromCampaignTracking(uint campaignID, string resource, string status, bool renewal, uint error)
        {
            if (m_ptrTrackingObj != null && Initialized())
            {
                INDKStringMap ptrParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (ptrParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_CAMPAIGN_ID, campaignID));
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_CAMPAIGN_RESOURCE, resource));
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_LOAD_TIME, status));
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_SHOW_RENEWAL, renewal ? "true" : "false"));

                    if (error != uint.MaxValue)
                    {
                        COMUtils.CallMethod(() =>
                            ptrParams.SetElement(TRACKING_CAMPAIGN_ERROR, error));
                    }
                }

                COMUtils.CallMethod(() =>
                    m_ptrTrackingObj.SendEventTrack(TRACKING_SHOWING_SHOP, ptrParams));
            }
        }

        /// <summary>
        /// The event name is sourceEvent itself rather than a fixed constant, and the map holds
        /// only campaignid and resource.
        /// </summary>
        public void SendToastCampaignTracking(string sourceEvent, uint campaignID, string resource)
        {
            if (m_ptrTrackingObj != null && Initialized())
            {
                INDKStringMap ptrParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (ptrParams != null)
                {
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_CAMPAIGN_ID, campaignID));
                    COMUtils.CallMethod(() =>
                        ptrParams.SetElement(TRACKING_CAMPAIGN_RESOURCE, resource));
                }
            
                // Sent with whatever event name the caller gives; this method does not check it.
                COMUtils.CallMethod(() =>
                    m_ptrTrackingObj.SendEventTrack(sourceEvent, ptrParams));
            }
        }
    }
}
