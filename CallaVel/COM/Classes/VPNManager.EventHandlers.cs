/*
 * Handles the VPN manager's events and provides its helpers. It wraps backend SDK calls so they
 * run one at a time with a timeout and one retry. It subscribes to Wi-Fi risk notifications that
 * can start the VPN, and it reacts to product-license and service-health changes. When a license
 * change alters the VPN service type, stored notification flags and timestamps are reset. A queued
 * task then deactivates, logs in again, refreshes traffic and reactivates if the VPN was on
 * before. Global data-model values are read through the main dispatcher, and configuration values
 * come from the native config object.
 */
using Hydra.Sdk.Backend;
using Hydra.Sdk.Backend.Misc;
using Hydra.Sdk.Backend.Request;
using Hydra.Sdk.Backend.Response;
using Hydra.Sdk.Backend.Response.LoginToBackend;
using Hydra.Sdk.Backend.Response.Login;
using Hydra.Sdk.Backend.Response.Logout;
using Hydra.Sdk.Common;
using Hydra.Sdk.Windows;
using Hydra.Sdk.Windows.Exceptions;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Models.Listeners;
using BridaRex.Utils;
using System.Collections.Concurrent;
using System.Windows.Threading;
using System.Globalization;
using Hydra.Sdk.Vpn.Request;
using Hydra.Sdk.Vpn;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Management;
using GalaSoft.MvvmLight.Messaging;
using Hydra.Sdk.Vpn.Response;
using static BridaRex.Utils.GUIEnums;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using Hydra.Sdk.Vpn.Response.List;
using Hydra.Sdk.Vpn.Misc;
using Microsoft.Win32;
using System.Security.Principal;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// Runs a backend SDK task with a timeout, one request at a time, retrying once when too many requests are reported.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="param">Parametro de resultado de tarea opcional (solo para leer)</param>
        /// <returns>Retorna el valor que ha retornado t()</returns>
        private async Task<T> SDKHydraCall<T, P>(Func<object, Task<T>> t, string taskName, CancellationToken token, P param = default(P), bool async = true)
        {
            // The result starts as default(T) and is overwritten only by a completed task's result
            // or by a synthesized error result for a backend API exception. Cancellation, timeouts
            // and any other exception leave it at default(T), or at the last value it held.
            // Callers must therefore be ready for null when T is a reference type.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "SDKHydraCall() : Enter. TaskName {0}", taskName);
            T res = default(T);
            try
            {
                // The wait takes no cancellation token, so a cancelled caller still queues behind
                // the running call. The cancellation check happens only after the semaphore is
                // acquired.
                await hydraAppSDKSemaphoreSlim.WaitAsync(); // block until can access semaphore. One request at time
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "SDKHydraCall() : Enter to do task. TaskName {0}", taskName);
                Task<T> task = null;
                bool tooManyRequest = false;
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "SDKHydraCall() : Do task. TaskName {0}", taskName);
                do
                {
                    if (token.IsCancellationRequested)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "SDKHydraCall() : Task is cancelled by token source");
                        break;
                    }
                    // The retry pauses 1.5 seconds. If the token is cancelled during the pause,
                    // Wait throws, and the outer catch handles the exception. The semaphore is
                    // still released in finally.
                    if (tooManyRequest)
                    {
                        Task.Delay(1500).Wait(token);
                    }

                    // The delegate is invoked again on each pass, so a retry starts a fresh SDK
                    // task rather than re-awaiting the first one.
                    task = t(param);
                    Stopwatch watch = new Stopwatch();
                    watch.Start();

                    try
                    {
                        if (async)
                        {
                            task.Wait(60000, token);
                        }
                        else
                        {
                            task.Wait(5000, token);
                        }
                    }
                    catch (Exception e)
                    {
                        BackendApiException be = e.InnerException as BackendApiException;
                        AuthorizationRequiredException ar = e.InnerException as AuthorizationRequiredException;
                        NotConnectedException nc = e.InnerException as NotConnectedException;
                        HydraException he = e.InnerException as HydraException;

                        if (be != null)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "SDKHydraCall() : BackendApiException ocurred. ResponseResult value: {0}", be.ResponseResult);

                            // This requires T to have a public parameterless constructor. If it
                            // has none, CreateInstance throws, and the outer catch handles it with
                            // res left unchanged. If T is not a BaseApiResult, the cast gives null
                            // and no error result is produced.
                            BaseApiResult resultException = Activator.CreateInstance(typeof(T)) as BaseApiResult;
                            if (resultException != null)
                            {
                                // The error text is cleared and the failure is expressed through
                                // SetResult. Any ResponseResult value not listed in the switch
                                // keeps code as an empty string but still carries the original
                                // enum value.
                                resultException.SetError("");

                                string code = string.Empty;
                                switch (be.ResponseResult)
                                {
                                    case ResponseResult.OauthError:
                                        {
                                            code = "OAUTH_ERROR";
                                            break;
                                        }
                                    case ResponseResult.TrafficLimitExceed:
                                        {
                                            code = "TRAFFIC_EXCEED";
                                            break;
                                        }
                                    case ResponseResult.NotAvailableServer:
                                        {
                                            code = "SERVER_NOT_AVAILABLE";
                                            break;
                                        }
                                    case ResponseResult.EmailSuspended:
                                        {
                                            code = "USER_SUSPENDED";
                                            break;
                                        }
                                    case ResponseResult.ServerNotResponding:
                                        {
                                            code = "NOT_RESPONDING";
                                            break;
                                        }
                                    case ResponseResult.Unauthorized:
                                        {
                                            code = "UNAUTHORIZED";
                                            break;
                                        }
                                    case ResponseResult.FinalDeviceLimitExceed:
                                        {
                                            code = "DEVICE_EXCEED";
                                            break;
                                        }
                                    case ResponseResult.ConcurrentSessionsExceed:
                                        {
                                            code = "SESSIONS_EXCEED";
                                            break;
                                        }
                                    case ResponseResult.InvalidDataFormat:
                                        {
                                            code = "INVALID";
                                            break;
                                        }
                                    case ResponseResult.Unknow:
                                        {
                                            code = "UNKNOWN";
                                            break;
                                        }
                                }
                                resultException.SetResult(code, be.ResponseResult);
                                res = (T)(object)resultException;
                            }
                        }
                        else
                        {

                            if (ar != null)
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "SDKHydraCall() : AuthorizationRequiredException ocurred.");
                            }
                            else
                            {
                                if (nc != null)
                                {
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "SDKHydraCall() : NotConnectedException ocurred.");
                                }
                                else
                                {
                                    if (he != null)
                                    {
                                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "SDKHydraCall() : HydraException exception ocurred.");
                                    }
                                }
                            }
                        }
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "SDKHydraCall() : Error on invoking action. Exception {1}. TaskName {0}", taskName, e.ToString());
                    }
                    watch.Stop();

                    // A faulted or timed-out task is only logged here. For a successful task, res
                    // is set from task.Result.
                    if (task.IsCanceled)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARN, "SDKHydraCall() : Task is cancelled. TaskName {0}", taskName);
                    }
                    else if (task.IsFaulted)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARN, "SDKHydraCall() : Task is terminated by exception. TaskName {0}", taskName);
                    }
                    else if (!task.IsCompleted)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARN, "SDKHydraCall() : Task is cancelled by timeout. TaskName {0}", taskName);
                    }
                    else
                    {
                        res = task.Result;
                    }

                    // This is the time from invocation to the end of the wait. For example, 1500
                    // ms is logged as "1.50" using the invariant culture.
                    double elapsedSecs = watch.ElapsedMilliseconds / 1000d;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.TRACE, "SDKHydraCall() : Time consumed: {0} secs, TaskName '{1}' ", elapsedSecs.ToString("0.00", CultureInfo.InvariantCulture), taskName);

                    // The loop stops after the retry pass, after a timeout, or after a fault, so
                    // only a first completed result can trigger a retry.
                    if (tooManyRequest || !task.IsCompleted || task.IsFaulted)
                    {
                        break;
                    }

                    BaseApiResult castRes = task.Result as BaseApiResult;
                    // The match is a case-insensitive substring test on a failed result's Error
                    // text. For example, "Too Many Requests" lowercases to "too many requests",
                    // which contains "too many request", so it sets the retry flag. A blank error
                    // never matches.
                    if (castRes != null && !castRes.IsSuccess && !string.IsNullOrWhiteSpace(castRes.Error) && castRes.Error.ToLower().Contains("too many request"))
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "SDKHydraCall() : Too many request ocurred. TaskName {0}", taskName);
                        tooManyRequest = true;
                    }
                } while (tooManyRequest);
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "SDKHydraCall() : Exception ocurred. Exception info <{1}>. TaskName {0}", taskName, e.ToString());
            }
            finally
            {
                // The release is guarded by a null-conditional read of the count being zero. Any
                // exception thrown by Release is swallowed so that the method still returns res.
                if (hydraAppSDKSemaphoreSlim?.CurrentCount == 0)
                {
                    try
                    {
                        hydraAppSDKSemaphoreSlim.Release(); // Release semaphore access
                    }
                    catch
                    { }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "SDKHydraCall() : Exit from doing task. TaskName {0}", taskName);
            return res;
        }

        /// <summary>
        /// The native notification object is fetched lazily and kept in notifWifi for the
        /// unregister method below. Each call attaches the callback once more, and each unregister
        /// call detaches one subscription.
        /// </summary>
        private void registerWIFINotificationsConsumer()
        {
            if (notifWifi == null)
            {
                notifWifi = ndk.getObject("Ndk.Notification") as INDKNotification;
            }
            if (notifWifi != null)
            {
                // The consumer registration runs through COMUtils.CallMethod without an error
                // popup. Whatever CallMethod does on failure, the listener below is attached
                // afterwards.
                INDKList listNotifIds = ndk.getObject("Ndk.List") as INDKList;
                if (listNotifIds != null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        listNotifIds.Add((uint)0x4024008); //Id evento de red detectada no segura (demo de VPN)
                        notifWifi.AddAsConsumer(listNotifIds);
                    }, showErrorPopup: false);
                }
                notifWifiListener.NotifCallback += NotifWifiListener_NotifCallback;
                notifWifi.AddNotificationListener(notifWifiListener);
            }
        }

        /// <summary>
        /// The guards run in a fixed order: VPN already active, Wi-Fi monitor licensed, Wi-Fi
        /// protection switched on, then auto-start on unsecure Wi-Fi configured. Only after all of
        /// these pass is the event payload read, and activation follows only for a successfully
        /// read risk level above 3.
        /// </summary>
        private void NotifWifiListener_NotifCallback(INDKEvent data)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.TRACE, "NotifWifiListener_NotifCallback(): Enter");
            if (VPNActivated)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "NotifWifiListener_NotifCallback(): VPN already activated.");
                return;
            }
            bool wifiProtActived = false;
            // The protection flag is read here but checked after the license check. It stays false
            // if the COM call fails.
            ICGUIWifi wifiObj = ndk.getObject("PSCCGUIUtils.Wifi") as ICGUIWifi;
            COMUtils.CallMethod(() =>
            {
                wifiProtActived = Convert.ToBoolean(wifiObj.IsWifiMonEnabled());
            }, showErrorPopup: false);

            // check if wifimon capability is enabled
            bool wifiMonEnabled = false;
            // The global model is read through the main dispatcher. If that read throws or times
            // out, wifiMonEnabled keeps its false default and the handler returns.
            DoActionOnPrincipalDispatchter(() =>
            {
                wifiMonEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["WifiMon"].Enabled;
            });
            if (!wifiMonEnabled)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "NotifWifiListener_NotifCallback() : Wifi monitor is not available");
                return;
            }
            if (!wifiProtActived)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "NotifWifiListener_NotifCallback() : Wifi monitor is not active");
                return;
            }

            // check if user is configure to auto start on unsecure wifi network
            if (!GetAutoStartStatusOnWifiUnsecure())
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "NotifWifiListener_NotifCallback(): Auto start on unsecure Wi-Fi network is disabled");
                return;
            }

            INDKNotificationData notifData = null;
            // The value CallMethod returns is cast to an int HRESULT. Here it is used only for
            // logging, because success is judged by whether notifData came back non-null.
            int hr = (int)COMUtils.CallMethod(() =>
            {
                notifData = data.GetEventData() as INDKNotificationData;
            }, showErrorPopup: false);
            if (notifData == null)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "NotifWifiListener_NotifCallback(): Getting eventdata error. HRESULT {0}", hr);
                return;
            }

            uint riskWifi = 0;
            hr = (int)COMUtils.CallMethod(() =>
            {
                riskWifi = Convert.ToUInt32(notifData.GetElement("CurrentRiskLevel"));
            }, showErrorPopup: false);
            if (COMUtils.SUCCEEDED(hr))
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "NotifWifiListener_NotifCallback(): Wifi Risk level: {0}", riskWifi);
                // The comparison is strict: a level of 4 or more activates the VPN, while a level
                // of 3 logs only the level and returns.
                if (riskWifi > 3)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "NotifWifiListener_NotifCallback(): Activate vpn because wifi network is unsecure.");

                    // The options map marks the request's source for Activate. If the map cannot
                    // be created, Activate is still called, with a null map.
                    INDKStringMap mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                    if (mapOptions != null)
                    {
                        COMUtils.CallMethod(() =>
                        {
                            mapOptions.SetElement("SourceName", "PSUAService");
                        }, showErrorPopup: false);
                    }
                    Activate(mapOptions: mapOptions);
                }
            }
        }

        /// <summary>
        /// Anula la suscripción a notificaciones
        /// </summary>
        private void unregisterWIFINotificationsConsumer()
        {
            // The same notification id is built into a new list and removed as consumer. The
            // callback and listener are detached only if registration had created notifWifi.
            if (notifWifi != null)
            {
                INDKList listNotifIds = ndk.getObject("Ndk.List") as INDKList;
                if (listNotifIds != null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        listNotifIds.Add((uint)0x4024008); //Id evento de red detectada no segura (demo de VPN)
                        notifWifi.RemoveAsConsumer(listNotifIds);
                    }, showErrorPopup: false);
                }
                notifWifiListener.NotifCallback -= NotifWifiListener_NotifCallback;
                notifWifi.RemoveNotificationListener(notifWifiListener);
            }
        }

        /// <summary>
        /// Nothing happens unless the changed property is "ProductPropertiesWithLicenseMerged" and
        /// the platform service is online. Both flags are read on the main dispatcher and default
        /// to false when that read fails.
        /// </summary>
        private void ProductInfoData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.TRACE, "ProductInfoData_PropertyChanged() Enter. Changed property '{0}'", e.PropertyName);
            bool servEnabled = false;
            DoActionOnPrincipalDispatchter(() => { servEnabled = GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline; });
            if (e.PropertyName == "ProductPropertiesWithLicenseMerged" & servEnabled)
            {
                bool vpnEnabled = false;
                DoActionOnPrincipalDispatchter(() => { vpnEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].Enabled; });
                if (vpnEnabled)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "ProductInfoData_PropertyChanged() VPN feature is enabled");

                    // With the VPN feature enabled, work happens only when the VPN is installed
                    // and the service type differs from the last one seen. An unchanged type is a
                    // no-op.
                    if (!IsVPNInstalled()) // Check if VPN is installed on PC. If not, discart VPN notification and return
                    {
                        return;
                    }

                    if (prevCurrentServiceVPNType != CurrentServiceVPNType)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "ProductInfoData_PropertyChanged() VPN service type changed: Type {0}, Prev Type: {1}", CurrentServiceVPNType, prevCurrentServiceVPNType);
                        //notif consumed values reset
                        prevCurrentServiceVPNType = CurrentServiceVPNType;
                        // DateTime(0) is the minimum date, so the in-memory "last launched" times
                        // count as never set. The matching stored counters and shown flags are
                        // cleared as well.
                        launchedNotifRemainingPercentTrafficConsumedTime = new DateTime(0);
                        launchedNotifLimitExceedTrafficConsumedTime = new DateTime(0);
                        CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_LAUNCHED_NOTIF_100_CONSUMED, Convert.ToInt64(0));
                        CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_LAUNCHED_NOTIF_LIMIT_EXCEED, Convert.ToInt64(0));
                        CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_LOCAL_NOTIF_70_SHOWED, false);
                        CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_LOCAL_NOTIF_100_SHOWED, false);

                        // A type above 1 (for example 2) stores the current Unix timestamp as the
                        // time the type took effect. Types 0 and 1 store 0 instead.
                        if (CurrentServiceVPNType > 1)
                        {
                            this.timestampIamPro = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.TRACE, "ProductInfoData_PropertyChanged(): vpn pro time registered <{0}>", TimeUtils.UnixTimeToDateTime(this.timestampIamPro).ToString());

                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_CURR_TIMESTAMP_PRO, Convert.ToInt64(this.timestampIamPro));
                        }
                        else
                        {
                            this.timestampIamPro = 0;
                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_CURR_TIMESTAMP_PRO, Convert.ToInt64(0));
                        }

                        // A type above 1 forces the unlimited-traffic polling interval. Otherwise
                        // the interval follows isTrafficUnlimited.
                        UpdateCheckTraffictTimer(CurrentServiceVPNType > 1);

                        // The reconnection sequence is queued through AddTask rather than run in
                        // the handler. It deactivates first, clears the ban timestamp, attempt
                        // count and cached traffic, publishes zeroed traffic, logs in again, and
                        // refreshes traffic.
                        AddTask(async (listeners, _params) =>
                        {
                            bool isPrevVpnActivated = VPNActivated;
                            if (isPrevVpnActivated)
                            {
                                INDKStringMap mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                                if (mapOptions != null)
                                {
                                    COMUtils.CallMethod(() =>
                                    {
                                        mapOptions.SetElement("SourceName", "PSUAService");
                                    }, showErrorPopup: false);
                                }
                                await DeactivateAsync(tokenSource.Token, options: mapOptions, allowCancel: true);
                            }
                            timestampToBeUnbanned = 0;
                            stsConnectionAttemtpt = 0;
                            cacheTrafInfo = null;
                            if (CurrentServiceVPNType <= 1)
                            {
                                currentCountry = VPNManager.DEFAULT_COUNTRY;
                            }
                            // Zeroed traffic values are pushed to the listeners before re-login,
                            // so the listeners do not show the previous service type's figures in
                            // the meantime.
                            INDKStringMap map = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                            if (map != null)
                            {
                                map.SetElement("TrafficIsUnlimited", false);
                                map.SetElement("TrafficLimit", 0);
                                map.SetElement("TrafficRemaining", 0);
                                map.SetElement("TrafficStart", 0);
                                map.SetElement("TrafficUsed", 0);
                                CallTrafficListeners(map); //Notificate trafficInfo
                            }

                            ResultOperations result = await Relogin(tokenSource.Token);
                            // The traffic refresh and reactivation are skipped when re-login fails
                            // or returns null, which leaves the VPN off if it was deactivated
                            // above.
                            if (result?.Result == 0)
                            {
                                await GetTrafficInfoAsync(tokenSource.Token, allowCancel: true, forceCall: true);

                                if (!VPNActivated & isPrevVpnActivated)
                                {
                                    INDKStringMap mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                                    if (mapOptions != null)
                                    {
                                        COMUtils.CallMethod(() =>
                                        {
                                            mapOptions.SetElement("SourceName", "PSUAService");
                                        }, showErrorPopup: false);
                                        // Types 0 and 1 reconnect to the default country. Higher
                                        // types reconnect to the last country that activated
                                        // successfully.
                                        if (CurrentServiceVPNType <= 1)
                                        {
                                            COMUtils.CallMethod(() =>
                                            {
                                                mapOptions.SetElement("ActivationCountry", VPNManager.DEFAULT_COUNTRY);
                                            }, showErrorPopup: false);
                                        }
                                        else
                                        {
                                            COMUtils.CallMethod(() =>
                                            {
                                                mapOptions.SetElement("ActivationCountry", lastVpnCountrySuccessActivated);
                                            }, showErrorPopup: false);
                                        }
                                    }
                                    await ActivateAsync(tokenSource.Token, options: mapOptions, allowCancel: true);
                                }
                            }
                        });

                        // This runs right after queueing, in the handler itself, independently of
                        // the queued task.
                        if (CurrentServiceVPNType <= 1)
                        {
                            SetCountry(VPNManager.DEFAULT_COUNTRY);
                        }
                    }
                }
                else
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "ProductInfoData_PropertyChanged() VPN feature is disabled");
                    if (VPNActivated)
                    {
                        // When the feature is disabled, the queued task logs out only if
                        // deactivation reports result 0. A failed deactivation leaves the session
                        // logged in.
                        AddTask(async (listeners, _params) =>
                        {
                            ResultOperations resultDeactivate = await DeactivateAsync(tokenSource.Token, allowCancel: true);
                            if (resultDeactivate.Result == 0)
                            {
                                await Logout(tokenSource.Token, allowCancel: true);
                            }
                        });
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.TRACE, "ProductInfoData_PropertyChanged() Exit. Changed property '{0}'", e.PropertyName);
        }

        /// <summary>
        /// The handler acts once: on the first notification that the platform service is online, it
        /// unsubscribes itself and then starts operations. This stops repeated online notifications
        /// from starting operations again.
        /// </summary>
        private void ServiceHealthData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            bool serviceEnabled = false;
            DoActionOnPrincipalDispatchter(() => { serviceEnabled = GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline; });
            if (e.PropertyName == "PlatformServiceOnline" & serviceEnabled)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "ServiceHealthData_PropertyChanged() platform service connected");
                GlobalDataModel.Instance.ServiceHealthData.PropertyChanged -= ServiceHealthData_PropertyChanged;
                StartOperations(true);
            }
        }

        /// <summary>
        /// The interval is set to the unlimited value when traffic is unlimited or when the caller
        /// forces it, and to the limited value otherwise. The timer is touched only when the
        /// interval actually changes.
        /// </summary>
        private void UpdateCheckTraffictTimer(bool forceUnlimited = false)
        {
            if (isTrafficUnlimited | forceUnlimited)
            {
                if (timerCheckTraffic.Interval != TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "UpdateCheckTraffictTimer(): Updating timer to {0} secs", TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS / 1000.0f);
                    timerCheckTraffic.Interval = TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS;
                    // A running timer is stopped and restarted so that the next tick is timed from
                    // now with the new interval. A stopped timer keeps the new interval for its
                    // next start.
                    if (timerCheckTraffic.Enabled)
                    {
                        timerCheckTraffic.Stop();
                        timerCheckTraffic.Start();
                    }
                }
            }
            else
            {
                if (timerCheckTraffic.Interval != TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "UpdateCheckTraffictTimer(): Updating timer to {0} secs", TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS / 1000.0f);
                    timerCheckTraffic.Interval = TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS;
                    if (timerCheckTraffic.Enabled)
                    {
                        timerCheckTraffic.Stop();
                        timerCheckTraffic.Start();
                    }
                }
            }
        }

        /// <summary>
        /// The action runs inline when the caller is already on the main dispatcher's thread.
        /// Otherwise it is marshalled with a 3-second limit. If the limit passes or the action
        /// throws, the error is only logged, so callers must pre-initialize any variables the
        /// action assigns and treat those defaults as the fallback.
        /// </summary>
        private void DoActionOnPrincipalDispatchter(Action a)
        {
            try
            {
                if (ppalDispatcher.CheckAccess())
                {
                    a();
                }
                else
                {
                    // When the time limit passes, Dispatcher.Invoke returns without throwing. Any
                    // value the action would have set keeps its prior value.
                    ppalDispatcher.Invoke(a, TimeSpan.FromSeconds(3));
                }
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "DoActionOnPrincipalDispatchter(): Exception ocurred. Exception info: <{0}>", e.ToString());
            }
        }

        private string GetServiceBackendUrl()
        {
            // The built-in default is returned when the config object is missing or the read fails
            // before assigning. A config value that is not a string makes the result null.
            string url = "https://vpn-backend.example"; //default
            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    url = configObj.GetConfigValue((int)PCTRCfgUtilsCfgStoreIds.RET_UI_SER_URL) as string;
                }, showErrorPopup: false);
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "GetServiceBackendUrl() return '{0}'", url);
            return url;
        }

        private string GetOAuthToken()
        {
            // The native proxy is recreated when it is not initialized, because the config object
            // below is fetched from it.
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    // The token is stored in the oauthToken field as well as returned. If the
                    // config object is unavailable, the method returns whatever that field held
                    // from an earlier call.
                    oauthToken = configObj.GetConfigValue((int)PCTRCfgUtilsCfgStoreIds.RET_UI_SERVICE_TOKEN) as string; //Principal
                }, showErrorPopup: false);
            }
            // The log records only whether the token is empty, never its value.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "GetOAuthToken() return '{0}'", string.IsNullOrEmpty(oauthToken) ? "<empty>" : "<hidden>");
            return oauthToken;
        }

        private string GetOAuthAlternatToken()
        {
            // Unlike the primary token, this one is a local starting empty. It returns empty when
            // config is unavailable, or null when the stored value is not a string.
            string token = string.Empty;
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    token = configObj.GetConfigValue((int)PCTRCfgUtilsCfgStoreIds.RET_UI_SERVICE_REFRESH_TOKEN) as string; //Principal backup
                }, showErrorPopup: false);
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "GetOAuthAlternatToken() return '{0}'", string.IsNullOrEmpty(token) ? "<empty>" : "<hidden>");
            return token;
        }

        /// <summary>
        /// Get expiration date for the backend token loaded.
        /// </summary>
        /// <returns>Returns expiration date in milliseconds unix timestamp.</returns>
        private double GetExpirationDate()
        {
            double res = 0;
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    res = Convert.ToDouble(configObj.GetConfigValue((int)PCTRCfgUtilsCfgStoreIds.RET_UI_SERVICE_TOKEN_EXPIRATION));
                }, showErrorPopup: false);
            }
            else
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "Error getting {0}", "PSCCGUIUtils.Config");
            }
            // The logged date is derived from the same value, so a result of 0 logs the Unix
            // epoch.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "GetExpirationDate() return '{0}' FormatData {1}", res, TimeUtils.UnixTimeToDateTime(res).ToString());
            return res;
        }
    }
}
