/*
 * Runs the COM-visible IUAService side of VPNManager: activation and deactivation, status queries,
 * status listener registration and token updates, plus helpers that check connectivity, whether
 * login is needed and ban status. Most public members rebuild the ndk proxy when it is not
 * initialized, then either answer from shared flags (vpnConnecting, vpnDisconnecting,
 * VPNActivated, HydraSdk.IsLoggedIn) or queue work through AddTask with a TaskType. The async
 * helpers compute one value, wrap it in an event object from ndk and notify every listener in the
 * queue they are given. State changes go instead to ConnectionStatusListeners and
 * TrafficInfoListeners, each under its own lock, and listeners whose Notify returns one of a fixed
 * set of HRESULTs are dropped. _connectionService_VpnStateChanged turns a numeric status into
 * flags, starts or stops the traffic timer and notifies listeners, and each timer tick queues a
 * GetTraffic task.
 */
using Hydra.Sdk.Backend.Misc;
using Hydra.Sdk.Backend.Response;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace CallaVel.COM.Classes
{
    /// <summary>
    /// VPNManager IUAService Implementation
    /// </summary>
    [ComVisible(true),
     Guid("C4F6C561-1757-492C-9CCB-53F3F91B12D2"),
     ProgId("CallaVel.VpnManager"),
     ClassInterface(ClassInterfaceType.None),
     ComSourceInterfaces(typeof(IVPNManager), typeof(IUAService))]
    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// Async test internet connection
        /// </summary>
        public async Task<Boolean> HasInternetConnectionAsync(ConcurrentQueue<INDKListener> qListener, CancellationToken token)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "HasInternetConnectionAsync() Enter");
            // Starts as false, so a failed or cancelled call with no response reports that internet
            // is not available.
            Boolean result = false;
            // The outer try lets an unexpected failure fall through to the listener notification
            // with result still false, so listeners are told something on every path.
            try
            {
                BaseApiResult resp = null;

                // Call SDK
                try
                {
                    // With an active session, a GetCurrentUser round trip serves as the
                    // connectivity probe; otherwise a full Login attempt is made and its
                    // ResponseObject is used, so either path yields a BaseApiResult to judge.
                    if (HydraSdk.IsLoggedIn)
                    {
                        // The lambda passes tokenSource.Token to the SDK, while SDKHydraCall
                        // itself receives the caller's token, so cancellation can come from either
                        // source.
                        resp = await SDKHydraCall<GetCurrentUserResponse, object>(
                            async (_params) =>
                            {
                                return await HydraSdk.GetCurrentUserAsync(tokenSource.Token);
                            },
                            "GetCurrentUser",
                            token,
                            null
                        );
                    }
                    else
                    {
                        resp = (await Login(token)).ResponseObject;
                    }
                }
                catch (Exception ex)
                {
                    // A thrown SDK call leaves resp null, which then leads to the cancellation
                    // check below rather than to a result.
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "HasInternetConnectionAsync(): ocurred an error. Exception info: {0}", ex.ToString());
                }

                // Set response result
                if (resp != null)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "HasInternetConnectionAsync(): IsConnectedAsync Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", resp.Result.ToString(), resp.Error, resp.RawResult);
                    // Any response whose Result is not Unknown counts as reachable, error results
                    // included: a response carrying an error value still gives true, and only
                    // Unknown gives false.
                    result = resp.Result != ResponseResult.Unknown;
                }
                else if (token.IsCancellationRequested)
                {
                    // Reached only when no response arrived and the caller's token was cancelled;
                    // result stays false and only the cancellation is logged.
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "HasInternetConnectionAsync(): Task is cancelled by token source.");
                }
            }
            catch
            {
            }

            // Send result to listeners
            if (qListener != null && qListener.Count > 0)
            {
                // One event object is created and filled once, then shared by every listener in
                // the queue; if ndk cannot supply it, no listener is told anything and the method
                // still returns result.
                var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null)
                {
                    // If setting the event data fails, the loop is skipped and a single error is
                    // logged instead of notifying anyone.
                    var hres = COMUtils.CallMethod(() => { evt.SetEventData(result);}, false);
                    if (COMUtils.SUCCEEDED(hres))
                    {
                        // Enumerating a ConcurrentQueue takes a snapshot and does not dequeue, so
                        // the listeners stay in the queue after notification; one listener's
                        // failed Notify is logged and does not stop the rest.
                        foreach (var listener in qListener)
                        {
                            hres = COMUtils.CallMethod(() => { listener.Notify(evt); }, false);
                            if (COMUtils.SUCCEEDED(hres))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "HasInternetConnectionAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "HasInternetConnectionAsync(): Error result to listener. HRESULT {0:x}", hres);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "HasInternetConnectionAsync(): Error result to listener. HRESULT {0:x}", hres);
                    }
                }
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "HasInternetConnectionAsync() Exit with {0}", result);
            return result;
        }

        #region Configuration

        /// <summary>
        /// Reads the login name through the config object; returns an empty string when the config
        /// object is unavailable, and null if the stored value is not a string, because of the as
        /// cast.
        /// </summary>
        private String GetLoginName()
        {
            String retName = "";
            var configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                // The HRESULT returned by CallMethod is not checked here, so a failed read leaves
                // retName at the empty string it started with.
                COMUtils.CallMethod(() =>
                {
                    retName = configObj.GetConfigValue(67148172) as String;
                }, false);
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "GetLoginName() Result: {0}", retName);
            return retName;
        }

        /// <summary>
        /// Writes under the same config key that GetLoginName reads, so a name set here is what
        /// GetLoginName later returns.
        /// </summary>
        private void SetLoginName(String loginName)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "SetLoginName() Name: {0}", loginName);
            var configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    configObj.SetConfigValue(67148172, loginName);
                }, false);
            }
        }

        private UInt32 GetTrafficPercentForNotify()
        {
            // 80 is the fallback when the config object cannot be obtained or the read does not
            // complete.
            UInt32 percent = 80;
            var configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(delegate ()
                {
                    // Convert.ToUInt32 turns a null config value into 0, so a missing setting
                    // yields 0 rather than 80; a value that cannot be converted makes Convert
                    // throw before the assignment, leaving percent unchanged.
                    percent = Convert.ToUInt32(configObj.GetConfigValue(67148167));
                }, false);
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "GetTrafficPercentForNotify() Value: {0}", percent);
            return percent;
        }

        #endregion Configuration

        /// <summary>
        /// Async test type user
        /// </summary>
        private async Task HasUnlimitedTrafficAsync(
            CancellationToken token,
            ConcurrentQueue<INDKListener> qListener,
            Boolean cancelled = false
        )
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "HasUnlimitedTrafficAsync() Enter");
            // Awaited before notifying, so listeners get isTrafficUnlimited as it stands after the
            // traffic refresh; the refresh itself is given no listeners.
            await GetTrafficInfoAsync(token, null, true);

            // Send result to listeners
            if (qListener != null && qListener.Count > 0)
            {
                var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null)
                {
                    // Same notify pattern as HasInternetConnectionAsync: one shared event, and a
                    // failure to set its data means no listener is called.
                    var hres = COMUtils.CallMethod(() => { evt.SetEventData(this.isTrafficUnlimited); }, false);
                    if (COMUtils.SUCCEEDED(hres))
                    {
                        foreach (var listener in qListener)
                        {
                            hres = COMUtils.CallMethod(() => { listener.Notify(evt);} , false);
                            if (COMUtils.SUCCEEDED(hres))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "HasUnlimitedTrafficAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "HasUnlimitedTrafficAsync(): Error result to listener. HRESULT {0:x}", hres);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "HasUnlimitedTrafficAsync(): Error result to listener. HRESULT {0:x}", hres);
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "HasUnlimitedTrafficAsync() Exit");
        }


        /// <summary>
        /// Sync wrapper for Activate, it runs ActivateAsync
        /// </summary>
        private ResultOperations ActivateSyncWrapper(Object vOptions)
        {
            // Starts as a default ResultOperations so that the catch path has an object to mark
            // with Result 8.
            var real = new ResultOperations();
            // Holding taskLock while blocking serializes this wrapper against any other code that
            // takes the same lock, for the whole length of the activation.
            lock (taskLock)
            {
                try
                {
                    // ActivateAsync gets no listener here, so the outcome reaches the caller only
                    // through the returned ResultOperations.
                    var t = ActivateAsync(tokenSource.Token, null, vOptions);
                    // Wait blocks the calling thread; a fault in ActivateAsync surfaces as an
                    // AggregateException, which the catch turns into Result 8 instead of letting
                    // it propagate.
                    t.Wait();
                    real = t.Result;
                }
                catch
                {
                    real.Result = 8;
                }
            }
            return real;
        }


        /// <summary>
        /// Async test login is required
        /// </summary>
        public async Task LoginIsRequiredWrapper(ConcurrentQueue<INDKListener> qListener, Boolean cancelled = false)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "LoginIsRequiredWrapper(): Enter");
            Boolean result = false;
            // Only service types above 1 are checked, and a cancelled request skips the work; in
            // both skipped cases listeners are still notified, with false.
            if (CurrentServiceVPNType > 1 && !cancelled)
            {
                try
                {
                    if (HydraSdk.IsLoggedIn)
                    {
                        GetCurrentUserResponse res = null;

                        // Call SDK
                        try
                        {
                            // Unlike HasInternetConnectionAsync, both the SDK call and
                            // SDKHydraCall use the shared tokenSource token, because no caller
                            // token is passed in.
                            res = await SDKHydraCall<GetCurrentUserResponse, object>(
                                async (_params) =>
                                {
                                    return await HydraSdk.GetCurrentUserAsync(tokenSource.Token);
                                },
                                "GetCurrentUser",
                                tokenSource.Token,
                                null
                            );
                        }
                        catch (Exception ex)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "LoginIsRequiredWrapper(): Error calling GetCurrentUser. Exception info: {0}", ex.ToString());
                        }

                        // Set response result
                        if (res != null)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "LoginIsRequiredWrapper(): GetCurrentUser Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", res.Result.ToString(), res.Error, res.RawResult);
                            // With a response, the answer depends only on IsTokenInvalid; if the
                            // call threw, res stays null and result stays false.
                            result = IsTokenInvalid(res);
                        }
                    }
                    else
                    {
                        var t = await Login(tokenSource.Token);
                        // Without a session, login counts as required only when Login reports
                        // result code 12.
                        result = t.Result == 12 && CurrentServiceVPNType > 1;
                    }
                }
                catch
                {

                }
            }
            else
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "LoginIsRequiredWrapper(): VPN type is Free");
            }

            // Send result to listeners
            if (qListener != null && qListener.Count > 0)
            {
                // A fresh event carries the boolean; listeners see false both when the check was
                // skipped and when it failed.
                var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null)
                {
                    var hres = COMUtils.CallMethod(() => { evt.SetEventData(result); }, false);
                    if (COMUtils.SUCCEEDED(hres))
                    {
                        foreach (var listener in qListener)
                        {
                            hres = COMUtils.CallMethod(() => { listener.Notify(evt); }, false);
                            if (COMUtils.SUCCEEDED(hres))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "LoginIsRequiredWrapper(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "LoginIsRequiredWrapper(): Error result to listener. HRESULT {0:x}", hres);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "LoginIsRequiredWrapper(): Error result to listener. HRESULT {0:x}", hres);
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "LoginIsRequiredWrapper(): Exit with {0}", result);
        }

        private void _hydraSdk_StatisticsChanged(
            object sender,
            Hydra.Sdk.Vpn.Service.EventsHandling.VpnStatisticsChangedEventArgs e
            )
        {
        }

        private void _hydraSdk_ConnectedChanged(
            object sender,
            Hydra.Sdk.Windows.Misc.VpnConnectedChangedEventArgs e
            )
        {
            // Maps the SDK's connected flag onto the numeric status, true to 2 and false to 0, and
            // routes it through the same handler that Activate and Deactivate use, so timer and
            // listener side effects stay in one place.
            if (e.Connected)
            {
                _connectionService_VpnStateChanged((UInt32)2);
            }
            else
            {
                _connectionService_VpnStateChanged((UInt32)0);
            }
        }

        private void _connectionService_VpnStateChanged(UInt32 status)
        {
            String log = "";

            // Status values match the log names below: 0 disconnected, 1 disconnecting, 2
            // connected, 3 connecting; any other value leaves log empty and changes nothing in the
            // switch.
            switch (status)
            {
                case 0:
                    {
                        // The traffic timer runs only while connected: it is stopped here and
                        // started in case 2, each guarded by Enabled so that a repeated status
                        // does nothing extra.
                        if (timerCheckTraffic.Enabled)
                        {
                            timerCheckTraffic.Stop();
                        }
                        log = "Disconnected";
                        // Clearing currentCountry on disconnect means later readers see an empty
                        // country until it is set again.
                        currentCountry = string.Empty;
                    }
                    break;
                case 2:
                    {
                        log = "Connected";
                        offlineTraffic = false;
                        if (!timerCheckTraffic.Enabled)
                        {
                            timerCheckTraffic.Start();
                        }
                    }
                    break;
                case 3:
                    {
                        log = "Connecting";
                    }
                    break;
                case 1:
                    {
                        log = "Disconnecting";
                    }
                    break;
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "_connectionService_VpnStateChanged() status '{0}'", log);
            // Both flags are recomputed for every status, so a 0 or 2 clears both, which lets
            // GetStatus fall back to its logged-in check; an unknown value also clears both.
            vpnConnecting = (status == 3);
            vpnDisconnecting = (status == 1);

            // Listeners are notified while connectionStatusListenersLock is held, so Add and
            // Remove calls from other threads wait until every listener has been called.
            lock (connectionStatusListenersLock)
            {
                try
                {
                    List<INDKListener> toRemove = new List<INDKListener>();

                    foreach (INDKListener pListener in ConnectionStatusListeners)
                    {
                        if (pListener != null)
                        {
                            // A new event object is taken for each listener here, unlike the
                            // single shared event used by the async helpers.
                            var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                            if (evt != null)
                            {
                                // Setting the data and notifying share one CallMethod, so a
                                // failure in either gives the HRESULT checked below.
                                var hres = COMUtils.CallMethod(() =>
                                {
                                    evt.SetEventData(status);
                                    pListener.Notify(evt);
                                }, false);

                                // Comprobamos si es un listener que ya no existe
                                if
                                    (hres == -2147023174 ||
                                    hres == -2147418105 || 
                                    hres == -2147418094 ||
                                    hres == -2147417848)
                                {
                                    toRemove.Add(pListener);
                                }
                            }
                        }
                    }

                    // Listeners are removed only after the loop, so the collection being
                    // enumerated is not changed mid-loop; RemoveStatusConnectionChange takes
                    // connectionStatusListenersLock again, which C# lock allows on the same
                    // thread.
                    foreach (INDKListener toRem in toRemove)
                    {
                        RemoveStatusConnectionChange(toRem);
                    }
                }
                catch
                {
                    // Esperemos poder capturar el error
                }
            }
        }

        private void TimerCheckTraffic_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "TimerCheckTraffic_Elapsed(): add get traffic task");
            // Each tick queues a GetTraffic task rather than fetching inline; it passes no
            // listener or options, and the queued lambda forwards the listeners argument AddTask
            // gives it into GetTrafficInfoAsync.
            AddTask(
                async (listeners, _params) =>
                {
                    await GetTrafficInfoAsync(tokenSource.Token, listeners, true);
                },
                null,
                null,
                TaskType.GetTraffic
            );
        }

        private void CallTrafficListeners(
            INDKStringMap mapTraficInfo
            )
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "CallTrafficListeners() Enter");
            // Mirrors the connection-status broadcast for TrafficInfoListeners, with its own lock
            // and the same HRESULT set for pruning.
            lock (trafficInfoListenersLock)
            {
                try
                {
                    List<INDKListener> toRemove = new List<INDKListener>();

                    foreach (INDKListener pListener in TrafficInfoListeners)
                    {
                        if (pListener != null)
                        {
                            var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                            if (evt != null)
                            {
                                var hres = COMUtils.CallMethod(() =>
                                {
                                    // The same map instance is set on every listener's event.
                                    evt.SetEventData(mapTraficInfo);
                                    pListener.Notify(evt);
                                }, false);

                                // Comprobamos si es un listener que ya no existe
                                if
                                    (hres == -2147023174 ||
                                    hres == -2147418105 ||
                                    hres == -2147418094 ||
                                    hres == -2147417848)
                                {
                                    toRemove.Add(pListener);
                                }
                            }
                        }
                    }

                    // Pruning happens after the loop for the same reason as in the status
                    // broadcast.
                    foreach (INDKListener toRem in toRemove)
                    {
                        RemoveTrafficInfoChange(toRem);
                    }
                }
                catch
                {
                    // Esperemos poder capturar el error
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "CallTrafficListeners() Exit");
        }

        private STSCallStatus RefreshStatusBanned(
            ConcurrentQueue<INDKListener> qListener
            )
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "RefreshStatusBanned(): Enter");

            // A token refresh is attempted only when calls are currently banned; otherwise the
            // result is None and nothing is refreshed.
            STSCallStatus result = (IsSTSCallsBanned())?
                (STSCallStatus)RefreshTokens() : STSCallStatus.None;

            // Checked again after any refresh, so listeners get the ban state as it stands
            // afterwards: if calls were banned and the refresh lifts the ban, listeners receive
            // false while the return value carries the refresh status.
            Boolean banned = IsSTSCallsBanned();

            // Send result to listeners
            if (qListener != null && qListener.Count > 0)
            {
                var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null)
                {
                    var hres = COMUtils.CallMethod(() => { evt.SetEventData(banned); }, false);
                    if (COMUtils.SUCCEEDED(hres))
                    {
                        foreach (var listener in qListener)
                        {
                            hres = COMUtils.CallMethod(() => { listener.Notify(evt); }, false);
                            if (COMUtils.SUCCEEDED(hres))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "RefreshStatusBannedAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "RefreshStatusBannedAsync(): Error result to listener. HRESULT {0:x}", hres);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "RefreshStatusBannedAsync(): Error result to listener. HRESULT {0:x}", hres);
                    }
                }
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "RefreshStatusBanned(): Exit");
            return result;
        }

        #region IUAService Members

        /// <summary>
        /// Activate
        /// </summary>
        public void Activate(INDKListener pListener, object vOptions)
        {
            // ndk is rebuilt on demand before anything uses it, as in the other IUAService members
            // here.
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, this.ppalDispatcher);
            }

            // Announces the connecting state once; a second Activate while vpnConnecting is still
            // true queues another task but does not broadcast status 3 again.
            if (!vpnConnecting)
            {
                vpnConnecting = true;
                _connectionService_VpnStateChanged((UInt32)3);
            }

            // The activation itself runs later through the task queue, and this method returns
            // without waiting; pListener and vOptions reach the queued lambda as its arguments.
            AddTask(
                async (listener, _params) =>
                {
                    await ActivateAsync(
                        tokenSource.Token,
                        listener,
                        _params
                    );
                },
                pListener,
                vOptions,
                TaskType.Activate
            );
        }

        /// <summary>
        /// Deactivate
        /// </summary>
        public void Deactivate(INDKListener pListener, object vOptions)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, this.ppalDispatcher);
            }

            // Mirrors Activate with status 1 and the vpnDisconnecting flag.
            if (!vpnDisconnecting)
            {
                vpnDisconnecting = true;
                _connectionService_VpnStateChanged((UInt32)1);
            }

            // Queued as a Deactivate task, so the result reaches pListener later rather than
            // through this call.
            AddTask(
                async (listener, _params) =>
                {
                    await DeactivateAsync(
                        tokenSource.Token,
                        listener,
                        _params
                    );
                },
                pListener,
                vOptions,
                TaskType.Deactivate
            );
        }

        /// <summary>
        /// Get current connection status
        /// </summary>
        public Object GetStatus()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, this.ppalDispatcher);
            }

            // Stays 0 if the checks below throw, so an exception reports as disconnected.
            UInt32 result = 0;
            try
            {
                // Status is connecting
                if (vpnConnecting)
                {
                    result = 3;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "GetStatus(): status 'connecting'");
                }
                // Status is disconnecting
                else if (vpnDisconnecting)
                {
                    result = 1;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "GetStatus(): status 'disconnecting'");
                }
                else
                {
                    // Connected needs both an SDK session and VPNActivated, and either one missing
                    // gives 0; connecting takes precedence over disconnecting, and both take
                    // precedence over this check.
                    result = HydraSdk.IsLoggedIn && VPNActivated ? (UInt32)2 : (UInt32)0;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "GetStatus(): status '{0}'", (result == 2)? "Connected" : "Disconnected");
                }
            }
            catch(Exception ex)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "GetStatus(): Exception ocurred. Exception info: <{0}>", ex.ToString());
            }

            // The UInt32 is boxed into Object for the COM caller.
            return result;
        }

        /// <summary>
        /// Add new listener to change connection status
        /// </summary>
        public void AddStatusConnectionChange(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, this.ppalDispatcher);
            }

            // Null is rejected before the lock is taken, so this method never puts null into the
            // listener set.
            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            lock (connectionStatusListenersLock)
            {
                try
                {
                    // Any exception from Add stays inside this method, so the caller cannot tell
                    // whether the registration succeeded.
                    ConnectionStatusListeners.Add(pListener);
                }
                catch
                {
                    // Esperemos poder capturar el error
                }
            }
        }

        /// <summary>
        /// Remove listener
        /// </summary>
        public void RemoveStatusConnectionChange(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, this.ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            lock (connectionStatusListenersLock)
            {
                try
                {
                    // Also called from the status broadcast to drop listeners whose Notify
                    // returned one of the listed HRESULTs.
                    ConnectionStatusListeners.Remove(pListener);
                }
                catch
                {
                    // Esperemos poder capturar el error
                }
            }
        }

        /// <summary>
        /// UpdateTokens
        /// </summary>
        public void UpdateTokens(object newToken, object newRefreshToken, object expirationUnixTime)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "UpdateTokens() Enter");
            // For each token, only whether it is null is logged, not its value.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "UpdateTokens() New token '{0}'", newToken == null ? "<null>" : "<hidden>");
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "UpdateTokens() New Alternate token '{0}'", newRefreshToken == null ? "<null>" : "<hidden>");
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Verbose, "UpdateTokens() Expiration date '{0}'", expirationUnixTime);

            // Config is written only when the new token differs from GetOAuthToken(), so an
            // unchanged token skips all three writes, refresh token and expiration included;
            // newToken must be a string or null, because the (String) cast throws otherwise.
            if (GetOAuthToken() != (String)newToken)
            {
                if (!ndk.Initialized)
                {
                    ndk = NDKProxy.getInstanceFromManaged(this, this.ppalDispatcher);
                }

                var configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
                if (configObj != null)
                {
                    // All three values are written in one CallMethod, so if an earlier write
                    // throws, the later ones are not made.
                    COMUtils.CallMethod(() =>
                    {
                        configObj.SetConfigValue(67148165, newToken);
                        configObj.SetConfigValue(67148166, newRefreshToken);
                        configObj.SetConfigValue(67148173, expirationUnixTime);
                    }, false);
                }
            }

            // oauthToken is set on every call that gets this far, whether or not the config was
            // written.
            this.oauthToken = newToken as String;
        }

        #endregion IUAService Members
    }
}
