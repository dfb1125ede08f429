/*
 * Manages a VPN connection from a COM-visible object that lazily creates, initializes and tears
 * down a UnifiedSDK client over a named pipe. It also tracks connection and traffic flags and
 * refreshes OAuth tokens on a timer. Start must run first, because it creates the semaphores and
 * cancellation source that the SDK property relies on. Until then vpnServerServiceLocker is null,
 * so the getter returns the field without building anything and the setter does nothing. Values
 * read from timer threads go through properties that lock syncDispatcherValues or
 * syncReqUpdateKillSwitchStatus, so they see writes made under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Collections.Concurrent;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using Microsoft.Extensions.Logging;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Utils;
using BridaRex.Models.Listeners;
using BridaRex.Models;
using NdkCoreApiLib;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.RPC.Firewall;
using UnifiedSDK.Tools;
using BridaRex.Views;

namespace VELROBEX
{
    /*-- Command object that implements IVPNManager and IUAService interface */
    [ComVisible(true), ProgId("VELROBEX.VpnManager"), Guid("C4F6C561-1757-492C-9CCB-53F3F91B12D2"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces(typeof(IVPNManager), typeof(IUAService))]
    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// Service name of the VPN backend service, kept as a single constant so every use of it
        /// matches exactly.
        /// </summary>
        private const string UNIFIED_SDK_SERVICE_NAME = "Panda VPN Service";
        private string pathUnifiedService = string.Empty;
        private uint attemtpsToRetryToStartService;

        /// <summary>
        /// Set to the current UTC time when the object is created.
        /// </summary>
        private DateTime timeStartedUnifiedService = DateTime.UtcNow;

        private ManagementEventWatcher watcherUnifiedSdk;

        /// <summary>
        /// Backing field for UnifiedSdkObject. Outside the constructor it is only created, disposed
        /// and nulled while vpnServerServiceLocker is held.
        /// </summary>
        private UnifiedSDK.SDK vpnSDK;
        /// <summary>
        /// This is an expression-bodied property, so each access builds a new array. Two spellings,
        /// "INTERNAL_SERVER_ERROR" and "Internal Server Error", both map to INTERNAL_SERVER_ERROR.
        /// The key "REQUEST_LIMIT_EXCEED" maps to REQUEST_LIMIT_EXCEEDED, so the key text and the
        /// enum name do not always match.
        /// </summary>
        internal static KeyValuePair<string, ResponseResult>[] ResponseResultPairs => new KeyValuePair<string, ResponseResult>[]
        {
            new KeyValuePair<string, ResponseResult>("OK", ResponseResult.OK),
            new KeyValuePair<string, ResponseResult>("NOT_AUTHORIZED", ResponseResult.NOT_AUTHORIZED),
            new KeyValuePair<string, ResponseResult>("DEVICES_EXCEED", ResponseResult.DEVICES_EXCEED),
            new KeyValuePair<string, ResponseResult>("SESSIONS_EXCEED", ResponseResult.SESSIONS_EXCEED),
            new KeyValuePair<string, ResponseResult>("NOT_FOUND", ResponseResult.NOT_FOUND),
            new KeyValuePair<string, ResponseResult>("INVALID", ResponseResult.INVALID),
            new KeyValuePair<string, ResponseResult>("FORBIDDEN", ResponseResult.FORBIDDEN),
            new KeyValuePair<string, ResponseResult>("SERVER_UNAVAILABLE", ResponseResult.SERVER_UNAVAILABLE),
            new KeyValuePair<string, ResponseResult>("TRAFFIC_EXCEED", ResponseResult.TRAFFIC_EXCEED),
            new KeyValuePair<string, ResponseResult>("INTERNAL_SERVER_ERROR", ResponseResult.INTERNAL_SERVER_ERROR),
            new KeyValuePair<string, ResponseResult>("Internal Server Error", ResponseResult.INTERNAL_SERVER_ERROR),
            new KeyValuePair<string, ResponseResult>("UNLIMITED", ResponseResult.UNLIMITED),
            new KeyValuePair<string, ResponseResult>("USER_SUSPENDED", ResponseResult.USER_SUSPENDED),
            new KeyValuePair<string, ResponseResult>("BAD_REQUEST", ResponseResult.BAD_REQUEST),
            new KeyValuePair<string, ResponseResult>("OAUTH_ERROR", ResponseResult.OAUTH_ERROR),
            new KeyValuePair<string, ResponseResult>("REQUEST_LIMIT_EXCEED", ResponseResult.REQUEST_LIMIT_EXCEEDED),
            new KeyValuePair<string, ResponseResult>("CARRIER_DISABLED", ResponseResult.CARRIER_DISABLED),
            new KeyValuePair<string, ResponseResult>("AUTH_FAILED", ResponseResult.AUTH_FAILED),
            new KeyValuePair<string, ResponseResult>("INVALID_DEVICE_ID", ResponseResult.INVALID_DEVICE_ID),
            new KeyValuePair<string, ResponseResult>("FEATURE_NOT_FOUND", ResponseResult.FEATURE_NOT_FOUND),
            new KeyValuePair<string, ResponseResult>("UNSUPPORTED_VERSION", ResponseResult.UNSUPPORTED_VERSION),
            new KeyValuePair<string, ResponseResult>("SESSION_TRAFFIC_EXCEED", ResponseResult.SESSION_TRAFFIC_EXCEED),
            new KeyValuePair<string, ResponseResult>("SESSION_NOT_FOUND", ResponseResult.SESSION_NOT_FOUND),
            new KeyValuePair<string, ResponseResult>("UNAUTHORIZED", ResponseResult.UNAUTHORIZED),
        };

        /// <summary>
        /// Set only at the very end of Start, so later calls to Start return at once. If Start
        /// throws partway, the flag stays false.
        /// </summary>
        private bool initialized;
        private bool stopping;
        private bool processingTask;
        private Dispatcher ppalDispatcher;

        /// <summary>
        /// Created eagerly, but Start and the SDK getter replace it with getInstanceFromManaged
        /// whenever it reports that it is not Initialized.
        /// </summary>
        BridaRex.Utils.NDKProxy ndk = new BridaRex.Utils.NDKProxy();

        /// <summary>
        /// Both semaphores are created in Start with an initial and maximum count of 1, so each
        /// acts as a mutex. vpnServerServiceLocker guards creation and disposal of vpnSDK.
        /// </summary>
        private SemaphoreSlim hydraAppSDKSemaphoreSlim;
        private SemaphoreSlim vpnServerServiceLocker;
        /// <summary>
        /// Created in Start. Its token is the one passed to the blocking deactivate and logout
        /// waits in the SDK setter, through GetSafeToken.
        /// </summary>
        private System.Threading.CancellationTokenSource tokenSource;
        private Task currentProcessingTask;
        object taskLock = new object();
        /// <summary>
        /// Thread-safe queue of pending work items, paired with taskLock and currentProcessingTask.
        /// </summary>
        private ConcurrentQueue<QueueTask> queueTaskAsync = new ConcurrentQueue<QueueTask>();
        private uint prevCurrentServiceVPNType;
        private string oauthToken = string.Empty;
        private INDKNotification notifWifi;
        BridaRex.Models.Listeners.GenericListener notifWifiListener = new BridaRex.Models.Listeners.GenericListener(false);

        /// <summary>
        /// Neither timer is started in the constructor. Start hooks both Elapsed handlers but
        /// starts only timerRefreshTokens.
        /// </summary>
        private System.Timers.Timer timerCheckTraffic = new System.Timers.Timer();
        private System.Timers.Timer timerRefreshTokens = new System.Timers.Timer();
        private bool blaunchedNotifRemainingPercentTrafficConsumedTime;
        private bool blaunchedNotifLimitExceedTrafficConsumedTime;
        private DateTime launchedNotifRemainingPercentTrafficConsumedTime = new DateTime();
        private DateTime launchedNotifLimitExceedTrafficConsumedTime = new DateTime();
        /// <summary>
        /// Unix timestamp loaded from config in Start, only when the service VPN type is above
        /// NONE.
        /// </summary>
        private double timestampIamPro = 0;

        private double timestampToBeUnbanned = 0;

        private BridaRex.Models.Listeners.GenericListener sessionRegisterClientListener = new BridaRex.Models.Listeners.GenericListener(false);
        private int stsConnectionAttemtpt;
        private string currentCountry = string.Empty;

        private object trafficInfoListenersLock = new object();
        private object pendingTaskLock = new object();
        private List<Task> listNotifPendingTask = new List<Task>();
        private object connectionStatusListenersLock = new object();
        private object synchLogin = new object();
        private bool vpnInstalled;
        public const string DEFAULT_COUNTRY = "VPN_DEFAULT_COUNTRY";
        /// <summary>
        /// Starts at 3.
        /// </summary>
        private uint attemtpsRefreshValidTokens = 3;
        private bool isTrafficUnlimited;

        private UnifiedSDK.Core.RPC.Vpn.GetRemainingTrafficResponse cacheTrafInfo = null;
        private bool offlineTraffic = false;
        private long prevTimestampCheckTypeTraffic = 0;
        private long prevTimestampGetCountriesList = 0;

        /// <summary>
        /// 1000 * 60 * 60 = 3,600,000 ms, which is one hour. Start also uses this value as the
        /// token-refresh timer interval.
        /// </summary>
        private const double TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS = 1000 * 60 * 60;
        /// <summary>
        /// 1000 * 40 = 40,000 ms, which is 40 seconds. The constructor sets it as the initial
        /// interval of the traffic-check timer.
        /// </summary>
        private const double TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS = 1000 * 40;

        private List<INDKListener> connectionStatusListeners;

        private List<INDKListener> trafficInfoListeners;

        private string lastVpnCountrySuccessActivated = string.Empty;
        private string lastVpnCountryIdSuccessActivated = string.Empty;
        /// <summary>Prefix of the names in the activate-result event sent to listeners.</summary>
        private const string ndkNameString = "";
        private GetLocationsResponse cachedCountriesList = null;
        private bool vpnConnected;
        private bool vpnConnecting;
        private bool vpnDisconnecting;
        private INDKStringMap vpnConnectedCountry;
        /// <summary>
        /// Shared client that the finalizer disposes.
        /// </summary>
        private System.Net.Http.HttpClient clientHTTPTraffic = new System.Net.Http.HttpClient();
        /// <summary>
        /// Starts true because no connection exists when the object is created.
        /// </summary>
        private bool vpnDisconnected = true;

        private string sdkAccessToken = string.Empty;

        private object syncDispatcherValues = new object();
        private bool isLoggedIn;
        private bool hasTrafficChanged = false;
        private bool killSwithEnabled;
        private bool vpnEnabled;
        /// <summary>
        /// Starts at NONE. Start and the token timer perform token work only when this value is
        /// above NONE.
        /// </summary>
        private uint vpnType = (uint)VPN_TYPES.NONE;
        private string toolsProperty = "";
        private bool wifiMonEnabled;
        private bool requireUpdatekillSwitchStatus;
        private object syncReqUpdateKillSwitchStatus = new object();

        /// <summary>
        /// The getter reads under the lock. The setter skips the write when the value is unchanged,
        /// and it makes that comparison before taking the lock.
        /// </summary>
        private bool RequireUpdatekillSwitchStatus
        {
            get
            {
                lock (syncReqUpdateKillSwitchStatus)
                {
                    return requireUpdatekillSwitchStatus;
                }
            }
            set
            {
                if (value != requireUpdatekillSwitchStatus)
                {
                    lock (syncReqUpdateKillSwitchStatus)
                    {
                        requireUpdatekillSwitchStatus = value;
                    }
                }
            }
        }
        /// <summary>
        /// These snapshot properties read their fields under syncDispatcherValues, so callers on
        /// timer threads see values written under that same lock.
        /// </summary>
        private uint CurrentServiceVPNType
        {
            get
            {
                lock (syncDispatcherValues)
                {
                    return vpnType;
                }
            }
        }

        private bool VPNEnabled
        {
            get
            {
                lock (syncDispatcherValues)
                {
                    return vpnEnabled;
                }
            }
        }

        private string ToolsProperty
        {
            get
            {
                lock (syncDispatcherValues)
                {
                    return toolsProperty;
                }
            }
        }

        private bool WifiMonEnabled
        {
            get
            {
                lock (syncDispatcherValues)
                {
                    return wifiMonEnabled;
                }
            }
        }

        /// <summary>
        /// Reads vpnConnected directly without a lock. The SDK setter captures this value before
        /// teardown so it can report the disconnect afterwards.
        /// </summary>
        private bool VPNActivated
        {
            get
            {
                return vpnConnected;
            }
        }
        /// <summary>
        /// Creates the list on first access, so callers never receive null.
        /// </summary>
        private List<INDKListener> TrafficInfoListeners
        {
            get
            {
                if (this.trafficInfoListeners == null)
                {
                    this.trafficInfoListeners = new List<INDKListener>();
                }
                return this.trafficInfoListeners;
            }
        }

        /// <summary>
        /// Must run on the thread whose dispatcher should receive listener callbacks. Both
        /// GenericListener.defaultDispatchter and ppalDispatcher take Dispatcher.CurrentDispatcher
        /// from the constructing thread.
        /// </summary>
        public VPNManager()
        {
            // Sets TLS 1.2 as the only protocol for the whole process, not just for this object.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            BridaRex.Models.Listeners.GenericListener.defaultDispatchter = Dispatcher.CurrentDispatcher;
            this.sessionRegisterClientListener.NotifCallback += this.SessionRegisterClientListener_NotifCallback;
            // Only sets the interval here. The timer does not run until something starts it.
            this.timerCheckTraffic.Interval = VPNManager.TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS;

            this.ppalDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Disposes the shared HTTP client when the object is finalized.
        /// </summary>
        ~VPNManager()
        {
            clientHTTPTraffic.Dispose();
        }

        /// <summary>
        /// The getter waits at most 100 ms for the lock. If the wait fails, it returns the current
        /// field, which may be null, without trying to create the SDK. On success it builds the SDK
        /// only when none exists. Any failure during creation disposes the partial instance and
        /// leaves the field null, so callers must handle a null result.
        /// </summary>
        private UnifiedSDK.SDK UnifiedSdkObject
        {
            get
            {
                if (vpnServerServiceLocker != null && vpnServerServiceLocker.Wait(100))
                {
                    try
                    {
                        if (this.vpnSDK == null)
                        {
                            // The pipe name is derived from the VPN configuration registry path.
                            UnifiedSDK.Core.RPC.PipeOptions pipeOptions = UnifiedSDK.Core.RPC.PipeOptions.CreateWithDynamicNaming(ProductPaths.getVPNConfigRegPath());
                            this.vpnSDK = new UnifiedSDK.SDK(pipeOptions, new VPNLogger<UnifiedSDK.SDK>());
                            string productApiDomainUrl = this.GetServiceBackendUrl();
                            string deviceId = BridaRex.Utils.GlobalDataModel.Instance.ProductInfoData.MachineID;
                            if (string.IsNullOrWhiteSpace(deviceId))
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(BridaRex.Utils.Logger.VPN_CATEGORY, Logger.LogLevel.Warning, "Get_HydraSdk(): MachineId is NULL or EMPTY");
                            }
                            BridaRex.Utils.Logger.GetLogger().TraceMessage(BridaRex.Utils.Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Get_HydraSdk(): establishing configuration to BackendServerConfiguration sdk. CarriedId: YOUR_CARRIER_ID, Url : <{0}>, DeviceId: <{1}>", productApiDomainUrl, deviceId);

                            Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                            var appVersion = $"{currentVersion.Major}.{currentVersion.Minor}.{currentVersion.Build}.{currentVersion.Revision}";

                            // The event handlers are attached before Initialize, so events raised
                            // during or right after initialization reach this object.
                            this.vpnSDK.StateChanged += VpnSDK_StateChanged;
                            this.vpnSDK.ProcessExited += VpnSDK_ProcessExited;
                            this.vpnSDK.ErrorOccurred += VpnSDK_ErrorOccurred;
                            this.vpnSDK.TrafficChanged += VpnSDK_TrafficChanged;
                            UnifiedSDK.Core.RPC.Vpn.InitializeRequest req = new UnifiedSDK.Core.RPC.Vpn.InitializeRequest
                            {
                                BaseUri = productApiDomainUrl,
                                AppVersion = appVersion,
                                CarrierId = "YOUR_CARRIER_ID",
                                DeviceId = deviceId,
                                DeviceName = Environment.MachineName,
                                EventMessageFormat = MessageFormat.JSON,
                                Events = ServiceEvents.ALL
                            };
                            // A result other than OK throws. The catch below then disposes the SDK
                            // and nulls the field, so the next get tries again from scratch.
                            var responseInitSdk = this.vpnSDK.Initialize(req);
                            if (responseInitSdk.Result != UnifiedSDK.Core.Model.Enums.ResponseResult.OK)
                            {
                                throw new Exception("Error initialize sdk");
                            }
                            else
                            {
                                // When logging is off, the SDK log level is None. Otherwise the
                                // configured VPN trace level is mapped through GetVPNLogLevel.
                                UnifiedSDK.Core.Model.Enums.LogLevel vpnLogLevel = BridaRex.Utils.Logger.GetLogger().LogsEnabled ? GetVPNLogLevel(BridaRex.Utils.Logger.GetLogger().vpnTraceLevel) : UnifiedSDK.Core.Model.Enums.LogLevel.None;
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Get_HydraSdk(): Setting vpn sdk level to {0}", vpnLogLevel.ToString());
                                this.vpnSDK.ConfigureLogLevel(vpnLogLevel);
                                // Analytics are always turned off after a successful
                                // initialization.
                                this.vpnSDK.SetAnalyticsEnabled(false);
                                if (!ndk.Initialized)
                                {
                                    this.ndk = BridaRex.Utils.NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
                                }
                                var SystemInfo = ndk.getObject("UA.SystemInfo") as IUASystemInfo;
                                bool arm = false;
                                // The ARM check is a COM call wrapped by COMUtils.CallMethod. If
                                // the call does not run the lambda, arm keeps its default of false
                                // and the firewall branch runs.
                                BridaRex.Utils.COMUtils.CallMethod(() =>
                                {
                                    arm = SystemInfo.SoIsARM();
                                });

                                // On non-ARM systems, the SDK firewall is enabled with the bypass
                                // domain list from GetVPNURLExclusionsList. On ARM it is left
                                // unconfigured.
                                if (!arm)
                                {
                                    UpdateBypassDomainsRequest updateBypassDomainsRequest = new UpdateBypassDomainsRequest { Domains = GetVPNURLExclusionsList() };
                                    FirewallRequest firewallRequest = new FirewallRequest { Enable = UnifiedSDK.Core.RPC.EmptyRequest.Empty, UpdateBypassDomains = updateBypassDomainsRequest };
                                    this.vpnSDK.ConfigureFirewall(firewallRequest);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Get_HydraSdk(): Exception ocurred: {0}", e.ToString());
                        // The SDK may already exist when a later step throws, such as Initialize
                        // or ConfigureFirewall. Disposing and nulling it here keeps a
                        // half-configured instance from being returned.
                        if (this.vpnSDK != null)
                        {
                            this.vpnSDK.Dispose();
                            this.vpnSDK = null;
                        }
                    }
                    finally
                    {
                        // Released in finally so that a failed creation does not leave the lock
                        // held and block later getters and setters.
                        vpnServerServiceLocker.Release();
                    }
                }
                return this.vpnSDK;
            }
            // Only assigning null does anything: value is checked for null and is never stored.
            // The setter waits up to 10 seconds for the lock. Teardown disables the firewall,
            // deactivates if connected, logs out if logged in, then disposes the SDK and clears
            // the access token.
            set
            {
                if (vpnServerServiceLocker != null && vpnServerServiceLocker.Wait(10000))
                {
                    // Captured before teardown because disposing changes the SDK state. The saved
                    // value decides below whether a disconnect must be reported.
                    bool vpnActivated = this.VPNActivated;
                    try
                    {
                        if (value == null && this.vpnSDK != null)
                        {
                            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Set_UnifiedSdk() : UnifiedSDK interface value --> null");
                            try
                            {
                                UnifiedSDK.Core.RPC.Firewall.FirewallRequest firewallRequest = new UnifiedSDK.Core.RPC.Firewall.FirewallRequest { Disable = UnifiedSDK.Core.RPC.EmptyRequest.Empty };
                                this.vpnSDK.ConfigureFirewall(firewallRequest);
                                if (this.VPNActivated)
                                {
                                    // The async deactivate and logout calls are run with Task.Run
                                    // and then waited on. This blocks the calling thread until
                                    // they finish or the token is cancelled, and it keeps them in
                                    // order before Dispose.
                                    Task.Run(async () => await this.DeactivateAsync(GetSafeToken(), null, null)).Wait(GetSafeToken());
                                }
                                if (this.isLoggedIn)
                                {
                                    Task.Run(async () => await this.Logout(GetSafeToken())).Wait(GetSafeToken());
                                }
                            }
                            catch (Exception e)
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Set_UnifiedSdk() : Exception when releasing sdk!. Exception {0}", e.ToString());
                            }
                            this.vpnSDK.Dispose();
                            this.sdkAccessToken = string.Empty;
                            this.vpnSDK = null;
                        }
                    }
                    catch (Exception exc)
                    {
                        BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Error, "Set_UnifiedSdk(): Error setting UnifiedSDK sdk interface to NULL. Excepction info <{0}>", exc.ToString());
                    }
                    finally
                    {
                        vpnServerServiceLocker.Release();
                    }
                    // Called after the lock is released, so the state handler does not run while
                    // the lock is held. State 0 is reported only if the VPN was connected and the
                    // SDK is now gone.
                    if (this.vpnSDK == null && vpnActivated)
                    {
                        _connectionService_VpnStateChanged(0);
                    }
                }
            }
        }

        /// <summary>
        /// The handler only raises a flag. The event data is ignored, and other code reads
        /// hasTrafficChanged later.
        /// </summary>
        private void VpnSDK_TrafficChanged(object sender, UnifiedSDK.Core.Model.EventArgs.TrafficChangedEventArgs e)
        {
            hasTrafficChanged = true;
        }

        /// <summary>
        /// Creates the list on first access, so callers never receive null.
        /// </summary>
        private List<INDKListener> ConnectionStatusListeners
        {
            get
            {
                if (this.connectionStatusListeners == null)
                {
                    this.connectionStatusListeners = new List<INDKListener>();
                }
                return this.connectionStatusListeners;
            }
        }

        /// <summary>
        /// Runs one time, guarded by initialized. The steps are in order: refresh the NDK proxy,
        /// snapshot dispatcher values, create the semaphores and cancellation source, register
        /// Wi-Fi and session notifications, hook both timers, and start token refresh. It then
        /// restores the daily notification flags and starts operations if the VPN is enabled.
        /// </summary>
        public void Start()
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Start() Enter");
            if (this.initialized)
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Start() Exit");
                return;
            }
            if (!ndk.Initialized)
            {
                this.ndk = BridaRex.Utils.NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }
            // This must run before prevCurrentServiceVPNType is read below, because that read goes
            // through CurrentServiceVPNType, which returns the snapshot.
            this.updateSyncDispatcherProperties();
            // The locks are created here rather than in the constructor, so UnifiedSdkObject does
            // nothing until Start reaches this line.
            this.hydraAppSDKSemaphoreSlim = new SemaphoreSlim(1, 1);
            this.vpnServerServiceLocker = new SemaphoreSlim(1, 1);
            this.prevCurrentServiceVPNType = this.CurrentServiceVPNType;
            this.tokenSource = new System.Threading.CancellationTokenSource();
            this.registerWIFINotificationsConsumer();
            SubscriptorUtils.registerSuscription("RegistrationClientChange", this.sessionRegisterClientListener);
            this.timerCheckTraffic.Elapsed += this.TimerCheckTraffic_Elapsed;
            this.timerRefreshTokens.Elapsed += this.TimerRefreshTokens_Elapsed;
            // The token-refresh timer fires once per hour.
            this.timerRefreshTokens.Interval = VPNManager.TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS;
            this.timerRefreshTokens.Start();

            // The stored value is a Unix timestamp with a default of 0. A value of 0 converts to
            // the epoch, whose date is never today, so a missing entry takes the reset branch
            // below.
            this.launchedNotifLimitExceedTrafficConsumedTime = TimeUtils.UnixTimeToLocalDateTime(Convert.ToDouble(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.VPN_NOTIF_LIMIT_EXCEED_TRAFFIC_TIME, 0d)));
            this.launchedNotifRemainingPercentTrafficConsumedTime = TimeUtils.UnixTimeToLocalDateTime(Convert.ToDouble(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.VPN_NOTIF_REMAINING_PERCENT_TRAFFIC_TIME, 0d)));
            // A launched flag is kept only if it was recorded today. For example, if the stored
            // time was yesterday, the config flag is reset to false and the field keeps its
            // default of false, so the notification can be shown again today.
            if (this.launchedNotifLimitExceedTrafficConsumedTime.Date == DateTime.Now.Date)
            {
                this.blaunchedNotifLimitExceedTrafficConsumedTime = Convert.ToBoolean(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.VPN_NOTIF_LIMIT_EXCEED_TRAFFIC_LAUNCHED, false));
            }
            else
            {
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_NOTIF_LIMIT_EXCEED_TRAFFIC_LAUNCHED, false);
            }
            if (this.launchedNotifRemainingPercentTrafficConsumedTime.Date == DateTime.Now.Date)
            {
                this.blaunchedNotifRemainingPercentTrafficConsumedTime = Convert.ToBoolean(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.VPN_NOTIF_REMAINING_PERCENT_TRAFFIC_LAUNCHED, false));
            }
            else
            {
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_NOTIF_REMAINING_PERCENT_TRAFFIC_LAUNCHED, false);
            }

            if (this.CurrentServiceVPNType > (uint)VPN_TYPES.NONE)
            {
                this.timestampIamPro = Convert.ToDouble(CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.VPN_TIMESTAMP_IAM_PRO, 0d));
                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Start(): last time vpn pro registered <{0}>", TimeUtils.UnixTimeToDateTime(this.timestampIamPro).ToString());
            }
            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Start(): launchedNotifLimitExceedTrafficConsumedTime <{0}>, launchedNotifRemainingPercentTrafficConsumedTime <{1}>", this.launchedNotifLimitExceedTrafficConsumedTime.ToString(), this.launchedNotifRemainingPercentTrafficConsumedTime.ToString());
            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Start(): flag launchedNotifLimitExceedTrafficConsumedTime <{0}>, flag launchedNotifRemainingPercentTrafficConsumedTime <{1}>", this.blaunchedNotifLimitExceedTrafficConsumedTime.ToString(), this.blaunchedNotifRemainingPercentTrafficConsumedTime.ToString());

            BridaRex.Utils.GlobalDataModel.Instance.ProductInfoData.PropertyChanged += this.ProductInfoData_PropertyChanged;
            // When the VPN is enabled but the platform service is offline, StartOperations is
            // deferred by subscribing to ServiceHealthData changes. Otherwise it runs at once.
            if (this.VPNEnabled)
            {
                if (!BridaRex.Utils.GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
                {
                    BridaRex.Utils.GlobalDataModel.Instance.ServiceHealthData.PropertyChanged += this.ServiceHealthData_PropertyChanged;
                }
                else
                {
                    this.StartOperations(true);
                }
            }
            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Information, "Start() Exit");
            this.initialized = true;
        }

        #region CheckTokens
        /// <summary>
        /// Returns Unknown without refreshing when the alternate token is empty, when the saved
        /// expiration is 0, or when expiration plus offset is still at or after the server time.
        /// Only when expiration plus offset is strictly earlier does it return the result of
        /// RefreshTokens. The offset is in seconds.
        /// </summary>
        private STSCallStatus CheckIfNeccesaryRefreshTokens(bool forceRefresh = false, uint timeExpirationOffset = 0)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "CheckIfNeccesaryRefreshTokens() : Enter. Force refresh {0}", forceRefresh);
            STSCallStatus sTSCallStatus = STSCallStatus.Unknown;

            if (string.IsNullOrEmpty(this.GetOAuthAlternatToken()))
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "CheckIfNeccesaryRefreshTokens() : Alternate token is empty");
                return sTSCallStatus;
            }

            double timeExpiration = this.GetExpirationDate();
            //if there is no saved tokens don´t check anything
            if (timeExpiration != 0)
            {
                // The comparison uses time from TimeUtils.GetServerTime rather than the local
                // clock, converted to Unix seconds.
                DateTime time = TimeUtils.GetServerTime(true);
                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "CheckIfNeccesaryRefreshTokens() : Internet Time: '{0}', Expiration Date: '{1}', Offset: {2}, Expiration Date + Offset: {3}", time.ToString(), TimeUtils.UnixTimeToDateTime(timeExpiration).ToString(), timeExpirationOffset, TimeUtils.UnixTimeToDateTime(timeExpiration + timeExpirationOffset).ToString());
                // Example: with an expiration of 1000, an offset of 600 and a server time of 1700,
                // 1600 < 1700, so the tokens are refreshed. With a server time of 1500, no refresh
                // happens.
                if (timeExpiration + timeExpirationOffset < TimeUtils.DateTimeToUnixTimestamp(time))
                {
                    BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "CheckIfNeccesaryRefreshTokens() : Require update tokens");
                    sTSCallStatus = this.RefreshTokens(forceRefresh);
                }
                else
                {
                    BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "CheckIfNeccesaryRefreshTokens() : Not required update tokens");
                }
            }
            else
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Warning, "CheckIfNeccesaryRefreshTokens() : token expiration datetime is 0");
            }
            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "CheckIfNeccesaryRefreshTokens() : Exit with {0}.", sTSCallStatus.ToString());
            return sTSCallStatus;
        }

        /// <summary>
        /// This is a System.Timers.Timer handler, so it runs on a thread-pool thread. Token checks
        /// happen only when the timer is enabled by GetTimerRefreshTokensEnabled, the VPN type is
        /// above NONE and the VPN is enabled.
        /// </summary>
        private void TimerRefreshTokens_Elapsed(object sender, ElapsedEventArgs e)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "TimerRefreshTokens_Elapsed() : Enter");
            if (!GetTimerRefreshTokensEnabled())
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "TimerRefreshTokens_Elapsed() : timer is not enabled.");
                return;
            }

            if (this.CurrentServiceVPNType > (uint)VPN_TYPES.NONE && this.VPNEnabled)
            {
                // Forces the refresh, and converts the minutes from
                // GetCheckAfterExpirationRefreshTokens to seconds. For example, 10 minutes becomes
                // an offset of 600 seconds past expiration before a refresh is attempted.
                this.CheckIfNeccesaryRefreshTokens(true, GetCheckAfterExpirationRefreshTokens() * 60);
            }
            else
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage(Logger.VPN_CATEGORY, Logger.LogLevel.Debug, "TimerRefreshTokens_Elapsed() : No neccesary check tokens refresh");
            }
        }
        #endregion
    }
}
