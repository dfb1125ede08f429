/*
 * Fetches the account's VPN traffic figures, stops an active VPN, reads a registry flag that asks
 * for a system restart, and runs an STS login that reports success as a bool. GetTrafficInfoAsync
 * serves traffic data from a cache while it is younger than one hour online or four hours offline;
 * otherwise it asks the REST endpoint, falls back to a gRPC call through the unified SDK, and can
 * retry once after a relogin. Both async methods end the same way: they put their result code and
 * message into an NDK map, wrap it in an event and notify each queued listener. Traffic state such
 * as the cache, its timestamp, the offline flag, the unlimited flag and the Pro-switch timestamp
 * lives in fields shared with the rest of VPNManager.
 */
using ConsoleCommonWpfLib;
using ConsoleCommonWpfLib.Utils;
using DotNetOpenAuth.OAuth2;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using NdkCoreApiLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PSCC.Helpers;
using PSCC.WebClient;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using PSUAConsole;
using BridaRex.Utils;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using static PSUAApiLib.Constants;
using UnifiedSDK;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Core.RPC;

namespace VELROBEX
{
    public partial class VPNManager : PSCCGUIUtilsLib.IVPNManager, PSUAApiLib.IUAService
    {
        #region Private Methods

        /// <summary>
        /// This method is used to get the current traffic information
        /// </summary>
        /// <param name="token">Cancellation token of the task</param>
        /// <param name="qListener">Listeners to notify with the result</param>
        /// <param name="reentrancy">Allows a relogin and a second attempt when the token is invalid</param>
        /// <param name="force">Ignores the cached traffic info</param>
        /// <returns>
        /// A map with the next fields:
        /// Result, TrafficIsUnlimited, TrafficLimit, TrafficRemaining, TrafficStart and TrafficUsed.
        /// </returns>
        private async Task<INDKStringMap> GetTrafficInfoAsync(CancellationToken token, ConcurrentQueue<INDKListener> qListener, bool reentrancy = true, bool force = false)
        {
            // Reentrancy is logged so that the relogin retry can be told apart from the first call
            // in traces.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.QUITE_VERBOSE, string.Format("GetTrafficInfoAsync() Enter. Reentrancy {0}", reentrancy.ToString()));

            // Zero means success; later steps overwrite it only on failure, and the final value is
            // both written into the map and sent to listeners.
            uint resOp = 0;
            string messageException = "";

            // The map is created before any work so that failures can still be reported in it; if
            // the NDK returns null, the fetch block is skipped and null is returned.
            var mapTrafficInfo = ndk.getObject("Ndk.StringMap") as INDKStringMap;

            // A cancellation requested before any work is reported as INVALID_PARAM, with no login
            // or network call.
            if (token.IsCancellationRequested)
            {
                resOp = (uint)ModuleRetCode.INVALID_PARAM;
                messageException = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    // A login happens only when no session exists; a failed login keeps its code
                    // and message, which skips the fetch but still reaches the listeners below.
                    if (!isLoggedIn)
                    {
                        ResultOperations resLogin = await Login(token, true);

                        resOp = resLogin.Result;
                        messageException = resLogin.ExtendedResult;
                    }

                    if (resOp == 0 && mapTrafficInfo != null)
                    {
                        // Clearing the cache also makes the cache condition below fail; the old
                        // data is dropped even if the new fetch then fails.
                        if (force)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() Force is true. Delete cache");

                            //Delete cache object
                            cacheTrafInfo = null;
                        }

                        // Cache lifetime in seconds: 14400 (four hours) when traffic is marked
                        // offline, 3600 (one hour) otherwise. Example: last fetch at T, now T+2000
                        // while online, 2000 < 3600, so the cached response is reused.
                        int timeOut = offlineTraffic ? 14400 : 3600;

                        bool bUseCached = false;
                        GetRemainingTrafficResponse trafInfo;
                        // All four conditions must hold; a timestamp of 0 means no fresh fetch has
                        // been recorded yet.
                        if ((force == false) && cacheTrafInfo != null && prevTimestampCheckTypeTraffic != 0 &&
                            TimeUtils.DateTimeToUnixTimestamp(DateTime.Now) - prevTimestampCheckTypeTraffic < timeOut)
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, string.Format("GetTrafficInfoAsync() Use cached traffic info values. Offline traffic status {0}", offlineTraffic.ToString()));
                            trafInfo = cacheTrafInfo;
                            bUseCached = true;
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() get  online traffic info values");
                            // Call the method to get traffic using REST
                            trafInfo = await GetTrafficByRestAPI(sdkAccessToken).ConfigureAwait(false);

                            // If the call to the REST method fails, try using gRPC
                            if (trafInfo == null)
                            {
                                // If the gRPC call throws, trafInfo stays null and the null branch
                                // further down sets the final error code.
                                try
                                {
                                    var vpnRequest = new UnifiedSDK.Core.RPC.Vpn.GetRemainingTrafficRequest()
                                    {
                                        AccessToken = sdkAccessToken,
                                    };

                                    // The request is passed as the generic parameter and cast back
                                    // inside the lambda, so the same wrapper can serve other SDK
                                    // calls.
                                    trafInfo = await SDKUnifiedCall<UnifiedSDK.Core.RPC.Vpn.GetRemainingTrafficResponse, GetRemainingTrafficRequest>(async (_params) =>
                                    {
                                        return await UnifiedSdkObject.GetRemainingTrafficAsync(_params as UnifiedSDK.Core.RPC.Vpn.GetRemainingTrafficRequest).ConfigureAwait(false);
                                    }, "GetRemainingTraffic", GetSafeToken(), vpnRequest, true, true);
                                }
                                catch (Exception e)
                                {
                                    resOp = (uint)ModuleRetCode.HTTP_REQUEST_ERROR;
                                    messageException = e.ToString();
                                }
                            }
                        }

                        if (trafInfo != null)
                        {
                            // This replaces any message from the login step, so listeners see the
                            // server's result and message whenever a response arrived.
                            messageException = string.Format("GetRemainingTraffic Result: <{0}>, Message: <{1}>", trafInfo.Result.ToString(), trafInfo.Message);
                            // FAKE_UNLIMITED is handled like SUCCESS; the response's own
                            // IsUnlimited flag and the Pro grace logic decide what is reported.
                            if (trafInfo.Result == ResponseResult.SUCCESS ||
                                trafInfo.Result == ResponseResult.FAKE_UNLIMITED)
                            {
                                if (!bUseCached)
                                {
                                    // Only a fresh fetch clears the traffic-changed flag; reusing
                                    // the cache leaves it as it was.
                                    hasTrafficChanged = false;
                                }

                                cacheTrafInfo = trafInfo;

                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() Traffic is unlimited: " + trafInfo.IsUnlimited.ToString());
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() Traffic limit: " + trafInfo.TrafficLimit.ToString());
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() Traffic Remaining: " + trafInfo.TrafficRemaining.ToString());
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() Traffic Start: " + trafInfo.TrafficStart.ToString());
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() Traffic Used: " + trafInfo.TrafficUsed.ToString());
                                // Any service type above basic counts as Pro.
                                bool isVpnPro = CurrentServiceVPNType > (uint)CChronoVPN_ServiceType.SVT_BASIC_VPN;
                                // A non-zero timestampIamPro marks a recent switch to Pro while
                                // the server still reports limited traffic.
                                if (trafInfo.IsUnlimited == false && timestampIamPro != 0 && isVpnPro)
                                {
                                    // Grace window of one hour from the switch. Example: switch at
                                    // 10:00, check at 10:30, so unlimited is forced; check at
                                    // 11:15, so the server value is used and a tracker event is
                                    // sent. The timestamp is not cleared in either branch, so
                                    // later calls repeat this test.
                                    if (TimeUtils.UnixTimeToLocalDateTime(timestampIamPro + (int)TimeUtils.TIMER_DEFS.SECONDS_IN_HOUR) > DateTime.Now) //1 hour after trial started force unlimited
                                    {
                                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, string.Format("GetTrafficInfoAsync() force to return unlimited. VPN Pro converted datetime: {0}, Date Now: {1}",
                                            TimeUtils.UnixTimeToLocalDateTime(timestampIamPro).ToString(), DateTime.Now));
                                        isTrafficUnlimited = true;
                                    }
                                    else //Don't force unlimited because is time drift probably more than 1 hour
                                    {
                                        isTrafficUnlimited = trafInfo.IsUnlimited;
                                        GoogleTracker.trackEvent(ToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_ERRORS, "FAKE_UNLIMITED_TIME_EXCEEDED");
                                    }
                                }
                                else
                                {
                                    // Reached when the server reports unlimited, when there is no
                                    // Pro-switch timestamp, or when the service is not Pro.
                                    isTrafficUnlimited = trafInfo.IsUnlimited;
                                    //If timestamp doen't reach limit we need to reset it because if user re-enter VPN tab we should call forceUnlimited the first time only
                                    if (timestampIamPro != 0)
                                    {
                                        // The old timestamp is kept in a local before the field
                                        // and the persisted config value are zeroed, so the grace
                                        // logic does not run again on the next call or after a
                                        // restart.
                                        double now = timestampIamPro;
                                        timestampIamPro = 0;
                                        CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_VPN_UTC_TIMESTAMP_IAM_PRO, Convert.ToInt64(0));
                                        long timeDiff = 0;
                                        // Seconds from the recorded switch until now;
                                        // Convert.ToInt32 throws on values outside the int range,
                                        // which the catch below logs and reports as its own
                                        // tracker event.
                                        timeDiff = TimeUtils.CurrentUnixTimestamp() - (long)Math.Truncate(now);
                                        try
                                        {
                                            int intTimeDiff = Convert.ToInt32(timeDiff);
                                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync(): Time needed to change to unlimited: " + intTimeDiff.ToString());
                                            // Under 600 seconds (ten minutes) is reported as a
                                            // normal delay, anything longer as the too-much event;
                                            // both carry the seconds as the value.
                                            if (intTimeDiff < 600)
                                                GoogleTracker.trackEvent(ToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED, null, intTimeDiff.ToString());
                                            else
                                                GoogleTracker.trackEvent(ToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_TOO_MUCH, null, intTimeDiff.ToString());

                                        }
                                        catch (Exception e)
                                        {
                                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync(): Error converting {0} time to seconds. Exception: {1}", timeDiff.ToString(), e.ToString());
                                            GoogleTracker.trackEvent(ToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_TIME_NEEDED_TO_CHANGE_TO_UNLIMITED_EXCEPTION, e.Message);
                                        }
                                    }
                                }



                                //Read next tick on timer. 1 hour online or 4 hour offline
                                UpdateCheckTraffictTimer(false);

                                //Save utc
                                if (!bUseCached)
                                {
                                    // Only a fresh fetch moves the timestamp, so the cache age
                                    // always counts from the last real server response and reads
                                    // from the cache never extend it.
                                    prevTimestampCheckTypeTraffic = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                                }

                                // Negative counters are clamped to zero, for example -512 becomes
                                // 0, before notifications and the map see them.
                                trafInfo.TrafficRemaining = Math.Max(0, trafInfo.TrafficRemaining);
                                trafInfo.TrafficUsed = Math.Max(0, trafInfo.TrafficUsed);

                                //Only show remaining traffic when traffic is not unlimited
                                if (!isTrafficUnlimited && trafInfo.TrafficLimit > 0) {
                                    CheckIfNecesarySendNotification(trafInfo);
                                }

                                //Mark traffic as offline when VPN is not active
                                if (!VPNActivated)
                                {
                                    offlineTraffic = true;
                                }

                                // Result is still 0 at this point; the listener block below writes
                                // it again together with ExtendedResult.
                                mapTrafficInfo.SetElement("Result", resOp);
                                mapTrafficInfo.SetElement("TrafficIsUnlimited", isTrafficUnlimited);
                                mapTrafficInfo.SetElement("TrafficLimit", trafInfo.TrafficLimit);
                                mapTrafficInfo.SetElement("TrafficRemaining", trafInfo.TrafficRemaining);
                                mapTrafficInfo.SetElement("TrafficStart", trafInfo.TrafficStart);
                                mapTrafficInfo.SetElement("TrafficUsed", trafInfo.TrafficUsed);

                                // Traffic listeners hear only about successful reads; the queued
                                // request listeners below are notified for every outcome.
                                CallTrafficListeners(mapTrafficInfo);
                            }
                            else if (trafInfo.Result == ResponseResult.INVALID_TOKEN)
                            {
                                // An explicit INVALID_TOKEN response asks the caller to log in and
                                // does not trigger the relogin retry.
                                resOp = (uint)ModuleRetCode.ERR_LOGIN_REQUIRED;
                            }
                            else
                            {
                                resOp = (uint)ModuleRetCode.HTTP_REQUEST_ERROR;

                                // For other failures a token problem leads to at most one relogin
                                // and retry, because the retry runs with reentrancy false.
                                if (IsTokenInvalid(trafInfo))
                                {
                                    if (reentrancy)
                                    {
                                        // If the relogin succeeds, the retry's map is returned
                                        // directly; the retry notifies the same listeners, so this
                                        // call skips its own notification.
                                        ResultOperations resRelogin = await Relogin(token);
                                        if (resRelogin != null && resRelogin.Result == (uint)ModuleRetCode.SUCCESS)
                                            return await GetTrafficInfoAsync(
                                                token,
                                                qListener,
                                                false
                                            );
                                    }
                                    else
                                    {
                                        // A token that is still invalid after the retry is
                                        // reported as a subscription error for Pro users; others
                                        // keep HTTP_REQUEST_ERROR.
                                        if (CurrentServiceVPNType > (uint)CChronoVPN_ServiceType.SVT_BASIC_VPN)
                                        {
                                            resOp = (uint)ModuleRetCode.ERR_SUBSCRIPTION;
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // With no response at all, cancellation is told apart from a failed
                            // request so the caller gets a distinct code.
                            if (token.IsCancellationRequested)
                            {
                                resOp = (uint)ModuleRetCode.INVALID_PARAM;
                                messageException = "Task is cancelled by token source";
                            }
                            else
                            {
                                resOp = (uint)ModuleRetCode.HTTP_REQUEST_ERROR;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any unexpected exception, including one from the login or REST step, ends up
                    // as an HTTP request error with the full exception text.
                    resOp = (uint)ModuleRetCode.HTTP_REQUEST_ERROR;
                    messageException = e.ToString();
                }
            }

            // Listeners get Result and ExtendedResult on top of whatever traffic fields were
            // already set; on failure the map holds only these two.
            if (qListener != null && qListener.Count > 0)
            {
                var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null && mapTrafficInfo != null)
                {
                    // CallMethod runs the COM calls and returns an HRESULT; if filling the event
                    // fails, no listener is notified.
                    int hr = COMUtils.CallMethod(delegate ()
                    {
                        mapTrafficInfo.SetElement("Result", resOp);
                        mapTrafficInfo.SetElement("ExtendedResult", messageException);
                        evt.SetEventData(mapTrafficInfo);
                    }, false);

                    if (COMUtils.SUCCEEDED(hr))
                    {
                        // A listener whose Notify fails is only logged; the loop goes on with the
                        // rest.
                        foreach (var listener in qListener)
                        {
                            hr = COMUtils.CallMethod(delegate ()
                            {
                                listener.Notify(evt);
                            }, false);
                            if (COMUtils.SUCCEEDED(hr))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.NORMAL, $"GetTrafficInfoAsync(): Error result to listener. HRESULT {hr:x}");
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.NORMAL, $"GetTrafficInfoAsync(): Error result to listener. HRESULT {hr:x}");
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "GetTrafficInfoAsync() Result: {0} Extended Result: <{1}>", resOp, messageException);
            // May be null when the NDK could not create the map.
            return mapTrafficInfo;
        }

        /// <summary>
        /// This method deactivate the VPN.
        /// </summary>
        /// <param name="token">Cancellation token of the task</param>
        /// <param name="qListener">Listeners to notify with the result</param>
        /// <param name="vOptions">Map with the options of the request</param>
        /// <param name="async">Runs the stop request asynchronously</param>
        /// <returns>The result of the operation</returns>
        private async Task<ResultOperations> DeactivateAsync(CancellationToken token, ConcurrentQueue<INDKListener> qListener, object vOptions, bool async = true)
        {
            // The fresh ResultOperations starts with Result 0, read as success below.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.QUITE_VERBOSE, "DeactivateAsync() Enter");
            ResultOperations res = new ResultOperations();

            // SourceName from the options is used only to build the tracker event name at the end;
            // for example "settings" gives an action ending in _FROM_SETTINGS.
            string sourceName = "";
            if (vOptions != null)
            {
                INDKStringMap mapOptions = vOptions as INDKStringMap;

                if (mapOptions != null)
                {
                    // The HRESULT is ignored, so a failing map read just leaves the name empty and
                    // it becomes Unknown.
                    COMUtils.CallMethod(delegate ()
                    {
                                if (mapOptions.Contains("SourceName"))
                                        sourceName = Convert.ToString(mapOptions.GetElement("SourceName"));
                    }, false);
                }
            }
            if (String.IsNullOrEmpty(sourceName)) sourceName = "Unknown";

            // A cancelled token skips the stop entirely and is reported as INVALID_PARAM.
            if (token.IsCancellationRequested)
            {
                res.Result = (uint)ModuleRetCode.INVALID_PARAM;
                res.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    if (VPNActivated)
                    {
                        // Always true here, since nothing has set a result yet.
                        if (res.Result == 0)
                        {
                            // State 1 is reported before the stop call; state 0 follows only if
                            // the stop ends with Result 0.
                            _connectionService_VpnStateChanged(1);

                            try
                            {
                                // The caller's token and async flag are passed through; the SDK
                                // object is called inside the shared SDKUnifiedCall wrapper.
                                if (!await SDKUnifiedCall<bool, object>(async (_params) =>
                                {
                                    return await UnifiedSdkObject.StopVpnAsync(token).ConfigureAwait(false);
                                }, "StopVpn", GetSafeToken(), null, async, true))
                                {
                                    // On a false return, cancellation gives INVALID_PARAM;
                                    // otherwise, if the VPN still reports active, the SDK object
                                    // is dropped and Result stays 0, so the cleanup below still
                                    // runs.
                                    if (token.IsCancellationRequested)
                                    {
                                        res.Result = (uint)ModuleRetCode.INVALID_PARAM;
                                        res.ExtendedResult = "Task is cancelled by token source";
                                    }
                                    else
                                    {
                                        //Ensure we died the instance if all it's fine
                                        if (VPNActivated)
                                        {
                                            UnifiedSdkObject = null;
                                        }
                                    }
                                }
                            }
                            catch(Exception e) 
                            {
                                res.Result = 6; //Fatal error end process restart
                                res.ExtendedResult = e.ToString();
                            }

                            // After a stop, the block-internet setting is turned off through the
                            // GUI config object before state 0 is reported.
                            if (res.Result == 0)
                            {
                                PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;
                                if (configObj != null)
                                {
                                    COMUtils.CallMethod(delegate ()
                                    {
                                        configObj.SetConfigValue((int)ConsoleConfigIds.CONFIG_IDS.CONFIG_BLOCK_INTERNET, false);
                                    }, false);
                                }

                                // Reached only when the stop ended with Result 0.
                                _connectionService_VpnStateChanged(0);
                            }
                        }
                    }
                    else
                    {
                        // Stopping an inactive VPN just reports state 0 and returns success.
                        _connectionService_VpnStateChanged(0);
                    }
                }
                catch (Exception e)
                {
                    // Same code 6 as the inner catch, for failures outside the SDK call such as
                    // the state callbacks.
                    res.Result = 6;
                    res.ExtendedResult = e.ToString();
                }
                finally
                {
                    // Runs after every path in the try, including exceptions, so state 2 is
                    // reported whenever the disconnecting flag is still set.
                    if(vpnDisconnecting)
                    {
                        _connectionService_VpnStateChanged(2);
                    }                    
                }
            }

            //Notify listeners only in async mode (Imposible in sync mode)
            if (qListener != null && qListener.Count > 0)
            {
                // Unlike the traffic method, a separate result map is created here, and RestartVPN
                // is always sent as false.
                var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                var mapResult = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                if (evt != null && mapResult != null)
                {
                    int hr = COMUtils.CallMethod(delegate ()
                    {
                        mapResult.SetElement("Result", res.Result);
                        mapResult.SetElement("ExtendedResult", res.ExtendedResult);
                        mapResult.SetElement("RestartVPN", false);

                        evt.SetEventData(mapResult);
                    }, false);

                    if (COMUtils.SUCCEEDED(hr))
                    {
                        // Each listener is notified separately, and one failing does not stop the
                        // others.
                        foreach (var listener in qListener)
                        {
                            hr = COMUtils.CallMethod(delegate ()
                            {
                                listener.Notify(evt);
                            }, false);
                            if (COMUtils.SUCCEEDED(hr))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "DeactivateAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.NORMAL, string.Format("DeactivateAsync(): Error result to listener. HRESULT {0:x}", hr));
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.NORMAL, string.Format("DeactivateAsync(): Error result to listener. HRESULT {0:x}", hr));
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "DeactivateAsync() Result: {0} Extended Result: <{1}>", res.Result, res.ExtendedResult);

            // The action name holds the upper-cased source, and the label is the result code shown
            // as its VPNReturnCodes name, such as the name for 6 after a fatal error.
            GoogleTracker.trackEvent(ToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_DEACTIVATE + "_FROM_" + sourceName.ToUpper(),
                ((VPNReturnCodes)res.Result).ToString());

            return res;
        }

        /// <summary>
        /// This method check if is necessary restart the system with the new vpn driver
        /// True only is necessary restart the system
        /// </summary>
        /// <returns>True if the system must be restarted</returns>
        private bool VPNRequireSystemRestart()
        {
            // False is the default: a missing key, a missing value (read as 0) or any exception
            // all give false.
            bool ret = false;
            try
            {
                //Windows writes in HKEY_USERS/S-1-5-18 because is run as LOCAL_SYSTEM
                RegistryKey rk = Registry.Users.OpenSubKey(".DEFAULT\\Software\\Panda Security\\Panda VPN");
                // Only a stored value of exactly 1 asks for a restart; a value that cannot be
                // converted to an int throws and is caught below.
                if (rk != null && Convert.ToInt32(rk.GetValue("VPNRequireSystemRestart", 0)) == 1)
                {
                    ret = true;
                }
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.NORMAL, "VPNRequireSystemRestart(): Error getting value from registry. Exception info: {0}", e.ToString());
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.VERBOSE, "VPNRequireSystemRestart(): Exit with " + ret.ToString());
            return ret;
        }

        /// <summary>
        /// This is an STS login. No devices is added here.
        /// Need calls the method IsLoggedIn when return TRUE to retrieve the user credentials.
        /// </summary>
        /// <returns>Return TRUE if the login was successful, return FALSE if error ocurred</returns>
        private bool LoginSTS()
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.QUITE_VERBOSE, "LoginSTS() Enter");
            // doLogin returns a map whose ERROR entry holds the module return code.
            INDKStringMap result = VPNUtils.doLogin();

            // This default stays when the map is null or has no ERROR entry, so both count as
            // failure.
            int err = (int)ModuleRetCode.HTTP_INTERNAL_REQUEST_ERROR;
            if (result != null)
            {
                COMUtils.CallMethod(delegate ()
                {
                    if (result.Contains("ERROR"))
                    {
                        err = Convert.ToInt32(result.GetElement("ERROR"));
                    }
                }, false);
            }

            // The trace lines below use the RefreshTokens prefix and are skipped when logging is
            // disabled.
            if (Logger.IsEnabled())
            {
                if (err == (int)ModuleRetCode.SUCCESS)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.QUITE_VERBOSE, "RefreshTokens() Returned new tokens");
                }
                else if (err == (int)ModuleRetCode.LOGIN_ATTEMPTS_EXCEEDED)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.QUITE_VERBOSE, "RefreshTokens() Returned same tokens");
                }
                else if (err == (int)ModuleRetCode.HTTP_REQUEST_ERROR)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.QUITE_VERBOSE, "RefreshTokens() Error on http request");
                }
                else
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.NORMAL, "RefreshTokens(): Error refreshing tokens. Error: " + err + ".");
                }
            }

            // LOGIN_ATTEMPTS_EXCEEDED counts as success along with SUCCESS; the trace above logs
            // it as the same tokens being returned.
            bool ret = (err == (int)ModuleRetCode.SUCCESS || err == (int)ModuleRetCode.LOGIN_ATTEMPTS_EXCEEDED);
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.QUITE_VERBOSE, "LoginSTS() Exit with " + (ret ? "TRUE" : "FALSE"));
            return ret;
        }

        #endregion
    }
}
