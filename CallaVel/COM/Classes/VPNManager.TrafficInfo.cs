/*
 * Fetches the VPN account's remaining-traffic figures, caches them, and reports them to traffic
 * listeners and to caller-supplied COM listeners through one event. GetTrafficInfoAsync logs in
 * when needed and reads either a recent cached response or a fresh server response. It adjusts the
 * unlimited flag during a grace hour after an upgrade, clamps negative figures, and passes limited
 * accounts to CheckIfNecesarySendNotification. That method decides whether to show an "exceeded"
 * or a "percentage reached" notification, gated by launch flags and the date of the last launch,
 * and deactivates an active VPN when nothing remains. Shared fields carry the cache, timestamps
 * and notification flags between calls, and most of them are mirrored into CfgStore.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using PSUAConsole.GUI;
using PSUAConsole.Prop;
using PSUAConsole.Res;
using BridaRex.Utils;
using PSUAConsoleModelView.Boundary.VPN;
using PSUAConsoleModelView.Entities.VPN;
using PSUAConsoleModelView.GUI;
using Hydra.Sdk.Backend.Parameter;
using Hydra.Sdk.Backend.Response;
using Hydra.Sdk.Backend.Misc;
using Hydra.Sdk.Common;
using Hydra.Sdk.Exceptions;
using Hydra.Sdk.Windows;
using NdkCoreApiLib;
using System.Collections.Generic;
using Hydra.Sdk.LogicLib;
using System.Collections.Concurrent;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// The returned COM string map holds Result, TrafficIsUnlimited, TrafficLimit,
        /// TrafficRemaining, TrafficStart and TrafficUsed only after a successful response has been
        /// read. On failure paths it stays empty, and it is null if the NDK could not create it, so
        /// failure codes reach callers only through the event sent to qListener. reentrancy allows
        /// one relogin-and-retry on an invalid token, and force clears and bypasses the cache.
        /// </summary>
        private async Task<INDKStringMap> GetTrafficInfoAsync(
            CancellationToken token, 
            ConcurrentQueue<INDKListener> qListener, 
            bool reentrancy = true, 
            bool force = false)
        {
            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_VERBOSE, "GetTrafficInfoAsync() Enter. Reentrancy {0}", reentrancy.ToString());
            // resOp stays 0 on success; each failure path below overwrites it, and its final value
            // becomes the event's error code.
            uint resOp = 0;
            string messageException = "";
            // The map is created before any check so that the cancelled and failed paths can still
            // send it to listeners; if the cast yields null, the fetch is skipped and null is
            // returned.
            INDKStringMap mapTrafficInfo = ndk.getObject("Ndk.StringMap") as INDKStringMap;

            // A token already cancelled on entry skips both login and fetch; listeners still get
            // an event with code 13 and an empty map.
            if (token.IsCancellationRequested)
            {
                resOp = 13;
                messageException = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    // A background login runs first when the SDK session is absent; its result
                    // code and extended text are kept, and a nonzero code stops the fetch because
                    // the next condition requires resOp to be 0.
                    if (!HydraSdk.IsLoggedIn)
                    {
                        ResultOperations resultLogin = await Login(token, background: true);
                        resOp = resultLogin.Result;
                        messageException = resultLogin.ExtendedResult;
                    }

                    if (resOp == 0 && mapTrafficInfo != null)
                    {
                        GetRemainingTrafficResponse trafInfo = null;

                        // Clearing the cache field means that a failed forced fetch also leaves no
                        // cached response for later calls.
                        if (force)
                        {
                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Force is true. Delete cache");
                            cacheTrafInfo = null;
                        }

                        /// If is Offline use cache
                        int nCacheValue = offlineTraffic ? 60 : 20;

                        // The cached response is reused only while fewer than nCacheValue seconds
                        // have passed since the last online fetch: 60 when the offline flag is
                        // set, otherwise 20. For example, with the last fetch at timestamp 1000
                        // and the flag clear, a call at 1015 reuses the cache (15 < 20), and a
                        // call at 1021 asks the server. A zero previous timestamp means no online
                        // fetch has been recorded, so the server is asked.
                        bool bUseCached = false;
                        if (!force &&
                            cacheTrafInfo != null &&
                            prevTimestampCheckTypeTraffic != 0 &&
                            TimeUtils.DateTimeToUnixTimestamp(DateTime.Now) - prevTimestampCheckTypeTraffic < nCacheValue)
                        {
                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Use cached traffic info values. Offline traffic status {0}",
                                offlineTraffic.ToString());
                            trafInfo = cacheTrafInfo;
                            bUseCached = true;
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() get  online traffic info values");
                            try
                            {
                                // Errors thrown by the SDK call are caught here and leave trafInfo
                                // null; the null branch further down then sets 13 if cancellation
                                // was requested, or keeps 5 with this exception text.
                                trafInfo = await SDKHydraCall<GetRemainingTrafficResponse, GetRemaningTrafficParam>(
                                    c => HydraSdk.HydraAPIClient.GetRemainingTrafficAsync(
                                        tokenSource.Token, "GetRemainingTraffic"), "GetRemainingTraffic", tokenSource.Token, null, true);
                            }
                            catch (Exception ex)
                            {
                                resOp = 5;
                                messageException = ex.ToString();
                            }
                        }

                        if (trafInfo != null)
                        {
                            // This summary overwrites any earlier message, so even a successful
                            // call carries the server's result, error and raw text into the
                            // listener event.
                            messageException = string.Format("GetRemainingTraffic Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", trafInfo.Result.ToString(), trafInfo.Error, trafInfo.RawResult);
                            // Either success indicator is accepted, and only a response that
                            // passes here is written to the cache.
                            if (trafInfo.IsSuccess || trafInfo.Result == ResponseResult.ResultOk)
                            {
                                /// Cache last
                                cacheTrafInfo = trafInfo;

                                Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Traffic is unlimited: {0}",
                                    trafInfo.IsUnlimited.ToString());
                                Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Traffic limit: {0}",
                                    trafInfo.TrafficLimit);
                                Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Traffic Remaining: {0}",
                                    trafInfo.TrafficRemaining);
                                Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Traffic Start: {0}",
                                    trafInfo.TrafficStart);
                                Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Traffic Used: {0}",
                                    trafInfo.TrafficUsed);

                                // Service types above 1 are treated as the paid tier, the same
                                // test the invalid-token branch uses to choose code 12.
                                bool bIsPro = (CurrentServiceVPNType > 1);
                                /// If unlimited response is false but client can be PRO,
                                /// check if start time is > 1hr, and if it is, then interprets
                                /// the traffic information is unlimited
                                if (!trafInfo.IsUnlimited && (timestampIamPro != 0) && bIsPro)
                                {
                                    // This is the grace hour: while fewer than 3600 seconds have
                                    // passed since timestampIamPro, a limited answer from the
                                    // server is reported as unlimited. For example, with
                                    // timestampIamPro at 50000 the override holds until local time
                                    // passes the moment that 53600 converts to. After that, the
                                    // server's value is taken and a tracker event records that the
                                    // grace time ran out.
                                    if (TimeUtils.UnixTimeToLocalDateTime(timestampIamPro + 3600) > DateTime.Now)
                                    {
                                        Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() force to return unlimited. VPN Pro converted datetime: {0}, Date Now: {1}",
                                        TimeUtils.UnixTimeToLocalDateTime(timestampIamPro).ToString(), DateTime.Now);
                                        isTrafficUnlimited = true;
                                    }
                                    else
                                    {
                                        /// Time to be unlimited has been exceeded. Launch dialog
                                        isTrafficUnlimited = trafInfo.IsUnlimited;
                                        string toolsProperty = "";
                                        // The tracker event's property string is built from a
                                        // resource text through the dispatcher helper.
                                        DoActionOnPrincipalDispatchter(() =>
                                        {
                                            toolsProperty += ClienteConsoleRes.LOCAL_VPN_PRO_INFO_VALIDITY_MESSAGE_CHEQUEO_TRAFICO_LIMIT;
                                        });
                                        GoogleTracker.trackEvent(toolsProperty, GoogleTracker.EVENT_CATEGORY_VPN,
                                               GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_ERRORS, "FAKE_UNLIMITED_TIME_EXCEEDED");
                                    }
                                }                                
                                else
                                {
                                    /// Register if time between purchasing and traffic is unlimited
                                    isTrafficUnlimited = trafInfo.IsUnlimited;
                                    // This branch is reached when the server reports unlimited,
                                    // when the account is not treated as paid, or when no upgrade
                                    // timestamp is stored. A stored timestamp is consumed once: it
                                    // is cleared in memory and in the configuration store, and the
                                    // elapsed seconds are sent as a timing event.
                                    if (timestampIamPro != 0)
                                    {
                                        // The value is copied before the field is zeroed so that
                                        // the elapsed time and the event text can still use it.
                                        double timestampSt = timestampIamPro;
                                        timestampIamPro = 0;
                                        CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_VPN_PRO_TIMESTAMP_SUCCESS, Convert.ToInt64(0));
                                        // The elapsed time is the current timestamp minus the
                                        // truncated upgrade timestamp; an upgrade at 50000.7
                                        // checked at 50300 gives 300.
                                        long timeNeededToSetStorageVPNPro = 0;
                                        /// Register time needed to change to unlimited
                                        timeNeededToSetStorageVPNPro = TimeUtils.CurrentUnixTimestamp() - (long)Math.Truncate(timestampSt);
                                        string toolsProperty = "";
                                        DoActionOnPrincipalDispatchter(() =>
                                        {
                                            toolsProperty += " VPNProTimestampNow:" + TimeUtils.CurrentUnixTimestamp().ToString() +
                                            " VPNProTimestamp:" + timestampSt.ToString() +
                                            " VPNProTimestamp-Truncate:" + ((long)Math.Truncate(timestampSt)).ToString() +
                                            " VPNProTimestampDiff:" + (TimeUtils.CurrentUnixTimestamp() - (long)Math.Truncate(timestampSt)).ToString() +
                                            " TrafficIsUnlimited:" + trafInfo.IsUnlimited.ToString() +
                                            " TrafficLimit:" + trafInfo.TrafficLimit +
                                            " TrafficRemaining:" + trafInfo.TrafficRemaining +
                                            " TrafficStart:" + trafInfo.TrafficStart +
                                            " TrafficUsed:" + trafInfo.TrafficUsed;
                                        });
                                        // Convert.ToInt32 throws OverflowException when the
                                        // elapsed value falls outside the int range, which sends
                                        // the exception event instead of a timing event.
                                        try
                                        {
                                            int secondsNeeded = Convert.ToInt32(timeNeededToSetStorageVPNPro);
                                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync(): Time needed to change to unlimited: {0}", secondsNeeded.ToString());
                                            // Elapsed times under 600 seconds go to the normal
                                            // timing action and longer ones go to the "too much"
                                            // action; 300 seconds, for instance, takes the first
                                            // branch.
                                            if (secondsNeeded < 600) /// Less than 10 minutes
                                            {
                                                GoogleTracker.trackEvent(toolsProperty, GoogleTracker.EVENT_CATEGORY_VPN,
                                                GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED, null, secondsNeeded.ToString());
                                            }
                                            else
                                            {
                                                GoogleTracker.trackEvent(toolsProperty, GoogleTracker.EVENT_CATEGORY_VPN,
                                                GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_TOO_MUCH, null, secondsNeeded.ToString());
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync(): Error converting {0} time to seconds. Exception: {1}", timeNeededToSetStorageVPNPro.ToString(), ex.ToString());
                                            GoogleTracker.trackEvent(toolsProperty, GoogleTracker.EVENT_CATEGORY_VPN,
                                                GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_EXCEPTION, ex.Message, null);
                                        }
                                    }
                                }

                                /// Update timer for next request according to state
                                UpdateCheckTraffictTimer();

                                // Only a fresh server answer restarts the cache window; a cache
                                // hit leaves the timestamp untouched, so repeated calls cannot
                                // keep an old response alive past the window.
                                if (!bUseCached)
                                {
                                    /// Recache last online time requested
                                    prevTimestampCheckTypeTraffic = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                                }

                                /// Check constraints
                                /// If remaining traffic lesser than zero, set zero
                                ///
                                trafInfo.TrafficRemaining = Math.Max(0, trafInfo.TrafficRemaining);
                                /// If traffic used lesser than zero, convert to zero
                                trafInfo.TrafficUsed = Math.Max(0, trafInfo.TrafficUsed);

                                // The clamps above also change the cached object, because trafInfo
                                // and the cache refer to the same response. Notifications are
                                // checked only for limited accounts with a positive limit, so a
                                // zero limit never reaches the percentage comparison. The async
                                // void call is not awaited: it runs until its first await, and
                                // then this method continues filling the map.
                                if (!isTrafficUnlimited && trafInfo.TrafficLimit > 0)
                                {
                                    /// Recalculate
                                    CheckIfNecesarySendNotification(trafInfo);
                                }

                                /// No cachea si la respuesta ha sido offline
                                if (!VPNActivated)
                                {
                                    // Setting this flag when the VPN is not active makes later
                                    // calls use the 60-second cache window.
                                    offlineTraffic = true;
                                }

                                // Result is 0 on this path. TrafficIsUnlimited comes from the
                                // field, so it reflects the grace-hour override rather than the
                                // raw server value.
                                mapTrafficInfo.SetElement("Result", resOp);
                                mapTrafficInfo.SetElement("TrafficIsUnlimited", isTrafficUnlimited);
                                mapTrafficInfo.SetElement("TrafficLimit", trafInfo.TrafficLimit);
                                mapTrafficInfo.SetElement("TrafficRemaining", trafInfo.TrafficRemaining);
                                mapTrafficInfo.SetElement("TrafficStart", trafInfo.TrafficStart);
                                mapTrafficInfo.SetElement("TrafficUsed", trafInfo.TrafficUsed);
                                // Registered traffic listeners hear only successful results; the
                                // qListener event below is also sent for failures.
                                CallTrafficListeners(mapTrafficInfo);
                            }
                            else if (trafInfo.Result == ResponseResult.ResultTrafficConsumedInvalidToken)
                            {
                                // This response result maps to code 15 without any relogin
                                // attempt.
                                resOp = 15;
                            }
                            else
                            {
                                /// Failed
                                resOp = 5;
                                // Other failures get code 5 unless the token check changes it.
                                // With reentrancy allowed, a successful relogin leads to one retry
                                // with reentrancy off. That retry sends its own listener event and
                                // its map is returned directly, so this call sends none. A null or
                                // nonzero relogin result leaves code 5.
                                if (IsTokenInvalid(trafInfo))
                                {
                                    if (reentrancy)
                                    {
                                        /// Relogin and try access info      
                                        ResultOperations resultLoginInvalid = await Relogin(token);

                                        if (resultLoginInvalid != null && resultLoginInvalid.Result == 0)
                                        {
                                            return await GetTrafficInfoAsync(token, qListener, false);
                                        }
                                    }
                                    else
                                    {
                                        // On the retry, or whenever reentrancy is off, a paid-tier
                                        // account reports code 12 instead of 5.
                                        if (CurrentServiceVPNType > 1)
                                        {
                                            /// If founded invalid token and plugin must be enabled
                                            /// return this result.
                                            resOp = 12;
                                        }                                        
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A null response means the SDK call threw or returned nothing;
                            // cancellation takes precedence and yields 13, otherwise the code is
                            // 5.
                            if (token.IsCancellationRequested)
                            {
                                resOp = 13;
                                messageException = "Task is cancelled by token source";
                            }
                            else
                            {
                                resOp = 5;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Anything thrown by login, the grace-hour handling, the notification check or
                    // the traffic listener call lands here as code 5 with the exception text.
                    resOp = 5;
                    messageException = ex.ToString();
                }
            }

            // One event is built and shared by every listener in the queue. It carries resOp and
            // messageException as its error and the map as its data, so failures are reported even
            // when the map is empty.
            if (qListener != null && qListener.Count > 0)
            {
                INDKEvent evt = ndk.getObject("Ndk.Event") as INDKEvent;

                if (evt != null && mapTrafficInfo != null)
                {
                    // CallMethod returns an HRESULT; if setting up the event fails, only an error
                    // is logged and no listener is notified.
                    int eventHResult = COMUtils.CallMethod(() =>
                    {
                        evt.SetType(NDK_EVENT_TYPE.NDK_EV_TYPE_NDK_INFO_CHANGED);
                        evt.SetError((int)resOp, messageException);
                        evt.SetData(mapTrafficInfo);
                    }, isAlreadyInApp: false);

                    if (COMUtils.SUCCEEDED(eventHResult))
                    {
                        // Enumerating a ConcurrentQueue walks a snapshot, so listeners added
                        // during the loop are not notified; a failing listener is only logged, and
                        // the loop continues.
                        foreach (INDKListener listener in qListener)
                        {
                            eventHResult = COMUtils.CallMethod(() =>
                            {
                                listener.NotifyEvent(evt);
                            }, isAlreadyInApp: false);

                            if (COMUtils.SUCCEEDED(eventHResult))
                            {
                                Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_ERROR, "GetTrafficInfoAsync(): Error result to listener. HRESULT {0:x}", eventHResult);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_ERROR, "GetTrafficInfoAsync(): Error result to listener. HRESULT {0:x}", eventHResult);
                    }

                }
            }

            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "GetTrafficInfoAsync() Result: {0} Extended Result: <{1}>",
                resOp, messageException);

            // Callers get a null map only when NDK creation failed, and an empty map on failure
            // paths.
            return mapTrafficInfo;
        }

        /// <remarks>If VPN Hydra Pro, not process</remarks>
        private async void CheckIfNecesarySendNotification(GetRemainingTrafficResponse trafInfo)
        {
            // Decides whether to show a traffic notification for a limited account and, when
            // nothing remains, deactivates an active VPN. The method is async void, so its caller
            // resumes at the first await and does not wait for the rest. Notifications are
            // launched directly when a GUI client is registered; otherwise a deferred task is
            // queued that re-checks the daily condition when it is started.
            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_VERBOSE, "CheckIfNecesarySendNotification() Enter");
            // It can't happens. Reserved for Free version
            if (!trafInfo.IsUnlimited)
            {
                //Get num registered clients. If 0 not do nothing
                int countClientRegistered = 0;
                // The count stays 0 when the session manager cannot be obtained, which sends
                // notifications down the deferred-task path.
                IUASessionManager sessionMgr = ndk.getObject("UA.SessionManager") as IUASessionManager;

                if (sessionMgr != null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        sessionMgr.GetRegisteredClientsCount(ref countClientRegistered);
                    });
                }

                uint percentToNotify = GetTrafficPercentForNotify();
                // percentRemaining is the fraction of the limit at which the warning fires, with
                // the configured percent capped at 100. For example, a setting of 80 gives (100 -
                // 80) / 100 = 0.2, so with a limit of 1000 the warning branch is taken once
                // remaining is 200 or less. A setting of 120 is capped to 100 and gives 0, which
                // matches only zero remaining, a case the exceeded branch takes first.
                double percentRemaining = (100 - Math.Min(100, GetTrafficPercentForNotify())) / 100.0;

                /// New notif of rechead notifs have percentage remaining
                if (trafInfo.TrafficRemaining != 0 &&
                    blaunchedNotifLimitExceedTrafficConsumedTime)
                {
                    /// Data updated. Reset notification launched
                    blaunchedNotifLimitExceedTrafficConsumedTime = false;
                    // Once traffic is available again, the exceeded flag is cleared in memory and
                    // in the store, so a later exhaustion can notify again, still subject to the
                    // date check.
                    CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_EXCEEDED_NOTIFICATION_LAUNCHED, false);
                }

                /// Traffic limit exceeded
                if (trafInfo.TrafficRemaining == 0)
                {
                    Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() traffic limit exceeded");
                    Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() last launchedNotifLimitExceedTrafficConsumedTime <{0}>", launchedNotifLimitExceedTrafficConsumedTime.ToString());
                    Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() DateTime now <{0}>", DateTime.Now.ToString());

                    // With nothing left, an active VPN is deactivated with a SourceName option;
                    // this await is where the caller of this method resumes.
                    if (VPNActivated)
                    {
                        /// Desactivate VPN Client
                        INDKStringMap mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                        if (mapOptions != null)
                        {
                            COMUtils.CallMethod(() =>
                            {
                                mapOptions.SetElement("SourceName", "PSUAService");
                            });
                        }

                        await DeactivateAsync(tokenSource.Token, null, mapOptions, true);
                    }

                    // The exceeded notification fires only if none was launched on today's
                    // calendar date and the flag is clear; because calendar dates are compared, a
                    // launch late yesterday still allows one today.
                    if (launchedNotifLimitExceedTrafficConsumedTime.Date < DateTime.Now.Date &&
                        !blaunchedNotifLimitExceedTrafficConsumedTime)
                    {
                        // Marking the percentage warning as launched today keeps it from also
                        // firing later that day once the account is exhausted; both the flag and
                        // its timestamp are persisted.
                        if (!blaunchedNotifRemainingPercentTrafficConsumedTime)
                        {
                            /// Generic traffix exceeded notified
                            blaunchedNotifRemainingPercentTrafficConsumedTime = true;
                            launchedNotifRemainingPercentTrafficConsumedTime = DateTime.Now;
                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_REACHED_LIMIT_TIMESTAMP_NOTIFICATION_LAUNCHED, Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifRemainingPercentTrafficConsumedTime)));
                            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_REACHED_PERCENT_NOTIFICATION_LAUNCHED, true);
                        }

                        /// Build params
                        List<Tuple<string, object>> lstProperties = new List<Tuple<string, object>>();
                        lstProperties.Add(Tuple.Create<string, object>("TrafficLimit", trafInfo.TrafficLimit));
                        lstProperties.Add(Tuple.Create<string, object>("TrafficRemaining", trafInfo.TrafficRemaining));
                        lstProperties.Add(Tuple.Create<string, object>("TrafficUsed", trafInfo.TrafficUsed));

                        /// If notif launched condition - GUI client registered
                        /// If no client registred, add launch task
                        if (countClientRegistered > 0)
                        {
                            // The notification is launched at once, and the flag, timestamp and
                            // store entries change only if LaunchNotification reports success, so
                            // a failed launch is tried again on the next check.
                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() launch traffic limit exceeded notification");
                            if (LaunchNotification(67147787u,
                                                    lstProperties))
                            {
                                blaunchedNotifLimitExceedTrafficConsumedTime = true;
                                /// Save time stamp of launched notification
                                launchedNotifLimitExceedTrafficConsumedTime = DateTime.Now;
                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_EXCEEDED_TIMESTAMP_NOTIFICATION_LAUNCHED, Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifLimitExceedTrafficConsumedTime)));
                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_EXCEEDED_NOTIFICATION_LAUNCHED, true);
                            }
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() No client registered for notify. Add traffic notif pending task");
                            // Additions to the pending list are serialized by pendingTaskLock;
                            // errors while creating or adding the task are swallowed, and the
                            // notification is then dropped.
                            lock (pendingTaskLock)
                            {
                                try
                                {
                                    // The task is constructed but not started, so its body runs
                                    // only when something starts it from listNotifPendingTask. It
                                    // receives the properties as its state object and re-checks
                                    // the daily condition at that time, so a notification launched
                                    // in the meantime is not repeated.
                                    Task task = new Task(obj =>
                                    {
                                        if (launchedNotifLimitExceedTrafficConsumedTime.Date < DateTime.Now.Date &&
                                            !blaunchedNotifLimitExceedTrafficConsumedTime)
                                        {
                                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() launch traffic limit exceeded notification");
                                            if (LaunchNotification(67147787u,
                                            obj as List<Tuple<string, object>>))
                                            {
                                                blaunchedNotifLimitExceedTrafficConsumedTime = true;
                                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_EXCEEDED_TIMESTAMP_NOTIFICATION_LAUNCHED, Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifLimitExceedTrafficConsumedTime)));
                                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_EXCEEDED_NOTIFICATION_LAUNCHED, true);
                                                /// Reset
                                                launchedNotifLimitExceedTrafficConsumedTime = DateTime.Now;
                                            }
                                        }
                                    }, lstProperties);

                                    listNotifPendingTask.Add(task);
                                }
                                catch
                                {
                                    /// Do nothing
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when an exceeded notification already went out today or the flag
                        // is still set; an active VPN has still been deactivated above.
                        Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() traffic limit exceeded notification already launched");
                    }
                }
                /// Traffic limit will be reached
                else if (trafInfo.TrafficLimit * percentRemaining >= trafInfo.TrafficRemaining)
                {
                       // Reached when some traffic remains but no more than the limit times
                       // percentRemaining; the warning is gated by the date of the last percentage
                       // notification.
                       Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() last launchedNotifRemainingPercentTrafficConsumedTime <{0}>", launchedNotifRemainingPercentTrafficConsumedTime.ToString());
                       Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() DateTime now <{0}>", DateTime.Now.ToString());

                    /// New notif of rechead notifs have percentage remaining
                    if (launchedNotifRemainingPercentTrafficConsumedTime.Date < DateTime.Now.Date &&
                        !blaunchedNotifLimitExceedTrafficConsumedTime)
                    {
                        // Unlike the exceeded notification, this one carries the configured
                        // percent as an extra TrafficPercent property.
                        Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() traffic used exceeded percentage defined");

                        /// Build params
                        List<Tuple<string, object>> lstProperties = new List<Tuple<string, object>>();
                        lstProperties.Add(Tuple.Create<string, object>("TrafficPercent", percentToNotify));
                        lstProperties.Add(Tuple.Create<string, object>("TrafficLimit", trafInfo.TrafficLimit));
                        lstProperties.Add(Tuple.Create<string, object>("TrafficRemaining", trafInfo.TrafficRemaining));
                        lstProperties.Add(Tuple.Create<string, object>("TrafficUsed", trafInfo.TrafficUsed));

                        /// If notif launched condition - GUI client registered
                        /// If no client registred, add launch task
                        if (countClientRegistered > 0)
                        {
                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification(): launch  traffic used exceeded percentage defined notification");
                            // As on the exceeded path, the flag, timestamp and store entries
                            // change only after a successful launch.
                            if (LaunchNotification(67147787u,
                            lstProperties))
                            {
                                blaunchedNotifRemainingPercentTrafficConsumedTime = true;
                                /// Save time stamp of launched notification
                                launchedNotifRemainingPercentTrafficConsumedTime = DateTime.Now;
                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_REACHED_LIMIT_TIMESTAMP_NOTIFICATION_LAUNCHED, Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifRemainingPercentTrafficConsumedTime)));
                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_REACHED_PERCENT_NOTIFICATION_LAUNCHED, true);
                            }
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification() No client registered for notify. Add traffic notif pending task");
                            lock (pendingTaskLock)
                            {
                                try
                                {
                                    // Deferred copy of the warning: when started, it re-checks the
                                    // percentage date and the exceeded flag, then records the
                                    // launch the same way as the direct path.
                                    Task task = new Task(obj =>
                                    {
                                        if (launchedNotifRemainingPercentTrafficConsumedTime.Date < DateTime.Now.Date &&
                                            !blaunchedNotifLimitExceedTrafficConsumedTime)
                                        {
                                            Logger.GetLogger().TraceMessage(ConsoleTraceArea.VPN_CLIENT_AREA, Logger.LogLevel.LOG_LEVEL_INFO, "CheckIfNecesarySendNotification(): launch  traffic used exceeded percentage defined notification");
                                            if (LaunchNotification(67147787u,
                                            obj as List<Tuple<string, object>>))
                                            {
                                                blaunchedNotifRemainingPercentTrafficConsumedTime = true;
                                                /// Save time stamp of launched notification
                                                launchedNotifRemainingPercentTrafficConsumedTime = DateTime.Now;
                                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_REACHED_LIMIT_TIMESTAMP_NOTIFICATION_LAUNCHED, Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifRemainingPercentTrafficConsumedTime)));
                                                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_REACHED_PERCENT_NOTIFICATION_LAUNCHED, true);

                                            }
                                        }
                                    }, lstProperties);

                                    listNotifPendingTask.Add(task);
                                }
                                catch
                                {
                                    /// Do nothing
                                }
                            }
                        }
                    }
                }
                else if (blaunchedNotifRemainingPercentTrafficConsumedTime)
                {
                    /// Data updated. Reset notification launched
                    blaunchedNotifRemainingPercentTrafficConsumedTime = false;
                    // Once remaining traffic rises above the warning threshold, the percentage
                    // flag is cleared in memory and in the store. The timestamp is kept, so a new
                    // warning still waits for the next calendar day.
                    CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_REACHED_PERCENT_NOTIFICATION_LAUNCHED, false);
                }
            }
        }
    }
}
