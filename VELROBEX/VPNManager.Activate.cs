/*
 * Connects the VPN for a caller and reports the outcome. It reads the caller's options, logs in if
 * needed, and checks the requested country against the SDK's location list. It then fetches
 * credentials for the chosen node, starts the tunnel, and polls the shared VPNActivated and
 * vpnConnecting flags until the connection settles. A rejected access token on the first attempt
 * triggers one re-login and a single recursive retry with reentrancy false. Whatever the outcome,
 * the finally block settles a pending connecting state, and the method then launches a product
 * notification, notifies queued NDK listeners, logs the result and sends a tracking event.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using PSUAConsole.Model;
using PSUAConsole.Model.Constants;
using BridaRex.Utils;
using ConsoleCommonWpfLib.Utils.Alerts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using UnifiedSDK.Core;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC.Account;
using UnifiedSDK.Core.RPC.ServiceMonitor;
using UnifiedSDK.Core.RPC.Vpn;

namespace VELROBEX
{
    /// <summary>
    /// VPN manager class
    /// </summary>
    public partial class VPNManager : PSCCGUIUtilsLib.IVPNManager, PSUAApiLib.IUAService
    {
        #region Private Methods

        /// <summary>
        /// Toggles the VPN connection state (Implicit login if it's necessary). It's an async task.
        /// </summary>
        /// <param name="token">Cancellation token to end the task</param>
        /// <param name="qListener">Listeners list</param>
        /// <param name="vOptions">Option parameters</param>
        /// <param name="reentrancy">Check if this call is a reentrancy</param>
        /// <returns>A <see cref="ResultOperations"/> object with the result of the operation</returns>
        private async Task<ResultOperations> ActivateAsync(CancellationToken token, ConcurrentQueue<INDKListener> qListener, object vOptions, bool reentrancy)
        {
            // The main work runs only while res still holds Success, so every failure below is
            // recorded by overwriting res.Result and letting later stages skip themselves.
            ResultOperations res = new ResultOperations();
            bool bCancelledByUser = false;
            // sourceName tags the log lines and the tracking action at the end; it is forced to
            // "Unknown" if the options do not supply it.
            string sourceName = "";
            // These two are filled only after a successful connect and are added to the activation
            // notification only when non-blank.
            string connectedCountryCode = "";
            string connectedCity = "";

            Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.DEBUG, "ActivateAsync() Enter. Reentrancy {0}", reentrancy.ToString());
            
            // An already-cancelled token does not return early: the code set here fails the
            // Success check below, so login and connect are skipped while the finally block,
            // notifications and listener events still run.
            if (token.IsCancellationRequested)
            {
                res.Result = (uint)VPNReturnCodes.CancelledByToken;
                res.ExtendedResult = "Task is cancelled by token source";
            }
            // vOptions may be null or an object that is not a string map; either way sourceName
            // stays empty and becomes "Unknown" below.
            INDKStringMap mapOptions = vOptions as INDKStringMap;
            if (mapOptions != null)
            {
                COMUtils.CallMethod(() =>
                {
                    // sVal starts as "Unknown"; whatever GetElement leaves in it becomes
                    // sourceName, and the JSON dump of the whole map is logged for tracing the
                    // caller.
                    string sVal = "Unknown";
                    mapOptions.GetElement("SourceName", ref sVal);
                    sourceName = sVal;
                    string sourceString = "";
                    mapOptions.GetJSONString(ref sourceString);
                    Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.DEBUG, "ActivateAsync call source name: {0} with options map: <{1}>" , sourceName, sourceString);
                });
            }
            if (string.IsNullOrEmpty(sourceName))
            {
                sourceName = "Unknown";
            }
            try
            {
                // On a first attempt (reentrancy true) nothing is done if the VPN is already
                // active; the internal retry passes reentrancy false, so it always proceeds even
                // when VPNActivated is set.
                if (res.Result == (uint)VPNReturnCodes.Success && (!VPNActivated || !reentrancy))
                {
                    // Only the first attempt raises the CONNECTING state, and only if a connect is
                    // not already under way, so a retry does not announce connecting twice.
                    if (reentrancy && !vpnConnecting)
                    {
                        _connectionService_VpnStateChanged((uint)VPNStatus.VPNSTATUS_CONNECTING);
                    }

                    #region Login
                    // Login is implicit: a failed login leaves a non-success code in res and skips
                    // every later stage.
                    if (!isLoggedIn)
                    {
                        res = await Login(token, true);
                    }
                    #endregion
                    if (res.Result == (uint)VPNReturnCodes.Success)
                    {
                        #region GetLocations
                        // Despite its name, this holds the location list response; it is read
                        // again when the VPN node is chosen for the credentials request.
                        GetLocationsResponse loginRes = null;
                        bool bAutomaticStrategy = false;
                        // With no options the stored current country is used; with options, the
                        // "ActivationCountry" entry wins and the stored country is the fallback when it is
                        // blank.
                        if (vOptions is null)
                        {
                            // A stored value that is not a string turns into null here and then
                            // falls through to DEFAULT_COUNTRY.
                            currentCountry = GetCurrentCountry() as string;
                        }
                        else
                        {
                            if (mapOptions is { })
                            {
                                COMUtils.CallMethod(() =>
                                {
                                    string country = String.Empty;
                                    mapOptions.GetElement("ActivationCountry", ref country);
                                    currentCountry = country;
                                });
                            }
                            if (string.IsNullOrWhiteSpace(currentCountry))
                            {
                                currentCountry = GetCurrentCountry() as string;
                            }
                        }


                        //Default country. Optimal location
                        if (string.IsNullOrWhiteSpace(currentCountry))
                        {
                            currentCountry = DEFAULT_COUNTRY;
                        }

                        // DEFAULT_COUNTRY means no explicit location: the lookup is skipped and an
                        // OptimalLocationNode is used later instead of a named custom location.
                        if (currentCountry != DEFAULT_COUNTRY)
                        {
                            //Get Locations
                            GetLocationsRequest getLocationRequest = new GetLocationsRequest() { AccessToken = sdkAccessToken, Protocol = Protocol.TCP };
                            try
                            {
                                // Any exception from the lookup is turned into GeneralError, which
                                // the branch near the end of this region later reports as
                                // RegionNotSetted.
                                loginRes = await SDKUnifiedCall<GetLocationsResponse, GetLocationsRequest>((i) => UnifiedSdkObject.GetLocationsAsync(i as GetLocationsRequest), "GetCountries", GetSafeToken(), getLocationRequest, true, true);
                            }
                            catch (Exception eCountry)
                            {
                                res.Result = (uint)VPNReturnCodes.GeneralError;
                                res.ExtendedResult = eCountry.ToString();
                            }
                            if (res.Result == (uint)VPNReturnCodes.Success)
                            {
                                if (loginRes is { })
                                {
                                    // ExtendedResult and ResponseObject record the SDK's own
                                    // result even when it is Success, so a later stage that fails
                                    // without its own response still reports the lookup answer.
                                    res.ExtendedResult = string.Format("GetCountries Result: <{0}>, Error: <{1}>", loginRes.Result.ToString(), loginRes.Message);
                                    res.ResponseObject = loginRes;

                                    if (loginRes.Result == ResponseResult.Success)
                                    {
                                        if (!string.IsNullOrWhiteSpace(currentCountry))
                                        {
                                            bool bCountryValid = false;
                                            if (loginRes.Locations != null)
                                            {
                                                // A country is valid if it matches a location Name
                                                // exactly; otherwise a two-letter value is tried as
                                                // an upper-cased ShortName. For example "fr" matches
                                                // no Name, is compared with "FR", and on a hit
                                                // currentCountry is replaced by that location's full
                                                // Name so the node lookup below finds it by Name.
                                                bCountryValid = loginRes.Locations.Find((l) => { return l.Name == currentCountry; }) != null;
                                                if (!bCountryValid)
                                                {
                                                    if (currentCountry.Length == 2)
                                                    {
                                                        Location resLocationByShortName = loginRes.Locations.FirstOrDefault((l) => l.ShortName == currentCountry.ToUpper());
                                                        if (resLocationByShortName != null)
                                                        {
                                                            bCountryValid = true;
                                                            currentCountry = resLocationByShortName.Name;
                                                        }
                                                    }
                                                }
                                            }
                                            if (!bCountryValid)
                                            {
                                                // An unknown country stops activation with
                                                // InvalidRegion, and the final branch of the
                                                // credentials region keeps that code.
                                                res.Result = (uint)VPNReturnCodes.InvalidRegion;
                                            }
                                        }
                                    }
                                    else if (loginRes.Result == ResponseResult.RequestForbidden)
                                    {
                                        // A forbidden request from the SDK is reported as
                                        // BlockedCountry.
                                        res.Result = (uint)VPNReturnCodes.BlockedCountry;
                                    }
                                    else
                                    {
                                        res.Result = (uint)VPNReturnCodes.GeneralError;
                                        // Any other SDK failure is GeneralError unless the access
                                        // token was rejected. On the first attempt the user is
                                        // logged in again and the whole activation is rerun once
                                        // with reentrancy false. On that retry a second rejection
                                        // becomes ForbiddenUser for plans above FREE.
                                        if (IsTokenInvalid(loginRes))
                                        {
                                            if (reentrancy)
                                            {
                                                ResultOperations resUser = await Relogin(token);
                                                if (resUser is { } && resUser.Result == (uint)VPNReturnCodes.Success)
                                                {
                                                    // The inner call produces its own notifications,
                                                    // listener events and tracking. This outer call
                                                    // returns its result directly, so its finally block
                                                    // still runs but nothing after it does.
                                                    return await ActivateAsync(token, qListener, vOptions, false);
                                                }
                                            }
                                            else
                                            {
                                                if (CurrentServiceVPNType > (uint)SUBSCRIPTION_PLANS.FREE)
                                                {
                                                    res.Result = (uint)VPNReturnCodes.ForbiddenUser;
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // A null response with a cancelled token is reported as
                                    // cancellation rather than a general failure.
                                    if (token.IsCancellationRequested)
                                    {
                                        res.Result = (uint)VPNReturnCodes.CancelledByToken;
                                        res.ExtendedResult = "Task is cancelled by token source";
                                    }
                                    else
                                    {
                                        res.Result = (uint)VPNReturnCodes.GeneralError;
                                    }
                                }
                            }
                            else
                            {
                                res.Result = (uint)VPNReturnCodes.GeneralError;
                            }
                        }
                        else
                        {
                            bAutomaticStrategy = true;
                        }
                        #endregion

                        #region Get credentials and activate
                        // Set only after a confirmed connection; it is passed to
                        // GetCurrentServerCountryName to find the connected server's country and
                        // city.
                        string currentServerCountry = null;

                        if (res.Result == (uint)VPNReturnCodes.Success)
                        {
                            try
                            {
                                #region Get credentials
                                GetCredentialsResponse getCredentialsRes = null;
                                StartVpnResponse startVpnRes = null;
                                VpnNode node = null;
                                if (bAutomaticStrategy)
                                {
                                    node = new OptimalLocationNode();
                                }
                                else
                                {
                                    // First throws when no custom location has that Name; the
                                    // catch below turns that into VPNInternalError.
                                    node = loginRes.VpnCustomLocations.First((l) => l.Name == currentCountry);
                                }
                                GetCredentialsRequest getCredentialsRequest = new GetCredentialsRequest()
                                {
                                    AccessToken = sdkAccessToken,
                                    VpnNode = node,
                                    WithCertificate = true,
                                    Protocol = Protocol.TCP
                                };
                                // If credentials fail or come back null, startVpnRes stays null
                                // and the code falls into the cancellation or token-rejection
                                // handling further down.
                                getCredentialsRes = await SDKUnifiedCall<GetCredentialsResponse, GetCredentialsRequest>((i) => UnifiedSdkObject.GetCredentialsAsync(i as GetCredentialsRequest), "CredentialsVpn", GetSafeToken(), getCredentialsRequest, true, true);
                                if (getCredentialsRes is { } && getCredentialsRes.Result == ResponseResult.Success)
                                {

                                    #region Start VPN
                                    // WaitConnected is false, so StartVpn returns before the
                                    // tunnel is up and the polling loop below waits for the state
                                    // change instead.
                                    StartVpnRequest requestStartVpn = new StartVpnRequest()
                                    {
                                        AccessToken = sdkAccessToken,
                                        Credentials = getCredentialsRes.Credentials,
                                        EnableKillSwitch = Convert.ToBoolean(GetKillSwitchEnabled()),
                                        EnableTunnelLogging = Logger.GetLogger().LogsEnabled,
                                        WaitConnected = false,
                                        VpnNode = node
                                    };

                                    Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.INFO, "ActivateAsync(): Connect to {0}", currentCountry);
                                    startVpnRes = await SDKUnifiedCall<StartVpnResponse, StartVpnRequest>((i) => UnifiedSdkObject.StartVpnAsync(i as StartVpnRequest), "StartVpn", GetSafeToken(), requestStartVpn, true, true);

                                    #endregion
                                }
                                else
                                {
                                    // The null-conditional operators are needed because the
                                    // credentials response itself may be null here.
                                    res.ExtendedResult = String.Format("CredentialsVpn Result: <{0}>, Error: <{1}>", getCredentialsRes?.Result.ToString(), getCredentialsRes?.Message);
                                    res.ResponseObject = getCredentialsRes;
                                }
                                #endregion
                                if (startVpnRes is { })
                                {
                                    res.ExtendedResult = String.Format("StartVpn Result: <{0}>, Error: <{1}>", startVpnRes.Result.ToString(), startVpnRes.Message);
                                    res.ResponseObject = startVpnRes;
                                    if (startVpnRes.Result == ResponseResult.Success)
                                    {
                                        //Wait for vpn activation
                                        int iTimeout = 601;
                                        // The pre-decrement allows at most 600 sleeps of 100 ms,
                                        // about 60 seconds. The loop stops early when the state
                                        // handler sets VPNActivated, clears vpnConnecting, or the
                                        // token is cancelled. Only a loop that ran out of time
                                        // ends with iTimeout at 0.
                                        while (--iTimeout != 0 && !VPNActivated && vpnConnecting && !token.IsCancellationRequested)
                                        {
                                            Thread.Sleep(100);
                                        }
                                        if (iTimeout == 0)
                                        {
                                            Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.ERROR, "ActivateAsync(): Exceed connection wait time");
                                            res.Result = (uint)VPNReturnCodes.VPNInternalError;
                                        }
                                        else
                                        {
                                            // Leaving the loop without a timeout still fails
                                            // unless VPNActivated is set, for example when
                                            // connecting was cleared by a failed state change or
                                            // the wait was cancelled.
                                            if (!VPNActivated)
                                            {
                                                Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.ERROR, "ActivateAsync(): VPN status not connected");
                                                res.Result = (uint)VPNReturnCodes.VPNInternalError;
                                            }
                                            else
                                            {
                                                currentServerCountry = getCredentialsRes.Credentials.HydraRoutesJson;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A StartVpn response other than Success is reported as
                                        // VPNInternalError; its message stays in ExtendedResult
                                        // from the lines above.
                                        res.Result = (uint)VPNReturnCodes.VPNInternalError;
                                    }
                                }
                                else
                                {
                                    // This branch covers both a failed credentials request and a
                                    // StartVpn call that returned null.
                                    if (token.IsCancellationRequested)
                                    {
                                        res.Result = (uint)VPNReturnCodes.CancelledByToken;
                                        res.ExtendedResult = "Task is cancelled by token source";
                                    }
                                    else
                                    {
                                        res.Result = (uint)VPNReturnCodes.VPNInternalError;
                                        // This mirrors the token handling in the location lookup:
                                        // one re-login and retry on the first attempt, and
                                        // ForbiddenUser for paid plans on the retry.
                                        if (IsTokenInvalid(getCredentialsRes))
                                        {
                                            //Refresh and retry
                                            if (reentrancy)
                                            {
                                                ResultOperations resUser = await Relogin(token);
                                                if (resUser is { } && resUser.Result == (uint)VPNReturnCodes.Success)
                                                {
                                                    return await ActivateAsync(token, qListener, vOptions, false);
                                                }
                                            }
                                            else
                                            {
                                                if (CurrentServiceVPNType > (uint)SUBSCRIPTION_PLANS.FREE)
                                                {
                                                    res.Result = (uint)VPNReturnCodes.ForbiddenUser;
                                                }
                                            }
                                        }

                                    }
                                }
                                startVpnRes = null;
                                node = null;
                                getCredentialsRes = null;
                            }
                            catch (Exception eCred)
                            {
                                // This also catches the First lookup above when the country has no
                                // matching custom location.
                                res.Result = (uint)VPNReturnCodes.VPNInternalError;
                                res.ExtendedResult = eCred.ToString();
                            }
                        }
                        else
                        {
                            // The cancellation check comes first, so a cancelled lookup reports
                            // CancelledByToken whatever code the lookup had set.
                            if (token.IsCancellationRequested)
                            {
                                res.Result = (uint)VPNReturnCodes.CancelledByToken;
                                res.ExtendedResult = "Task is cancelled by token source";
                            }
                            else if (res.Result == (uint)VPNReturnCodes.GeneralError)
                            {
                                // A general failure lands here as RegionNotSetted; specific codes
                                // such as InvalidRegion, BlockedCountry or ForbiddenUser set
                                // during the country lookup are kept.
                                res.Result = (uint)VPNReturnCodes.RegionNotSetted;
                            }
                        }
                        #endregion

                        #region Get server country
                        //Get connected country
                        if (res.Result == (uint)VPNReturnCodes.Success)
                        {
                            // The successful country is stored in the config object together with
                            // the id field, to be reused later.
                            lastVpnCountrySuccessActivated = currentCountry;
                            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
                            //save last country name and id to use if we're launching from push
                            if (configObj is { })
                            {
                                COMUtils.CallMethod(() =>
                                {
                                    configObj.SetValue("LastVpnCountryName", lastVpnCountrySuccessActivated);
                                    configObj.SetValue("LastVpnCountryId", lastVpnCountryIdSuccessActivated);
                                });
                            }

                            // A null result only produces an error log line; activation still
                            // counts as successful, and Country and City are left out of the
                            // notification.
                            INDKStringMap currentServerCountryMap = GetCurrentServerCountryName(currentServerCountry) as INDKStringMap;
                            if (currentServerCountryMap is { })
                            {
                                COMUtils.CallMethod(() =>
                                {
                                    // The map's countryName and cityName values become the Country
                                    // and City entries of the activation notification.
                                    currentServerCountryMap.GetElement("countryName", ref connectedCountryCode);
                                });

                                COMUtils.CallMethod(() =>
                                {
                                    currentServerCountryMap.GetElement("cityName", ref connectedCity);
                                });
                                Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.INFO, "ActivateAsync(): VPN connection server info: Country <{0}>, City <{1}> ", connectedCountryCode, connectedCity);
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.ERROR, "ActivateAsync(): Error getting VPN connection server info");
                            }
                            
                        }
                        #endregion
                        //restore
                        loginRes = null;
                        currentServerCountry = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception not handled by the inner catches is reported as
                // OperationNotDefined with the full exception text.
                res.Result = (uint)VPNReturnCodes.OperationNotDefined;
                res.ExtendedResult = ex.ToString();
            }
            finally
            {
                // If a connect was announced and vpnConnecting is still set, the final state is
                // decided here: CONNECTED only for a success with VPNActivated set, DISCONNECTED
                // otherwise.
                if (vpnConnecting)
                {
                    //Check clean exit
                    if (res.Result == (uint)VPNReturnCodes.Success && VPNActivated)
                    {
                        Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.WARNING, "ActivateAsync(): Flag vpnconnecting is true, and vpn is activated. Send connected event status");
                        _connectionService_VpnStateChanged((uint)VPNStatus.VPNSTATUS_CONNECTED);
                    }
                    else
                    {
                        _connectionService_VpnStateChanged((uint)VPNStatus.VPNSTATUS_DISCONNECTED);
                        if (res.Result == (uint)VPNReturnCodes.VPNInternalError)
                        {
                            // After an internal error the partly started tunnel is torn down
                            // through DeactivateAsync, tagged with the SourceName "PSUAService" in
                            // a fresh string map.
                            INDKStringMap _mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                            if (_mapOptions != null)
                            {
                                COMUtils.CallMethod(() =>
                                {
                                    _mapOptions.SetElement("SourceName", "PSUAService");
                                });
                            }
                            await DeactivateAsync(token, null, _mapOptions, true);
                        }
                    }
                }
            }

            // User notifications are launched only when vpnConnecting reads false at this point.
            if (!vpnConnecting)
            {
                // A TrafficExceed response replaces the activation status notification with the
                // traffic notification, with limit, remaining and used all set to 0.
                if (res.ResponseObject is { } && res.ResponseObject.Result == ResponseResult.TrafficExceed)
                {
                    bCancelledByUser = true;
                }
                List<Tuple<string, object>> notificationParams = new List<Tuple<string, object>>();
                if (bCancelledByUser)
                {
                    notificationParams.Add(Tuple.Create<string, object>("TrafficLimit", 0));
                    notificationParams.Add(Tuple.Create<string, object>("TrafficRemaining", 0));
                    notificationParams.Add(Tuple.Create<string, object>("TrafficUsed", 0));
                    LaunchNotification(ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_TRAFFIC, notificationParams);
                }
                else
                {
                    // Products without a "HasMyAccount" property show OperationNotDefined instead
                    // of ForbiddenUser in the notification; the returned res still holds
                    // ForbiddenUser.
                    if (!Convert.ToBoolean(GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasMyAccount"]) && res.Result == (uint)VPNReturnCodes.ForbiddenUser)
                    {
                        notificationParams.Add(Tuple.Create<string, object>("Result", (uint)VPNReturnCodes.OperationNotDefined));
                    }
                    else
                    {
                        notificationParams.Add(Tuple.Create<string, object>("Result", res.Result));
                    }
                    notificationParams.Add(Tuple.Create<string, object>("ExtendedResult", res.ExtendedResult));
                    if (!string.IsNullOrWhiteSpace(connectedCountryCode))
                    {
                        notificationParams.Add(Tuple.Create<string, object>("Country", connectedCountryCode));
                    }
                    if (!string.IsNullOrWhiteSpace(connectedCity))
                    {
                        notificationParams.Add(Tuple.Create<string, object>("City", connectedCity));
                    }
                    // The SDK result and message of the last stored response go into the
                    // notification as a separate map.
                    if (res.ResponseObject is { })
                    {
                        INDKVariantMap vpnResponseInfo = ndk.getObject("Ndk.StringMap") as INDKVariantMap;
                        if (vpnResponseInfo is { })
                        {
                            COMUtils.CallMethod(() =>
                            {
                                vpnResponseInfo.SetElement("Result", res.ResponseObject.Result.ToString());
                                vpnResponseInfo.SetElement("Message", res.ResponseObject.Message);
                            });
                            notificationParams.Add(Tuple.Create<string, object>("VPNResponse", vpnResponseInfo));
                        }
                    }
                    LaunchNotification(ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_ACTIVATION_STATUS, notificationParams);
                }
            }
            // Listeners are told only when the queue is non-empty. One event is built and the same
            // object is sent to each listener.
            if (qListener is { } && qListener.Count > 0)
            {
                INDKEvent evt = ndk.getObject("Ndk.Event") as INDKEvent;
                INDKStringMap mapResult = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                if (evt is { } && mapResult is { })
                {
                    int hr = COMUtils.CallMethod(() =>
                    {
                        // The result code is sent as ndkNameString followed by the numeric value
                        // of res.Result.
                        mapResult.SetElement("Result", ndkNameString + res.Result);
                        mapResult.SetElement("ExtendedResult", "Operation Result for Task ActivateAsync");
                        evt.SetTypeObject(evt.GetNDKEventNameFromType((uint)VPNNDKEvent.VPN_UA_SERVICE_ACTIVATE_VPN_RESULT, 1));
                        evt.SetVariant(ndkNameString + "UserAssistMethodResult", ((object)mapResult) as INDKObject);
                    });
                    // A failure while building the event skips all listeners. A failed Notify is
                    // only logged, and the loop goes on to the next listener.
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        foreach (INDKListener listener in qListener)
                        {
                            hr = COMUtils.CallMethod(() =>
                            {
                                listener.Notify(evt);
                            });
                            if (COMUtils.SUCCEEDED(hr))
                            {
                                Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.INFO, "ActivateAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.ERROR, "ActivateAsync(): Error result to listener. HRESULT {0:x}", hr);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.ERROR, "ActivateAsync(): Error result to listener. HRESULT {0:x}", hr);
                    }

                }
            }
            Logger.GetLogger().TraceMessage(Logger.VPN_CLIENT_AREA, Logger.LogLevel.INFO, "ActivateAsync() Result: {0} Extended Result: <{1}>", res.Result, res.ExtendedResult);
            // The action name is built from the upper-cased source name, and the label is the
            // VPNReturnCodes name of the final result; a value with no enum member prints as its
            // number.
            GoogleTracker.trackEvent(ToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_ACTIVATE + "_FROM_" + sourceName.ToUpper(), ((VPNReturnCodes)res.Result).ToString());
            return res;
        }
        #endregion
    }
}
