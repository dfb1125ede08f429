/*
 * Exposes VPN control to COM clients through two COM interfaces, with the VPN SDK instance built
 * lazily and cached the first time it is needed. Start runs once per initialized cycle and does
 * the following: it attaches the native proxy, creates the semaphore and cancellation source,
 * subscribes to notifications, restores the daily notification flags from the config store, and
 * starts hourly token checks. It then begins operations at once or after the platform service
 * comes online. Stop undoes those steps in roughly reverse order, deactivates and logs out, and
 * drops the SDK. Reads of the global product data are marshalled through the dispatcher captured
 * when the object is constructed.
 */
using System;
using System.Collections.Generic;
using NdkCoreApiLib;
using Structures = PSUAApiLib;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Timers;
using Newtonsoft.Json;
using BridaRex.Models.Listeners;
using Hydra.Sdk.Vpn.Entities;
using Hydra.Sdk.Backend.Response;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Hydra.Sdk.Backend.Api.Exceptions;
using Hydra.Sdk.Vpn.Service.ServiceApiClient.Exceptions;
using Hydra.Sdk.Common.IoC;
using System.Linq;
using Hydra.Sdk.Backend.Response.CustomErrors;
using System.Net.Security;
using Hydra.Sdk.Backend.Response.Enums;
using System.Threading;
using CallaVel.Utils;
using Hydra.Sdk.Vpn.Entities.EventsHandling;
using Hydra.Sdk.Vpn.Entities.Exceptions;
using Hydra.Sdk.Vpn.Service.ServiceApiClient.Entities.Exceptions;
using System.Net.Cache;
using Hydra.Sdk.Common.Logger;
using BridaRex.Utils;
using Hydra.Sdk.Windows;
using BridaRex.Utils.eXtensions;
using System.Collections.Concurrent;
using System.ServiceProcess;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using CallaVel.Messages;
using BridaRex.Models;
using CallaVel.Models;
using Microsoft.Win32;
using PSCCNetUtilsModule.Models;
using System.Management;
using Hydra.Sdk.Backend.ApiClient.SimpleObjects.Enums;
using Hydra.Sdk.Backend.ApiClient.SimpleObjects;
using Windows.Networking.Connectivity;
using Hydra.Sdk.Backend.Response.Extras;
using Hydra.Sdk.Backend.Response.V2.Enums;
using Hydra.Sdk.Backend.Response.V2;
using Hydra.Sdk.Backend.Response.V2.Entities;

namespace CallaVel.COM.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("C4F6C561-1757-492C-9CCB-53F3F91B12D2")]
    [ProgId("CallaVel.VpnManager")]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(PSCCGUIUtilsLib.IVPNManager), typeof(PSUAApiLib.IUAService))]
    public partial class VPNManager : PSCCGUIUtilsLib.IVPNManager, PSUAApiLib.IUAService
    {
        #region Constants
        public const string DEFAULT_COUNTRY = "VPN_DEFAULT_COUNTRY";
        /// <summary>
        /// Despite its name, Start uses this value as the interval of timerRefreshTokens, so the
        /// token check fires once an hour.
        /// </summary>
        private const double TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS = 1000 * 3600; //ONE HOUR
        /// <summary>
        /// 1000 * 40 = 40,000 ms. The constructor assigns it to timerCheckTraffic, and nothing else
        /// here changes that interval.
        /// </summary>
        private const double TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS = 1000 * 40; //40 SECS
        /// <summary>
        /// Service name handed to the SDK's Windows configuration when the HydraSdk getter builds
        /// the instance.
        /// </summary>
        private const string SERVICE_VPN_NAME = "Panda VPN Service";
        private const string SERVICE_TAP_NAME = "aftap0901";
        #endregion

        #region fields

        /// <summary>
        /// Set to true only as the last step of Start and back to false as the last step of Stop.
        /// Both methods return early based on it.
        /// </summary>
        private bool initialized = false;
        private bool vpnConnecting = false;
        private bool initializedLogger = false;
        private Hydra.Sdk.Windows.IHydraSdk _hydraSdk = null;
        private object synchLogin = new object();
        /// <summary>
        /// Starts as a default proxy. Start swaps it for getInstanceFromManaged when this one
        /// reports it is not initialized, and Stop uses it to create the options map.
        /// </summary>
        private NDKProxy ndk = new NDKProxy();
        private string currentCountry = string.Empty;
        private string oauthToken = string.Empty;
        /// <summary>
        /// Snapshot of CurrentServiceVPNType taken in Start.
        /// </summary>
        private int prevCurrentServiceVPNType;
        /// <summary>
        /// Created on first read of ConnectionStatusListeners rather than in the constructor.
        /// </summary>
        private List<INDKListener> connectionStatusListeners = null;
        private List<INDKListener> trafficInfoListeners = null;
        private INDKNotification notifWifi = null;
        private object connectionStatusListenersLock = new object();
        private object trafficInfoListenersLock = new object();
        private object pendingTaskLock = new object();
        private bool isTrafficUnlimited = false;

        /// <summary>
        /// The constructor wires its callback. Start registers it under "RegistrationClientChange"
        /// and Stop unregisters it under the same name.
        /// </summary>
        private GenericListener sessionRegisterClientListener = new GenericListener(false);
        private GenericListener notifWifiListener = new GenericListener(false);
        /// <summary>
        /// Created here but not started in the code shown. Start and Stop attach and detach its
        /// Elapsed handler.
        /// </summary>
        private System.Timers.Timer timerCheckTraffic = new System.Timers.Timer();
        /// <summary>
        /// Interval and handler are set in Start, which also starts it.
        /// </summary>
        private System.Timers.Timer timerRefreshTokens = new System.Timers.Timer();
        private string lastVpnCountrySuccessActivated = string.Empty;
        private long prevTimestampCheckTypeTraffic = 0;
        private long prevTimestampGetCountriesList = 0;

        /// <summary>
        /// Tick zero is only a placeholder until Start loads the stored Unix time. A stored 0.0
        /// maps to the epoch, whose date never equals today.
        /// </summary>
        private DateTime launchedNotifRemainingPercentTrafficConsumedTime = new DateTime(0L);
        private DateTime launchedNotifLimitExceedTrafficConsumedTime = new DateTime(0L);


        private GetCountriesResponse cachedCountriesList = null;
        private GetRemainingTrafficResponse cacheTrafInfo = null;
        /// <summary>
        /// Restored from the config store only when the matching timestamp falls on today's date.
        /// Otherwise it keeps its false default.
        /// </summary>
        private bool blaunchedNotifRemainingPercentTrafficConsumedTime = false;
        private bool blaunchedNotifLimitExceedTrafficConsumedTime = false;
        private object taskLock = new object();
        /// <summary>
        /// Initial value 3.
        /// </summary>
        private uint attemtpsRefreshValidTokens = 3;
        /// <summary>
        /// Stop empties this queue under taskLock, dequeuing items one by one until IsEmpty is
        /// true.
        /// </summary>
        private ConcurrentQueue<QueueTask> queueTaskAsync = new ConcurrentQueue<QueueTask>();
        private List<Task> listNotifPendingTask = new List<Task>();

        private bool vpnInstalled = false;
        private bool offlineTraffic = false;
        /// <summary>
        /// Start creates it with one slot, so at most one holder at a time. Stop disposes it only
        /// if the slot is free.
        /// </summary>
        private SemaphoreSlim hydraAppSDKSemaphoreSlim = null;
        private bool processingTask = false;
        private bool vpnDisconnecting = false;
        private double timestampToBeUnbanned = 0;
        private double timestampIamPro;
        private object vpnServerServiceLocker = new object();
        private int stsConnectionAttemtpt = 0;
        /// <summary>
        /// Start creates it and Stop cancels it. Stop then replaces it with a fresh source for its
        /// own awaits and finally sets it to null.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Dispatcher of the thread that constructed this object, captured in the constructor.
        /// </summary>
        private Dispatcher ppalDispatcher;
        private uint hydraServiceProcessId;
        #endregion

        /// <summary>
        /// Both dispatcher captures use the constructing thread's dispatcher, so the object should
        /// be created on the thread that later services dispatcher work for GenericListener and for
        /// this class.
        /// </summary>
        public VPNManager()
        {
            GenericListener.defaultDispatchter = Dispatcher.CurrentDispatcher;

            sessionRegisterClientListener.NotifCallback += SessionRegisterClientListener_NotifCallback;

            // Only the traffic timer's interval is set here. The refresh timer gets its interval
            // in Start.
            timerCheckTraffic.Interval = TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS;
            ppalDispatcher = Dispatcher.CurrentDispatcher;
        }

       

        #region Propiedades

        /// <summary>
        /// Reading IsConnected goes through the HydraSdk getter, which may build the SDK first. If
        /// building failed, the getter returns null, the access throws, the exception is logged,
        /// and false is returned.
        /// </summary>
        private bool VPNActivated
        {
            get
            {
                bool VPNActivated = false;

                try
                {
                    VPNActivated = this.HydraSdk.IsConnected;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Get_VPNActivated() : VPN activated: {0}", VPNActivated);
                }
                catch (Exception ex)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Get_VPNActivated() : Exception ocurred. Exception info: <{0}>", ex.ToString());
                }

                return VPNActivated;
            }
        }

        /// <summary>
        /// Values above 1 mean the pro VPN to Start and the refresh timer. Any failure, such as a
        /// missing "VPN" entry in the merged properties, falls back to 1.
        /// </summary>
        public int CurrentServiceVPNType
        {
            get
            {
                try
                {
                    int serviceVpnType = 1;
                    // The lambda writes the captured local, and the method returns whatever the
                    // local holds once DoActionOnPrincipalDispatchter returns.
                    DoActionOnPrincipalDispatchter
                    (() => {
                        serviceVpnType = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].VersionType;
                    });

                    return serviceVpnType;
                }
                catch
                {
                }
                return 1;
            }
        }

        /// <summary>
        /// Builds the SDK instance on first use, inside the principal dispatcher action and under
        /// vpnServerServiceLocker. The null test sits outside the lock.
        /// </summary>
        private IHydraSdk HydraSdk
        {
            get
            {
                DoActionOnPrincipalDispatchter(() =>
                {
                    if (_hydraSdk == null)
                    {
                        lock (vpnServerServiceLocker)
                        {
                            try
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Get_HydraSdk() : configuring interface");

                                // The backend URL and the machine ID feed the backend
                                // configuration. An empty machine ID is only logged as a warning,
                                // and construction still continues with it.
                                var backendUrl = GetServiceBackendUrl();
                                var deviceId = GlobalDataModel.Instance.ProductInfoData.MachineID;



                                if (string.IsNullOrWhiteSpace(deviceId))
                                {
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_WARNING, "Get_HydraSdk(): MachineId is NULL or EMPTY");
                                }
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG,
                                                                "Get_HydraSdk(): establishing configuration to BackendServerConfiguration sdk. CarriedId: Panda, Url : <{0}>, DeviceId: <{1}>",
                                                                backendUrl, deviceId);
                                var backendIoc = new Hydra.Sdk.Backend.IoC.BackendServerConfiguration(
                                   carrierCodeName: "panda",
                                   url: backendUrl,
                                   deviceId: deviceId);

                                // The URL exclusion list becomes the SDK's bypass domains, and
                                // reconnect on wake-up is switched on.
                                var vpnExcludeAddresses = GetVPNURLExclusionsList();

                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG,
                                                                "Get_HydraSdk(): establishing configuration to HydraWindowsConfiguration sdk. ServiceNane: <{0}>",
                                                                SERVICE_VPN_NAME);

                                var vpnIoc = new Hydra.Sdk.Windows.IoC.HydraWindowsConfiguration(SERVICE_VPN_NAME);
                                vpnIoc.AddBypassDomains(vpnExcludeAddresses)
                                      .SetReconnectOnWakeUp(true);

                                var bootStrapper = new Hydra.Sdk.Windows.IoC.HydraWindowsBootstrapper();
                                // Bootstrapping with both configurations comes before the instance
                                // is resolved from HydraIoc.Container.
                                bootStrapper.Bootstrap(backendIoc, vpnIoc);

                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Get_HydraSdk(): getting IHydraSdk interface");

                                // If any earlier step throws, the catch logs the error and the
                                // getter returns whatever _hydraSdk holds. This is normally null,
                                // so callers must handle a null SDK.
                                _hydraSdk = HydraIoc.Container.Resolve<IHydraSdk>();
                                
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Get_HydraSdk(): establishing events");
                                // Handlers are attached once per built instance. The setter
                                // detaches them before discarding the instance, so a rebuilt SDK
                                // does not get duplicate subscriptions.
                                _hydraSdk.ConnectedChanged += _hydraSdk_ConnectedChanged;
                                _hydraSdk.StatisticsChanged += _hydraSdk_StatisticsChanged;
                            }
                            catch (Exception ex)
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_ERROR, "Get_HydraSdk(): Error getting hydra sdk interface. Excepction info <{0}>", ex.ToString());
                            }



                        }

                    }
                });

                return _hydraSdk;
            }

            // Only assigning null while an instance exists does anything. Any non-null value is
            // ignored and never stored, so the getter remains the only way an instance is created.
            set
            {
                lock (vpnServerServiceLocker)
                {
                    try
                    {
                        if (value == null && _hydraSdk != null)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Set_HydraSdk() : HydraSdk interface value --> null");
                            _hydraSdk.ConnectedChanged -= _hydraSdk_ConnectedChanged;
                            _hydraSdk.StatisticsChanged -= _hydraSdk_StatisticsChanged;
                            _hydraSdk = null;
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_ERROR, "Set_HydraSdk(): Error setting hydra sdk interface to NULL. Excepction info <{0}>", ex.ToString());
                    }
                }

            }
        }

        /// <summary>
        /// Lazy creation with no locking, so the first read creates the list.
        /// </summary>
        private List<INDKListener> ConnectionStatusListeners
        {
            get
            {
                if (connectionStatusListeners == null)
                {
                    connectionStatusListeners = new List<INDKListener>();
                }
                return connectionStatusListeners;
            }
        }

        private List<INDKListener> TrafficInfoListeners
        {
            get
            {
                if (trafficInfoListeners == null)
                {
                    trafficInfoListeners = new List<INDKListener>();
                }
                return trafficInfoListeners;
            }
        }
        #endregion

        #region Metodos

        #region IUASERVICE-Members



        /// <summary>
        /// Calling Start again while initialized is a no-op. If an exception escapes partway,
        /// initialized stays false, and the next Start repeats every step, including attaching
        /// event handlers again.
        /// </summary>
        public void Start()
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Start() Enter");

            if (this.initialized)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Start() Exit");
                return;
            }

            if (!this.ndk.Initialized)
            {
                // Replaces the default proxy with an instance bound to this object and the
                // captured dispatcher.
                this.ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // A new semaphore is created on every Start, because Stop may have disposed and nulled
            // the previous one.
            hydraAppSDKSemaphoreSlim = new SemaphoreSlim(1, 1); 

            this.prevCurrentServiceVPNType = this.CurrentServiceVPNType;
            
            // Stop cancels this source, and any awaited work handed its token stops with it.
            this.tokenSource = new CancellationTokenSource();

            this.registerWIFINotificationsConsumer();

            SubscriptorUtils.registerSuscription("RegistrationClientChange", this.sessionRegisterClientListener);

            this.InitializeSDKLogging();
          
            // Handlers are attached here and detached in Stop, so each Start/Stop pair leaves the
            // timers without a stale handler.
            this.timerCheckTraffic.Elapsed += TimerCheckTraffic_Elapsed;
            this.timerRefreshTokens.Elapsed += TimerRefreshTokens_Elapsed;
            // Only the token timer is started in Start. The traffic timer keeps its 40-second
            // interval but is not started here.
            this.timerRefreshTokens.Interval = TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS;

            this.timerRefreshTokens.Start();

            // Stored Unix times are converted to local dates. For example, a stored time from
            // yesterday gives a date that differs from DateTime.Now.Date, so the branch below
            // clears the persisted flag.
            this.launchedNotifLimitExceedTrafficConsumedTime = TimeUtils.UnixTimeToLocalDateTime(Convert.ToDouble(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.LAUNCHED_NOTIF_LIMIT_EXCEED_TIME, 0.0)));
            this.launchedNotifRemainingPercentTrafficConsumedTime = TimeUtils.UnixTimeToLocalDateTime(Convert.ToDouble(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.LAUNCHED_NOTIF_REMAINING_PERCENT_TIME, 0.0)));
            // When the notification time is today, the in-memory flag is restored from the store.
            // On any other day, the persisted flag is reset to false, and the field keeps its
            // false default.
            if (this.launchedNotifLimitExceedTrafficConsumedTime.Date == DateTime.Now.Date)
            {
                this.blaunchedNotifLimitExceedTrafficConsumedTime = Convert.ToBoolean(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.LAUNCHED_NOTIF_LIMIT_EXCEED_FLAG, false));
            }
            else
            {
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.LAUNCHED_NOTIF_LIMIT_EXCEED_FLAG, false);
            }

            // Same daily rule as above, applied to the remaining-percent notification pair.
            if (this.launchedNotifRemainingPercentTrafficConsumedTime.Date == DateTime.Now.Date)
            {
                this.blaunchedNotifRemainingPercentTrafficConsumedTime = Convert.ToBoolean(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.LAUNCHED_NOTIF_REMAINING_PERCENT_FLAG, false));
            }
            else
            {
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.LAUNCHED_NOTIF_REMAINING_PERCENT_FLAG, false);
            }

            // For pro versions (type greater than 1), the last pro registration time is loaded. It
            // defaults to 0.0 when never stored.
            if (this.CurrentServiceVPNType > 1)
            {
                timestampIamPro = Convert.ToDouble(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.TIMESTAMP_CLIENT_REGISTER_TO_VPNPRO, 0.0));
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Start(): last time vpn pro registered <{0}>", TimeUtils.UnixTimeToDateTime(timestampIamPro).ToString());
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG,
                                                        "Start(): launchedNotifLimitExceedTrafficConsumedTime <{0}>, launchedNotifRemainingPercentTrafficConsumedTime <{1}>",
                                                        launchedNotifLimitExceedTrafficConsumedTime.ToString(), launchedNotifRemainingPercentTrafficConsumedTime.ToString());
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG,
                                                        "Start(): flag launchedNotifLimitExceedTrafficConsumedTime <{0}>, flag launchedNotifRemainingPercentTrafficConsumedTime <{1}>",
                                                        blaunchedNotifLimitExceedTrafficConsumedTime.ToString(), blaunchedNotifRemainingPercentTrafficConsumedTime.ToString());

            // From here on, product data changes reach ProductInfoData_PropertyChanged. Stop
            // removes the handler.
            GlobalDataModel.Instance.ProductInfoData.PropertyChanged += ProductInfoData_PropertyChanged;

            var vpnEnabled = false;
            DoActionOnPrincipalDispatchter
            (() => {
                vpnEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].Enabled;
            });

            // With the VPN disabled, neither branch runs and no operations start. With it enabled,
            // operations start now if the platform service is online, or wait for a
            // ServiceHealthData change otherwise.
            if(vpnEnabled)
            {                                       
                if(!GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
                {
                    GlobalDataModel.Instance.ServiceHealthData.PropertyChanged += ServiceHealthData_PropertyChanged;
                }
                else
                {
                    StartOperations(true);
                }
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Start() Exit");
            // This is set last, so the early-exit guard protects only runs that finished
            // completely.
            this.initialized = true;
        }

        #region Refresh tokens methods

        /// <summary>
        /// Checks if refresh tokens neccesary
        /// </summary>
        /// <param name="forceRefresh">Force refresh call</param>
        /// <param name="timeExpirationOffset">Milliseconds offset to add to token's expirations dates</param>
        /// <returns>Status of the refresh call, Unknown if no refresh was made</returns>
        private STSCallStatus CheckIfNeccesaryRefreshTokens(bool forceRefresh = false, uint timeExpirationOffset = 0)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "CheckIfNeccesaryRefreshTokens() : Enter. Force refresh {0}", forceRefresh);

            // Stays Unknown unless a refresh call is actually made.
            STSCallStatus statusTokens = STSCallStatus.Unknown;

            // Without an alternate token, the method returns Unknown before querying the
            // expiration date or the server time.
            if (string.IsNullOrEmpty(this.GetOAuthAlternatToken()))
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "CheckIfNeccesaryRefreshTokens() : Alternate token is empty");
                return statusTokens;
            }

            // An expiration value of 0 is treated as missing: a warning is logged and the method
            // returns Unknown.
            double expirationDate = GetExpirationDate();
            if (expirationDate != default(double))
            {
                

                //Query to server time
                DateTime timeFromServer = TimeUtils.GetServerTime(true);

                // Server time is used instead of the local clock, so a wrong local clock does not
                // change the decision.
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "CheckIfNeccesaryRefreshTokens() : Internet Time: '{0}', Expiration Date: '{1}', Offset: {2}, Expiration Date + Offset: {3}",
                                                                timeFromServer.ToString(),
                                                                TimeUtils.UnixTimeToDateTime(expirationDate).ToString(),
                                                                timeExpirationOffset,
                                                                TimeUtils.UnixTimeToDateTime(expirationDate + timeExpirationOffset).ToString());

                // A refresh happens only when expiration plus offset is earlier than server time.
                // For example, the timer passes a setting of 5 as 5 * 60 = 300, so the refresh
                // waits until server time exceeds expiration + 300.
                if ((expirationDate + timeExpirationOffset) < TimeUtils.DateTimeToUnixTimestamp(timeFromServer))
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "CheckIfNeccesaryRefreshTokens() : Require update tokens");

                    // The status returned by RefreshTokens becomes this method's result.
                    statusTokens = RefreshTokens(forceRefresh);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "CheckIfNeccesaryRefreshTokens() : Not required update tokens");
                }
            }
            else
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_WARNING, "CheckIfNeccesaryRefreshTokens() : token expiration datetime is 0");
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "CheckIfNeccesaryRefreshTokens() : Exit with {0}.", statusTokens.ToString());

            return statusTokens;
        }

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread when no synchronizing object is
        /// set, so this can run alongside dispatcher work.
        /// </summary>
        private void TimerRefreshTokens_Elapsed(object sender, ElapsedEventArgs e)
        {
           
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "TimerRefreshTokens_Elapsed() : Enter");

            // A configuration switch can turn the hourly check off without stopping the timer.
            if (!this.GetTimerRefreshTokensEnabled())
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "TimerRefreshTokens_Elapsed() : timer is not enabled.");
                return;
            }

            bool isVPNPro = this.CurrentServiceVPNType > 1;
            var vpnEnabled = false;
            DoActionOnPrincipalDispatchter
            (() => {
                vpnEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].Enabled;
            });

            // Tokens are checked only for pro versions (type greater than 1) with the VPN enabled.
            // Every other combination just logs and returns.
            if (isVPNPro && vpnEnabled)
            {
                // Forces the refresh and discards the returned status, so failures show up only in
                // the logs.
                CheckIfNeccesaryRefreshTokens(true, this.GetCheckAfterExpirationRefreshTokens() * 60);
            }
            else
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, "TimerRefreshTokens_Elapsed() : No neccesary check tokens refresh");
            }
        }

        #endregion



        /// <summary>
        /// This is async void, so callers cannot await it and get control back at the first await.
        /// initialized stays true until the end, and a Start issued meanwhile returns early.
        /// </summary>
        public async void Stop()
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Stop() Enter");

            if (!this.initialized)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Stop() Exit");
                return;
            }

            //Cancelar tokern
            tokenSource.Cancel(true);

            // Teardown runs in reverse of Start: notifications and subscriptions first, then
            // timers, then queued work, then the SDK session.
            this.unregisterWIFINotificationsConsumer();

            SubscriptorUtils.unRegisterSuscription("RegistrationClientChange", this.sessionRegisterClientListener);
            GlobalDataModel.Instance.ProductInfoData.PropertyChanged -= ProductInfoData_PropertyChanged;
            GlobalDataModel.Instance.ServiceHealthData.PropertyChanged -= ServiceHealthData_PropertyChanged;

            // Each timer is stopped only if it is running. The traffic timer may never have been
            // started.
            if (this.timerCheckTraffic.Enabled)
            {
                this.timerCheckTraffic.Stop();
            }

            if (this.timerRefreshTokens.Enabled)
            {
                this.timerRefreshTokens.Stop();
            }

            // Detaching the handlers stops a later Start from stacking a second handler on each
            // timer.
            this.timerCheckTraffic.Elapsed -= TimerCheckTraffic_Elapsed;
            this.timerRefreshTokens.Elapsed -= TimerRefreshTokens_Elapsed;

            // Queued tasks are dropped without running. Taking taskLock lets this drain coordinate
            // with other code that uses the same lock.
            lock(taskLock)
            {
                try
                {
                    QueueTask task;
                    while (!queueTaskAsync.IsEmpty)
                    {
                        queueTaskAsync.TryDequeue(out task);
                    }
                }
                catch { }
            }


            // The original source was cancelled above, so a new one supplies an uncancelled token
            // for the deactivate and logout calls.
            tokenSource = new CancellationTokenSource();

            // If the proxy cannot provide a string map, mapOptions is null and is passed to
            // DeactivateAsync as null.
            INDKStringMap mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            if (mapOptions != null)
            {
                // Tags the deactivation request with the source name "PSUAService".
                COMUtils.CallMethod(() => { mapOptions.SetElement("SourceName", "PSUAService"); }, false);
            }

            // Deactivation is awaited to completion before logout begins, so the two never
            // overlap.
            await this.DeactivateAsync(tokenSource.Token, null, mapOptions, false);
            await this.Logout(tokenSource.Token, false);

            // The setter detaches the SDK event handlers and clears the cached instance, so the
            // next use rebuilds it.
            HydraSdk = null;

            // Start always creates a new source, so the null here is only seen by code that runs
            // between Stop and the next Start.
            tokenSource = null;

            // A count of 1 means no one holds the slot, so it is disposed and nulled. If it is
            // held, the semaphore is left alone, and the next Start replaces the reference anyway.
            if (hydraAppSDKSemaphoreSlim.CurrentCount == 1)
            {
                hydraAppSDKSemaphoreSlim.Dispose();
                hydraAppSDKSemaphoreSlim = null;
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_DEBUG, "Stop() Exit");
            // Resetting the flag last means Start will run fully again after this point.
            this.initialized = false;

        }


        #endregion

        #region Extra root methods

        /// <summary>
        /// Runs at most once per instance. If adding the handler fails, initializedLogger stays
        /// false, so the next Start tries again.
        /// </summary>
        private void InitializeSDKLogging()
        {
            if (!this.initializedLogger)
            {
                try
                {
                    var loggerListener = new HydraVPNTracesListener();
                    loggerListener.LogEntryArrived += LoggerListener_LogEntryArrived;
                    HydraLogger.AddHandler(loggerListener);
                    this.initializedLogger = true;
                }
                catch (Exception ex)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_ERROR, "InitializeSDKLogging() Error initializing hydra logs. Exception info: <{0}>", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Log the information coming from the vpn dll.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArg</param>
        private void LoggerListener_LogEntryArrived(object sender, LogEntryArrivedEventArgs e)
        {
            //This is important for avoiding crash when messages with '{}' arrived...
            // in this case logger.Tracemessage would crash because he did not recognize those 'double brackets' as external variables
            var entry = e.Entry.Replace("{", "{{").Replace("}", "}}");
            
            // For example, an SDK entry "a{b}" arrives as "a{{b}}", and the formatter prints it
            // back as "a{b}" instead of treating {b} as a placeholder.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", BridaRex.Utils.Logger.LogLevel.LOG_INFO, entry);
        }
        #endregion

        #endregion
    }
}
