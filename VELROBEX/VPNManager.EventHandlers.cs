/*
 * Reacts to lifecycle and outside events for the VPN manager: it stops the manager, handles Wi-Fi
 * risk notifications, reacts to license and product changes and to the platform coming online, and
 * reads VPN settings through the NDK object factory. Most work is not done inline but queued
 * through AddTask, so queued lambdas call GetSafeToken when they run and see whatever tokenSource
 * holds at that moment. StopAsyncCore cancels that source, drains queueTaskAsync under taskLock,
 * undoes the subscriptions made for the Wi-Fi, session, product and health events, and installs a
 * short-lived source for its own deactivate and logout calls. StartOperations runs once the
 * platform is online, because the health handler unsubscribes itself and then calls it, and it may
 * be run again from a pending task after a failed auto-start.
 */
using GalaSoft.MvvmLight;
using ManagedLib.Common;
using Newtonsoft.Json;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using PSUAConsole.Common;
using Microsoft.Extensions.Logging.Abstractions;
using ManagedNDKListener = BridaRex.Models.Listeners.GenericListener;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Management;
using System.Timers;
using BridaRex.Utils;
using BridaRex.Models.Listeners;
using System.Net.Http;
using System.Security.Cryptography;
using System.Diagnostics;
using System.ComponentModel.Design;
using NdkCoreApiLib;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Core.LocalData;
using PSUAConsole.Common.Enums;
using UnifiedSDK.Core.RPC.Gateway;
using UnifiedSDK.Core.RPC.Gateway.Security;
using UnifiedSDK.Core.RPC.Gateway.Account;
using System.Net.NetworkInformation;
using UnifiedSDK.Core.RPC.Gateway.License;
using BridaRex.Models;
using UnifiedSDK.Core.System.RemoteResources;
using UnifiedSDK.Core;
using UnifiedSDK.Core.System.Shell;
using System.Diagnostics.Eventing.Reader;

namespace VELROBEX
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// Returns the keep-session-alive setting, with 10080 as the fallback. If the NDK proxy is
        /// not initialized it is fetched again before getObject is used.
        /// </summary>
        private uint GetCheckAfterExpirationRefreshTokens()
        {
            if (!ndk.Initialized)
            {
                ndk = BridaRex.Utils.NDKProxy.getInstanceFromManaged(this, this.ppalDispatcher);
            }

            // Kept when the config object is unavailable, or when the lambda below throws before
            // assigning, for example when Convert.ToUInt32 rejects a negative value.
            uint timerInterval = 10080;
            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() => { timerInterval = (System.Convert.ToUInt32(configObj.GetConfigValue((uint)VpnConfigEntryId.VPN_CONFIG_KEEP_SESSION_ALIVE))); }, false);
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "GetCheckAfterExpirationRefreshTokens() return '{0:#}'", timerInterval);
            return timerInterval;
        }

        /// <summary>
        /// Does not fetch traffic on the timer thread; it queues a GetTraffic task. Both the token
        /// and hasTrafficChanged are read inside the lambda, so they take their values when the
        /// queue runs the task, not when the timer fired.
        /// </summary>
        private void TimerCheckTraffic_Elapsed(object sender, ElapsedEventArgs e)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "TimerCheckTraffic_Elapsed(): add get traffic task");
            this.AddTask(async (listeners, _params) => await GetTrafficInfoAsync(this.GetSafeToken(), listeners, force: hasTrafficChanged), null, null, TaskType.GetTraffic);
        }

        /// <summary>
        /// Blocks the caller until shutdown ends. Starting the core through Task.Run keeps its
        /// continuations off the caller's synchronization context, so GetResult does not wait on a
        /// context that the blocked thread itself owns.
        /// </summary>
        public void Stop()
        {
            Task.Run(async () => { await StopAsyncCore(); }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Shutdown order: stop monitoring, cancel the running source, wait up to 10 s for the task
        /// being processed, detach every event and timer, empty the queue, then deactivate and log
        /// out with a fresh token. Semaphores are released only if they are free. Everything after
        /// the cancel runs inside one try, so an exception at any step skips the remaining steps,
        /// leaves initialized true and goes straight to finally.
        /// </summary>
        private async Task StopAsyncCore()
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "StopAsyncCore() Enter");

            if (!this.initialized)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "StopAsyncCore() Exit");
                return;
            }

            // Re-entry guard: stopping is set before any work and cleared only in finally, so a
            // second call made during a stop returns at once.
            if (this.stopping)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "StopAsyncCore() Exit. Stop in progress");
                return;
            }

            this.stopping = true;

            // The current source is kept in a local because tokenSource is replaced further down;
            // finally needs this reference to dispose it. Cancel is called with
            // throwOnFirstException true, so an exception from a registered callback lands in the
            // outer catch.
            CancellationTokenSource prevTokenSource = this.tokenSource;
            CancellationTokenSource stopTokenSource = null;
            try
            {
                StopMonitoringService();

                // Cancel current operations
                prevTokenSource?.Cancel(throwOnFirstException: true);

                // Wait for pending operations
                Task currentTask = null;
                // Only the read of currentProcessingTask happens under taskLock; the wait below
                // runs outside the lock.
                lock (taskLock)
                {
                    currentTask = this.currentProcessingTask;
                }

                if ((currentTask != null) && (currentTask.IsCompleted == false))
                {
                    try
                    {
                        // Task.Wait throws AggregateException when the task ends faulted or
                        // cancelled, which is likely after the cancel above. The catch below logs
                        // it, and a timeout is only logged, so shutdown goes on in both cases.
                        if (currentTask.Wait(10000) == false)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warning, "StopAsyncCore(): Timeout waiting for current processing task to end");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warning, "StopAsyncCore(): Exception waiting for current processing task. Exception info: <{0}>", ex.ToString());
                    }
                }

                // Detached early so a Wi-Fi risk notification can no longer call Activate while
                // the manager is shutting down.
                this.unregisterWIFINotificationsConsumer();

                SubscriptorUtils.unRegisterSuscription("RegistrationClientChange", this.sessionRegisterClientListener);

                // A new delegate instance still removes the handler, because delegate equality
                // compares the target and the method.
                GlobalDataModel.Instance.ProductInfoData.PropertyChanged -= new PropertyChangedEventHandler(ProductInfoData_PropertyChanged);
                GlobalDataModel.Instance.ServiceHealthData.PropertyChanged -= new PropertyChangedEventHandler(ServiceHealthData_PropertyChanged);

                // The timers are stopped before their Elapsed handlers are removed, so no new
                // traffic or token-refresh tasks are queued from here on.
                if (timerCheckTraffic.Enabled)
                {
                    timerCheckTraffic.Stop();
                }

                if (timerRefreshTokens.Enabled)
                {
                    this.timerRefreshTokens.Stop();
                }

                timerCheckTraffic.Elapsed -= new ElapsedEventHandler(TimerCheckTraffic_Elapsed);
                timerRefreshTokens.Elapsed -= new ElapsedEventHandler(TimerRefreshTokens_Elapsed);


                // Limpiamos la lista de operaciones pendientes
                lock (taskLock)
                {
                    // Dequeued items are discarded without running. Holding taskLock keeps this
                    // drain from interleaving with the code that reads the queue under the same
                    // lock.
                    try
                    {
                        while (!this.queueTaskAsync.IsEmpty)
                        {
                            QueueTask qTask = null;
                            this.queueTaskAsync.TryDequeue(out qTask);
                        }
                    }
                    catch { }
                }


                // The old source is already cancelled, so DeactivateAsync and Logout need a live
                // token. Storing it in tokenSource also makes GetSafeToken hand it to any code
                // that runs meanwhile.
                stopTokenSource = new CancellationTokenSource();
                tokenSource = stopTokenSource;

                // The SourceName entry marks these calls as coming from the service; the same
                // tagging is used wherever this class deactivates or activates.
                var mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                if (mapOptions != null)
                {
                    COMUtils.CallMethod(() => { mapOptions.SetElement("SourceName", "PSUAService"); }, false);
                }

                // Forzamos el desconectado del cliente de VPN
                await DeactivateAsync(stopTokenSource.Token, null, mapOptions, false).ConfigureAwait(false);

                // Forzamos el logout en el cliente de VPN
                await Logout(stopTokenSource.Token, false /*Logout with SDK*/).ConfigureAwait(false);

                // Cleared after logout. StartOperations also clears it before starting again.
                UnifiedSdkObject = null;
                if (this.hydraAppSDKSemaphoreSlim != null)
                {
                    // A semaphore is disposed and nulled only when CurrentCount is 1, meaning no
                    // holder has it. If it is held, it is left alone rather than disposed under
                    // the holder.
                    if (this.hydraAppSDKSemaphoreSlim.CurrentCount == 1)
                    {
                        // Liberamos el semaforo
                        hydraAppSDKSemaphoreSlim.Dispose();
                        hydraAppSDKSemaphoreSlim = null;
                    }
                }

                if (this.vpnServerServiceLocker != null)
                {
                    if (this.vpnServerServiceLocker.CurrentCount == 1)
                    {
                        // Liberamos el semaforo
                        vpnServerServiceLocker.Dispose();
                        vpnServerServiceLocker = null;
                    }
                }

                // Reached only when every step succeeded. After an exception initialized stays
                // true, so a later Stop goes through the whole sequence again.
                this.initialized = false;
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "StopAsyncCore(): Exception ocurred. Exception info: <{0}>", ex.ToString());
            }
            finally
            {
                // The previous source is disposed unless it is the stop source; they differ
                // whenever the stop source was created. If an exception came before the stop
                // source was created, stopTokenSource is null and only the old source is disposed.
                if (prevTokenSource != null && !ReferenceEquals(prevTokenSource, stopTokenSource))
                {
                    prevTokenSource.Dispose();
                }

                stopTokenSource?.Dispose();
                // After a stop, GetSafeToken returns CancellationToken.None until something
                // assigns a new source.
                tokenSource = null;

                this.stopping = false;
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "StopAsyncCore() Exit");
            }
        }

        /// <summary>
        /// Gets the notification object lazily and registers as consumer for the one notification
        /// id put in the list. Each call adds NotifWifiListener_NotifCallback again, so calls must
        /// be paired one to one with unregisterWIFINotificationsConsumer, which removes the same
        /// id.
        /// </summary>
        private void registerWIFINotificationsConsumer()
        {
            if (this.notifWifi == null)
            {
                this.notifWifi = ndk.getObject("Ndk.Notification") as INDKNotification;
            }

            if (this.notifWifi != null)
            {
                // Registramos el consumer
                var listNotifIds = ndk.getObject("Ndk.List") as INDKList;
                if (listNotifIds != null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        // Must match the id removed in unregisterWIFINotificationsConsumer.
                        listNotifIds.Add(67256328u);
                        this.notifWifi.AddAsConsumer(listNotifIds);
                    }, false);
                }

                notifWifiListener.NotifCallback += new ManagedNDKListener.NotificationCallback(NotifWifiListener_NotifCallback);
                this.notifWifi.AddNotificationListener(notifWifiListener);
            }
        }

        /// <summary>
        /// Attend for the wifi notification to autostart the vpn service
        /// </summary>
        /// <param name="data"></param>
        private void NotifWifiListener_NotifCallback(INDKEvent data)
        {
            // Activation goes through five gates in order: the VPN is not already on,
            // WifiMonEnabled is true, the Wi-Fi object reports monitoring as enabled, auto-start
            // on unsecure Wi-Fi is on, and the event's CurrentRiskLevel is read and is above 3.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "NotifWifiListener_NotifCallback(): Enter");

            if (VPNActivated)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "NotifWifiListener_NotifCallback(): VPN already activated.");
                return;
            }

            // wifiProtActived is read from the Wi-Fi object here, but it is only checked after
            // WifiMonEnabled, which is a separate member of this class.
            bool wifiProtActived = false;
            ICGUIWifi wifiObj = ndk.getObject("PSCCGUIUtils.Wifi") as ICGUIWifi;
            COMUtils.CallMethod(() => { wifiProtActived = Convert.ToBoolean(wifiObj.IsWifiMonEnabled()); }, false);
            // Check if Wifi Monitoring is enabled
            if (!WifiMonEnabled)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "NotifWifiListener_NotifCallback() : Wifi monitor is not available");
                return;
            }
            // Check if wifi monitor is actived
            if (!wifiProtActived)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "NotifWifiListener_NotifCallback() : Wifi monitor is not active");
                return;
            }


            // Check if auto start is enabled when vpn client connects to an unsecured wifi network
            if (!GetAutoStartStatusOnWifiUnsecure())
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "NotifWifiListener_NotifCallback(): Auto start on unsecure Wi-Fi network is disabled");
                return;
            }

            INDKNotificationData notifData = null;
            // resCode is what CallMethod returns for the read; it is logged as an HRESULT when the
            // event data is missing or is not INDKNotificationData.
            int resCode = COMUtils.CallMethod(() => { notifData = data.GetEventData() as INDKNotificationData; }, false);
            if (notifData == null)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "NotifWifiListener_NotifCallback(): Getting eventdata error. HRESULT {0}", resCode);
                return;
            }

            uint riskWifi = 0;
            // Nothing is logged or activated when the read fails; riskWifi is used only when the
            // returned code counts as success.
            resCode = COMUtils.CallMethod(() => { riskWifi = Convert.ToUInt32(notifData.GetElement("CurrentRiskLevel")); }, false);
            if (COMUtils.SUCCEEDED(resCode))
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "NotifWifiListener_NotifCallback(): Wifi Risk level: {0}", riskWifi);
                // The comparison is strict: levels 0 to 3 leave the VPN off, and level 4 or above
                // starts an activation.
                if (riskWifi > 3)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "NotifWifiListener_NotifCallback(): Activate vpn because wifi network is unsecure.");

                    var mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                    if (mapOptions != null)
                    {
                        COMUtils.CallMethod(() => { mapOptions.SetElement("SourceName", "PSUAService"); }, false);
                    }

                    // Launch the activation
                    Activate(null, mapOptions);
                }
            }
        }

        /// <summary>
        /// Undoes registerWIFINotificationsConsumer with the same id list and listener. Nothing
        /// happens if no notification object was ever obtained.
        /// </summary>
        private void unregisterWIFINotificationsConsumer()
        {
            if (this.notifWifi != null)
            {
                // Deregistramos el consumer
                var listNotifIds = ndk.getObject("Ndk.List") as INDKList;
                if (listNotifIds != null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        listNotifIds.Add(67256328u);
                        this.notifWifi.RemoveAsConsumer(listNotifIds);
                    }, false);
                }

                notifWifiListener.NotifCallback -= new ManagedNDKListener.NotificationCallback(NotifWifiListener_NotifCallback);
                this.notifWifi.RemoveNotificationListener(notifWifiListener);
            }
        }

        // Listener que captura los cambios de info en el objeto 'GlobalDataModel.Instance.ProductInfoData'
        private void ProductInfoData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ProductPropertiesWithLicenseMerged is acted on, and only while the platform
            // service is online; other properties just produce the enter and exit logs.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "ProductInfoData_PropertyChanged() Enter. Changed property '{0}'", e.PropertyName);

            if (e.PropertyName == "ProductPropertiesWithLicenseMerged")
            {
                // Taken before updateSyncDispatcherProperties refreshes VPNEnabled, so a switch on
                // or off between license states can be seen.
                bool prevVPNEnabled = this.VPNEnabled;

                this.updateSyncDispatcherProperties();

                if (prevVPNEnabled != this.VPNEnabled)
                {
                    // This flag is only set in this method; it is read below and in the disabled
                    // branch, which both call UpdateKillSwitchStatus.
                    this.RequireUpdatekillSwitchStatus = true;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ProductInfoData_PropertyChanged() VPN feature status changed");
                }

                if (GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
                {
                    if (this.VPNEnabled)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ProductInfoData_PropertyChanged() VPN feature is enabled");

                        // When the VPN is not installed the handler returns here, so the exit log
                        // below is skipped.
                        if (!IsVPNInstalled())
                        {
                            return;
                        }

                        // Start service if VPN is present
                        this.StartMonitoringService();

                        // Compares against prevCurrentServiceVPNType before the block further down
                        // updates it; if the two steps swapped places, a type change would no
                        // longer trigger the kill-switch update.
                        if (this.RequireUpdatekillSwitchStatus || (prevCurrentServiceVPNType != CurrentServiceVPNType))
                        {
                            this.RequireUpdatekillSwitchStatus = true;
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ProductInfoData_PropertyChanged() The Kill Switch status needs to be updated.");

                            // A Free plan cannot keep the kill switch. If the switch was on it is
                            // turned off; otherwise its status is updated for the new plan.
                            if ((CurrentServiceVPNType == (uint)VPNProd.Free) && Convert.ToBoolean(this.GetKillSwitchEnabled()))
                            {
                                // set disabled if service is free and kill switch was enabled
                                this.SetKillSwitchEnabled(false);
                            }
                            else
                            {
                                // Update
                                this.UpdateKillSwitchStatus();
                            }
                        }


                        // prevCurrentServiceVPNType is updated straight away, so later events
                        // carrying the same type skip this whole reset block.
                        if (prevCurrentServiceVPNType != CurrentServiceVPNType)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ProductInfoData_PropertyChanged() VPN service type changed: Type {0}, Prev Type: {1}", CurrentServiceVPNType, prevCurrentServiceVPNType);
                            prevCurrentServiceVPNType = CurrentServiceVPNType;

                            // new DateTime(0) equals DateTime.MinValue. Both traffic notification
                            // times are reset in memory and, below, in the persisted config.
                            prevTimestampCheckTypeTraffic = 0;
                            this.launchedNotifRemainingPercentTrafficConsumedTime = new DateTime(0); // 0001/01/01 12:00:00AM
                            this.launchedNotifLimitExceedTrafficConsumedTime = new DateTime(0); // 0001/01/01 12:00:00AM

                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.TRAFFIC_INFO_NOTIF_PERCENT_CONSUMED_TRAFFIC_LAST_DATE, Convert.ToInt64(0));
                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.TRAFFIC_INFO_NOTIF_LIMIT_EXCEEDED_TRAFFIC_CONSUMED_LAST_DATE, Convert.ToInt64(0));

                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_OVER_OF_LIMIT_SHOWED, false);
                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_LEFT_20_PERCENT_SHOWED, false);

                            // Plan types are compared numerically with Free as the threshold: any
                            // value above Free counts as a paid plan and stores the current time
                            // as a Unix timestamp.
                            if (this.CurrentServiceVPNType > (uint)VPNProd.Free)
                            {
                                this.timestampIamPro = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "ProductInfoData_PropertyChanged(): vpn pro time registered <{0}>", TimeUtils.UnixTimeToDateTime(this.timestampIamPro).ToString());
                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_CONTRACTED_TIMESTAMP, Convert.ToInt64(this.timestampIamPro));
                            }
                            else
                            {
                                this.timestampIamPro = 0;
                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.VPN_CONTRACTED_TIMESTAMP, Convert.ToInt64(0));
                            }

                            // The argument is true for paid plans and false for Free or below.
                            this.UpdateCheckTraffictTimer(this.CurrentServiceVPNType > (uint)VPNProd.Free);

                            // Se hace log out o activate dependiendo de VPNEnabled
                            this.AddTask(async (listeners, _params) =>
                            {
                                // The activation state is saved before deactivating so that, after
                                // relogin, the VPN is reconnected only if it had been on.
                                bool isPrevVpnActivated = this.VPNActivated; // cacheamos velor para reactivar VPN
                                if (isPrevVpnActivated)
                                {
                                    // Nos desconectamos del servidor
                                    var mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                                    if (mapOptions != null)
                                    {
                                        COMUtils.CallMethod(() => { mapOptions.SetElement("SourceName", "PSUAService"); }, false);
                                    }

                                    await DeactivateAsync(this.GetSafeToken(), null, mapOptions, true);
                                }

                                // Counters and cached traffic that belong to the old plan are
                                // cleared before the relogin.
                                this.timestampToBeUnbanned = 0;
                                this.stsConnectionAttemtpt = 0;
                                this.cacheTrafInfo = null;
                                // Resets in-memory country for Free or lower plans, in addition to
                                // the SetCountry call made outside this task.
                                if (CurrentServiceVPNType <= (uint)VPNProd.Free)
                                {
                                    // Al cambiar de Pro a Free reseteamos el country a DEFAULT
                                    currentCountry = VPNManager.DEFAULT_COUNTRY;
                                }

                                // Reseteamos la información del tráfico
                                var mapResults = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                                if (mapResults != null)
                                {
                                    // A zeroed traffic map is sent to the listeners so they show
                                    // empty traffic until the refresh after relogin fills in real
                                    // values.
                                    mapResults.SetElement("TrafficIsUnlimited", false);
                                    mapResults.SetElement("TrafficLimit", 0);
                                    mapResults.SetElement("TrafficRemaining", 0);
                                    mapResults.SetElement("TrafficStart", 0);
                                    mapResults.SetElement("TrafficUsed", 0);

                                    CallTrafficListeners(mapResults);
                                }

                                // Relogueamos con el servicio de vpn
                                var resultOp = await Relogin(this.GetSafeToken());
                                // A null result or a nonzero Result skips both the traffic refresh
                                // and the reactivation, so the VPN stays off after a failed
                                // relogin.
                                if (resultOp != null)
                                {
                                    if (resultOp.Result == 0)
                                    {
                                        // Actualizamos la información del tráfico
                                        await GetTrafficInfoAsync(this.GetSafeToken(), null, force: true);

                                        // Reconnects only when the VPN was on before this task and
                                        // is off now.
                                        if (this.VPNActivated == false && isPrevVpnActivated == true)
                                        {
                                            // Nos conectamos al servidor
                                            var mapResultsParams = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                                            if (mapResultsParams != null)
                                            {
                                                COMUtils.CallMethod(() => { mapResultsParams.SetElement("SourceName", "PSUAService"); }, false);
                                                // Free plans reconnect to DEFAULT_COUNTRY; paid
                                                // plans reconnect to lastVpnCountrySuccessActivated.
                                                if (CurrentServiceVPNType <= (uint)VPNProd.Free)
                                                {      // si what is type Free, use default setup
                                                    // Nos conectamos al servidor VPN por defecto
                                                    COMUtils.CallMethod(() => { mapResultsParams.SetElement("ActivationCountry", VPNManager.DEFAULT_COUNTRY); }, false);
                                                }
                                                else
                                                {   // recveer the las país connected
                                                    COMUtils.CallMethod(() => { mapResultsParams.SetElement("ActivationCountry", lastVpnCountrySuccessActivated); }, false);
                                                }
                                            }

                                            // When the string map could not be created,
                                            // mapResultsParams is null and is still passed on.
                                            await ActivateAsync(this.GetSafeToken(), null, mapResultsParams, true);
                                        }
                                    }
                                }
                            }, null, null, TaskType.Custom);

                            // Nos movemos al país por defecto solo por cambio de tipo de usuario de Pro/Family a Free
                            if (this.CurrentServiceVPNType <= (uint)VPNProd.Free)
                            {
                                // Runs on the event's thread right after the task is queued, not
                                // inside the queued task.
                                this.SetCountry(VPNManager.DEFAULT_COUNTRY);
                            }
                        }
                    }
                    else
                    {
                        // When the feature is disabled, the VPN is disconnected if it is on,
                        // monitoring is stopped and the kill switch is updated if a change was
                        // flagged.
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ProductInfoData_PropertyChanged() VPN feature is disabled");

                        // Comprobamos si estamos conectados y nos desconectamos. 
                        if (this.VPNActivated == true)
                        {
                            // Logout runs only after a deactivation that returns Result 0, so a
                            // failed disconnect leaves the session logged in.
                            this.AddTask(async (listeners, _params) =>
                            {
                                // Nos desconectamos del servidor                                          
                                var ret = await DeactivateAsync(this.GetSafeToken(), null, null, true);
                                if (ret.Result == 0)
                                {
                                    // Nos deslogueamos del servicio para tener la última información cuando volvamos a entrar como Pro
                                    await Logout(this.GetSafeToken(), true /*Logout with vpn service*/);
                                }
                            }, null, null, TaskType.Custom);
                        }

                        this.StopMonitoringService();

                        // Comprobamos y actualizamos el estado del KillSwitch al salir de PRO
                        if (this.RequireUpdatekillSwitchStatus)
                        {
                            // Update
                            this.UpdateKillSwitchStatus();
                        }
                    }
                }
                else
                {
                    // Nothing is updated while offline; the change is not retried here when the
                    // platform comes back.
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "ProductInfoData_PropertyChanged() Platform service is offline");
                }
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "ProductInfoData_PropertyChanged() Exit. Changed property '{0}'", e.PropertyName);
        }

        /// <summary>
        /// One-shot start trigger: when PlatformServiceOnline becomes true, the handler detaches
        /// itself before calling StartOperations, so later offline and online flips do not start
        /// operations again.
        /// </summary>
        private void ServiceHealthData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PlatformServiceOnline")
            {
                if (GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
                {
                    // Starting operations
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ServiceHealthData_PropertyChanged() platform service connected");
                    GlobalDataModel.Instance.ServiceHealthData.PropertyChanged -= new PropertyChangedEventHandler(ServiceHealthData_PropertyChanged);
                    StartOperations();
                }
            }
        }

        /// <summary>
        /// Copies the field into a local, so a concurrent Stop setting tokenSource to null cannot
        /// affect the check. A source that is already disposed throws ObjectDisposedException on
        /// Token, and that case falls back to CancellationToken.None like the null case.
        /// </summary>
        private CancellationToken GetSafeToken()
        {
            CancellationTokenSource cancelToken = this.tokenSource;

            if (cancelToken == null)
            {
                return CancellationToken.None;
            }

            try
            {
                return cancelToken.Token;
            }
            catch (ObjectDisposedException)
            {
                return CancellationToken.None;
            }
        }

        /// <summary>
        /// Call a delegate function on NSClient thread
        /// </summary>
        /// <param name="action"></param>
        private void DoActionOnPrincipalDispatchter(Action action)
        {
            try
            {

                // On the dispatcher's own thread the action runs inline; queuing it and then
                // waiting would block the very thread that has to run it.
                if (ppalDispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    // The call waits at most 3 seconds and can be cancelled by the current token;
                    // an action still waiting then is dropped. A failure goes to the catch below and is only logged.
                    DispatcherOperation operation = ppalDispatcher.InvokeAsync(action, DispatcherPriority.Normal, this.GetSafeToken());
                    if (operation.Wait(TimeSpan.FromSeconds(3)) != DispatcherOperationStatus.Completed)
                    {
                        operation.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers cannot tell whether the action
                // ran.
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "DoActionOnPrincipalDispatchter(): Exception ocurred. Exception info: <{0}>", ex.ToString());
            }
        }

        /// <summary>
        /// Completion callback for the auto-start activation. On a nonzero Result with no
        /// registered session clients, it stores an unstarted retry of StartOperations in
        /// listNotifPendingTask for later execution.
        /// </summary>
        private void Listener_AutoStart_Activate_NotifCallback(INDKEvent data)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "Listener_AutoStart_Activate_NotifCallback() Enter");

            INDKStringMap mapResult = null;
            COMUtils.CallMethod(() => { mapResult = data.GetEventData() as INDKStringMap; }, false);
            if (mapResult != null)
            {
                uint result = 0;
                string messageException = string.Empty;

                // The call has ended
                COMUtils.CallMethod(() => { result = Convert.ToUInt32(mapResult.GetElement("Result")); }, false);
                // The as cast leaves messageException null when ExtendedResult is not a string.
                COMUtils.CallMethod(() => { messageException = mapResult.GetElement("ExtendedResult") as string; }, false);
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "Listener_AutoStart_Activate_NotifCallback() Result: {0}, Extended Result: <{1}>", result, messageException);

                // Comprobamos si es por falta de clientes registrados
                if (result != 0)
                {
                    // Get sessions registered count
                    int countClientRegistered = 0;
                    // If the session manager cannot be obtained, the count stays 0 and a retry is
                    // queued just as when no clients are registered.
                    var sessionMgr = ndk.getObject("UA.SessionManager") as PSUAApiLib.IUASessionManager;
                    if (sessionMgr != null)
                    {
                        COMUtils.CallMethod(() => { sessionMgr.GetRegisteredClientsCount(ref countClientRegistered); }, false);
                    }

                    if (countClientRegistered == 0)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "Listener_AutoStart_Activate_NotifCallback() No client registered for notify activate error. add activation pending task");

                        lock (this.pendingTaskLock)
                        {
                            try
                            {
                                // Add query operation to the pending tasks list
                                Task newTask = new Task((_reentrancy) => { this.StartOperations((bool)_reentrancy); }, false);
                                // new Task does not start the task; it waits in
                                // listNotifPendingTask. Its state false makes the retried
                                // StartOperations activate without this listener, so a second
                                // failure queues no further retry.
                                listNotifPendingTask.Add(newTask);
                            }
                            catch
                            {
                                // Ignored
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start Service operations
        /// </summary>
        private void StartOperations(bool reentrancy = true)
        {
            // Does nothing beyond logging unless the VPN is enabled and installed. It queues a
            // monitoring and kill-switch task and a traffic task, and then activates directly if
            // auto-start is on and the VPN is not connected.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "StartOperations(): Enter");

            this.UnifiedSdkObject = null;

            if (this.VPNEnabled && IsVPNInstalled())
            {
                // The kill-switch state is read now on the calling thread and stored in a field;
                // the queued task below reads that field when it runs.
                this.killSwithEnabled = Convert.ToBoolean(this.GetKillSwitchEnabled());

                // The task queue expects a delegate that returns a Task, so this synchronous body
                // returns a completed one.
                this.AddTask((listeners, _params) =>
                {
                    // Start service if VPN is present
                    StartMonitoringService();

                    // Si es usuario free y estaba el kill switch habilitado ponemos a deshabilitado y desactivamos el proxy transparente
                    if ((CurrentServiceVPNType == (uint)VPNProd.Free) && this.killSwithEnabled)
                    {
                        // set disabled if service is free and kill switch was enabled
                        this.SetKillSwitchEnabled(false);
                    }
                    else
                    {
                        // Update
                        this.UpdateKillSwitchStatus();
                    }

                    // Return a completed task.
                    return Task.FromResult(0);
                }, null, null, TaskType.Custom);

                // Si había una reconfiguración en curso, reseteamos el flag y borramos el control en el registro
                if (this.GetConfigRequiredRestart())
                {
                    // Clears the restart flag in config, then calls
                    // SetVPNRestartMarkValueOnRegistry.
                    this.SetConfigRequireRestart(false);
                    this.SetVPNRestartMarkValueOnRegistry();
                }

                // Obtenemos la información de tráfico
                this.AddTask(async (listeners, _params) =>
                {
                    // force is false here, unlike the refresh after relogin; the check timer is
                    // then updated with false no matter which plan is active.
                    await GetTrafficInfoAsync(this.GetSafeToken(), listeners, force: false);
                    this.UpdateCheckTraffictTimer(false);
                }, null, null, TaskType.Custom);

                // Token already saved
                // Checking auto start
                if ((bool)GetAutoStart() && !IsVPNConnected())
                {
                    // The result listener is attached only when reentrancy is true; the pending
                    // retry passes false, so that run calls Activate with a null listener.
                    ManagedNDKListener listenerAutoStartActivate = null;
                    if (reentrancy)
                    {
                        listenerAutoStartActivate = new ManagedNDKListener(false);
                        listenerAutoStartActivate.NotifCallback += new ManagedNDKListener.NotificationCallback(Listener_AutoStart_Activate_NotifCallback);
                    }

                    var mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                    if (mapOptions != null)
                    {
                        COMUtils.CallMethod(() => { mapOptions.SetElement("SourceName", "PSUAService"); }, false);
                    }

                    this.Activate(listenerAutoStartActivate, mapOptions);
                }
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "StartOperations(): Exit");
        }

        /// <summary>
        /// Reads the restart-required flag from the GUI config and returns false when the config
        /// object is unavailable or the read does not assign.
        /// </summary>
        public bool GetConfigRequiredRestart()
        {
            var needRestart = false;
            var config = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;

            if (config != null)
            {
                COMUtils.CallMethod(() => { needRestart = Convert.ToBoolean(config.GetConfigValue((uint)VpnConfigEntryId.VPN_CONFIG_RESTART_UACS)); }, false);
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "GetConfigRequiredRestart(): Exit with {0}", needRestart.ToString());
            return needRestart;
        }
    }
}
