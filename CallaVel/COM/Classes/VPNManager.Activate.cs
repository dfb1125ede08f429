/*
 * Activates the VPN for the partial VPNManager class and reports the outcome. ActivateAsync reads
 * SourceName, Country and TrafficLimit from an NDK string map of options, logs in if needed, and
 * checks any non-default country against the backend country list. It then connects through
 * SDKHydraCall and polls until the SDK reports a connection. On an invalid-token reply the outer
 * call runs Relogin (Logout, then Login) and retries itself once with reentrancy off. Around this
 * it keeps the vpnConnecting flag, currentCountry, lastVpnCountrySuccessActivated and
 * hydraServiceProcessId. Afterwards it sends an NDK notification through LaunchNotification,
 * raises an EVT_COMPLETED event for the queued listeners and tracks the activation.
 */
using ConsoleCommonWpfLib.Model;
using Hydra.Sdk.Backend.Response;
using Hydra.Sdk.Windows;
using Microsoft.VisualStudio.OLE.Interop;
using Newtonsoft.Json;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Utils;
using BridaRex.Utils.Localization;
using NdkCoreApiLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Win32Constants = Microsoft.VisualStudio.OLE.Interop.Constants;
using CallaVel.Utils;
using Microsoft.Win32;
using System.Security.Principal;
using System.ServiceProcess;
using System.Management;
using Hydra.Sdk.Common;
using System.Diagnostics;
using Hydra.Sdk.Vpn.Response;
using GalaSoft.MvvmLight.Messaging;
using Hydra.Sdk.Backend.Misc;
using Hydra.Sdk.Vpn.Messages;
using System.Security.AccessControl;
using Windows.Foundation.Metadata;
using Windows.Storage;
using DotNetOpenAuth.OAuth2;
using Hydra.Sdk.Windows.SdkEnvironment;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        // Notifications
        private bool LaunchNotification(uint notifid, List<Tuple<string, object>> data)
        {
            // Returns true only when both NDK objects were created and Send returned a success
            // HRESULT; if either object is missing or the send fails, the result stays false.
            bool bRet = false;

            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_INFO, "LaunchNotification() Notification id {0:X}", notifid);

            // Both objects come from the NDK factory by name; if either cast yields null, nothing
            // is sent and the method returns false without logging an error.
            var notif = ndk.getObject("Ndk.Notification") as INDKNotification;
            var notifData = ndk.getObject("Ndk.NotificationData") as INDKNotificationData;

            if (notif != null && notifData != null)
            {
                // The four fixed elements are set before the caller's pairs, so a caller pair with
                // the same key is written after them.
                COMUtils.CallMethod(() => notifData.SetElement("EventID", notifid));
                COMUtils.CallMethod(() => notifData.SetElement("ShowToUser", true));
                COMUtils.CallMethod(() => notifData.SetElement("Report", false));
                COMUtils.CallMethod(() => notifData.SetElement("Alert", false));

                // Null data is allowed and sends only the four fixed elements.
                if (data != null)
                {
                    foreach (var pairData in data)
                    {
                        COMUtils.CallMethod(() => notifData.SetElement(pairData.Item1, pairData.Item2));
                    }
                }

                // Send's HRESULT is returned through COMUtils.CallMethod, so FAILED below checks
                // it as a COM status code rather than catching an exception.
                int hRes = COMUtils.CallMethod(() => notif.Send(notifData));

                if (COMUtils.FAILED(hRes))
                {
                    Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_ERROR, "LaunchNotification() : Error sending notification: HRESULT {0:X}", hRes);
                }
                else bRet = true;

            }

            return bRet;
        }

        #region Private Methods
        private async Task<ResultOperations> Relogin(CancellationToken token)
        {
            // Logs out only if a session exists, then logs in only if the SDK now reports no
            // session. If the logout leaves the SDK logged in, the logout result is returned and
            // no login is attempted.
            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_INFO, "Relogin(): Enter");

            // Stays null if an exception is thrown before either call returns; the callers in
            // ActivateAsync treat null as a failed relogin and do not retry.
            ResultOperations resRet = null;

            try
            {
                if (HydraSdk.IsLoggedIn)
                {
                    resRet = await Logout(token);
                }

                if (!HydraSdk.IsLoggedIn)
                {
                    resRet = await Login(token, true);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller gets whatever result was
                // assigned before the throw, possibly null.
                Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_INFO, "Relogin(): Exception ocurred. Exception info: <{0}>", e.ToString());
            }

            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_INFO, "Relogin(): Exit");

            return resRet;
        }

        private async Task<ResultOperations> Logout(CancellationToken token, bool async = true)
        {
            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_INFO, "Logout() Enter");

            // The result keeps its initial value unless one of the error branches below assigns a
            // code, so a successful or absent logout returns it untouched.
            ResultOperations resRet = new ResultOperations();

            // A token cancelled on entry returns ERROR_USER_CANCELED without calling the SDK.
            if (token.IsCancellationRequested)
            {
                resRet.Result = (int)VPNReturnCodes.ERROR_USER_CANCELED;
                resRet.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    // When no session exists there is nothing to log out, and the initial result
                    // is returned.
                    if (HydraSdk.IsLoggedIn)
                    {
                        GetLogoutResponse responseLogout = null;

                        try
                        {
                            // The SDK call is wrapped by SDKHydraCall under the name "Logout" with
                            // the instance tokenSource's token, a null argument and the async
                            // flag; the lambda ignores its parameter.
                            responseLogout = await SDKHydraCall<Hydra.Sdk.Backend.Response.GetLogoutResponse, object>(async (ido) =>
                            {
                                var logoutRes = await HydraSdk.LogoutAsync(null);
                                return logoutRes;
                            }, "Logout", tokenSource.Token, null, async);
                        }
                        catch (Exception ex)
                        {
                            // After an exception responseLogout is still null, so the null branch
                            // below runs too. It keeps ERROR_LOGGIN_VPN, or replaces it with
                            // ERROR_USER_CANCELED if the token was cancelled; ExtendedResult keeps
                            // the exception text unless that cancel branch overwrites it.
                            resRet.Result = (int)VPNReturnCodes.ERROR_LOGGIN_VPN;
                            resRet.ExtendedResult = ex.ToString();
                        }

                        if (responseLogout != null)
                        {
                            // The response summary is recorded even on success, so callers can log
                            // it whatever the outcome.
                            resRet.ExtendedResult = string.Format("Logout Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", responseLogout.Result.ToString(), responseLogout.Error, responseLogout.RawResult);
                            resRet.ResponseObject = responseLogout;
                            // A Cancel result is treated like success and leaves Result unchanged.
                            if (responseLogout.IsSuccess || responseLogout.Result == ResponseResult.Cancel)
                            {

                            }
                            else
                            {

                                resRet.Result = (int)VPNReturnCodes.ERROR_LOGGIN_VPN;
                                // An invalid token becomes ERROR_INVALID_DEVICE only when
                                // CurrentServiceVPNType is above None; otherwise the code stays
                                // ERROR_LOGGIN_VPN.
                                if (IsTokenInvalid(responseLogout))
                                {
                                    if (CurrentServiceVPNType > (int)CurrentServiceVPNApiTypes.None)
                                        resRet.Result = (int)VPNReturnCodes.ERROR_INVALID_DEVICE;
                                }

                            }
                        }
                        else
                        {
                            // A null response with no exception is reported as a cancellation when
                            // the token was cancelled, otherwise as a login error.
                            if (token.IsCancellationRequested)
                            {
                                resRet.Result = (int)VPNReturnCodes.ERROR_USER_CANCELED;
                                resRet.ExtendedResult = "Task is cancelled by token source";
                            }
                            else
                            {
                                resRet.Result = (int)VPNReturnCodes.ERROR_LOGGIN_VPN;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Covers exceptions outside the SDK call, such as one thrown while formatting
                    // the response.
                    resRet.Result = (int)VPNReturnCodes.ERROR_LOGGIN_VPN;
                    resRet.ExtendedResult = ex.ToString();
                }
            }

            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_VERBOSE, "Logout(): Result: {0} Extended Result: <{1}>", resRet.Result, resRet.ExtendedResult);

            return resRet;
        }

        private bool IsVPNEnabled()
        {
            // Stays false when the config object cannot be obtained; otherwise the lambda passed
            // to COMUtils.CallMethod assigns the config value converted with Convert.ToBoolean.
            bool bRet = false;

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;

            if (configObj != null)
            {
                COMUtils.CallMethod(() => bRet = Convert.ToBoolean(configObj.GetConfigValue((uint)CONFIG_VALUES.CONFIG_VPN_ENABLED)));
            }

            return bRet;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Connects the VPN and returns the outcome as a ResultOperations. External calls use
        /// reentrancy true. The retry after a relogin passes false: that skips the VPNActivated
        /// guard and the vpnConnecting setup, and it stops any further relogin, so recursion goes
        /// at most one level deep.
        /// </summary>
        private async Task<ResultOperations> ActivateAsync(CancellationToken token, ConcurrentQueue<INDKListener> qListener, object vOptions, 
                                                           bool reentrancy = true)
        {
            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_INFO, "ActivateAsync() Enter. Reentrancy {0}", reentrancy.ToString());

            // Every later stage runs only while Result still equals ERROR_ALL_OK, so the first
            // error assigned usually decides what is reported.
            ResultOperations resRet = new ResultOperations();

            // Set only after the try block, from the stored response's TrafficExceeded result.
            bool trafficExceeded = false;

            // Cancellation does not return early. The main block is skipped because Result is no
            // longer OK, but the finally block, the notification, the listener event and the
            // tracking still run.
            if (token.IsCancellationRequested)
            {
                resRet.Result = (int)VPNReturnCodes.ERROR_USER_CANCELED;
                resRet.ExtendedResult = "Task is cancelled by token source";
            }

            // Both values outlive the try block: sourceName labels the tracking event and
            // connectedCountryCode goes into the status notification.
            string sourceName = "";
            string connectedCountryCode = "";
            // Options are read only when vOptions is an INDKStringMap; any other object is ignored
            // here, although a non-null value still changes how the country is chosen below.
            var mapOptions = vOptions as INDKStringMap;
            if (mapOptions != null)
            {
                COMUtils.CallMethod(() =>
                {
                    uint count = 0;
                    mapOptions.GetNumElements(out count);

                    // Every element is scanned, so when a key repeats the last "SourceName" wins.
                    for (uint i = 0; i < count; i++)
                    {
                        string key; INDKVariant var;
                        mapOptions.GetStringElementAt(i, out key, out var);

                        if (key == "SourceName")
                            sourceName = var.GetStringValue();
                    }
                });
            }

            // The default feeds the tracking action suffix, for example "_FROM_UNKNOWN" after
            // ToUpper; a source of "Tray" would give "_FROM_TRAY".
            if (string.IsNullOrEmpty(sourceName))
                sourceName = "Unknown";

            try
            {
                if (resRet.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                {
                    // When the VPN is already activated and this is an external call, the whole
                    // block is skipped. The result keeps its initial value, and the finally block,
                    // notification and listener steps still run.
                    if (!VPNActivated || !reentrancy)
                    {
                        // Only the outer call sets vpnConnecting and reports the Process state; a
                        // retry inherits the flag, and its finally block clears it.
                        if (reentrancy && !vpnConnecting)
                        {
                            vpnConnecting = true;
                            _connectionService_VpnStateChanged((int)Enums.ConnectionState.Process);
                        }

                        // The Login result replaces resRet, so a failed login skips the country
                        // and connect stages and goes straight to finally.
                        if (!HydraSdk.IsLoggedIn)
                        {
                            resRet = await Login(token, true);
                        }

                        if (resRet.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                        {
                            GetCountriesResponse responseCountries = null;
                            // Marks the default-country case, in which no country list is fetched
                            // and a null country is passed to the connect call.
                            bool bLocalDefaultCountry = false;

                            // Getting country
                            if (vOptions != null)
                            {
                                // Get the country from options

                                if (mapOptions != null)
                                {
                                    // currentCountry is a field and is not cleared here. When the
                                    // options hold no Country entry it keeps its earlier value,
                                    // and the config lookup below runs only if that value is
                                    // blank.
                                    COMUtils.CallMethod(() =>
                                    {
                                        uint count = 0;
                                        mapOptions.GetNumElements(out count);

                                        for (uint i = 0; i < count; i++)
                                        {
                                            string key; INDKVariant var;
                                            mapOptions.GetStringElementAt(i, out key, out var);

                                            if (key == "Country")
                                                currentCountry = var.GetStringValue();
                                        }
                                    });
                                }
                                // if no country provided in options, get the current country from config
                                if (string.IsNullOrWhiteSpace(currentCountry))
                                    currentCountry = GetCurrentCountry() as string;
                            }
                            else
                            {
                                // if no options were provided get current country from config
                                currentCountry = GetCurrentCountry() as string;
                            }

                            // Checking country
                            if (string.IsNullOrWhiteSpace(currentCountry))
                            {
                                // When country is default
                                currentCountry = DEFAULT_COUNTRY;
                            }

                            // Only an explicit country is checked; the list is fetched with
                            // ForceRefresh set so the check uses fresh backend data.
                            if (currentCountry != DEFAULT_COUNTRY)
                            {

                                try
                                {
                                    // The lambda ignores its parameter; SDKHydraCall is given the
                                    // name "GetCountries" and the instance tokenSource's token.
                                    responseCountries = await SDKHydraCall<Hydra.Sdk.Backend.Response.GetCountriesResponse, string>(async (ido) =>
                                    {
                                        var request = new Hydra.Sdk.Backend.Request.GetCountriesRequest { ForceRefresh = true };
                                        var countriesRes = await HydraSdk.GetCountriesAsync(request);
                                        return countriesRes;
                                    }, "GetCountries", tokenSource.Token);
                                }
                                catch (Exception ex)
                                {
                                    // Any exception from the call is reported as a web-services
                                    // error, with the exception text as the extended result.
                                    resRet.Result = (int)VPNReturnCodes.ERROR_REQUETS_WEB_SERVICES;
                                    resRet.ExtendedResult = ex.ToString();
                                }

                                // Result can only differ here if the catch above ran; that case
                                // falls to the web-services error below.
                                if (resRet.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                                {
                                    if (responseCountries != null)
                                    {
                                        resRet.ExtendedResult = string.Format("GetCountries Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", responseCountries.Result.ToString(), responseCountries.Error, responseCountries.RawResult);
                                        // The stored response is later checked for TrafficExceeded
                                        // and converted into the notification's VPNResponse map.
                                        resRet.ResponseObject = responseCountries;

                                        // A Cancel result counts as success here, so the country
                                        // check still runs against whatever VpnCountries holds.
                                        if (responseCountries.IsSuccess || responseCountries.Result == ResponseResult.Cancel)
                                        {
                                            if (!string.IsNullOrWhiteSpace(currentCountry))
                                            {
                                                var CountryFound = false;
                                                if (responseCountries.VpnCountries != null)
                                                    CountryFound = responseCountries.VpnCountries.Find(country => country.Code == currentCountry.ToUpperInvariant()) != null;

                                                if (!CountryFound)
                                                {
                                                    // We have a country but is not available
                                                    resRet.Result = (int)VPNReturnCodes.ERROR_INVALID_COUNTRY;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // NotLicensed maps to ERROR_NO_ENTITLEMENT and is
                                            // never retried.
                                            if (responseCountries.Result == ResponseResult.NotLicensed)
                                            {
                                                resRet.Result = (int)VPNReturnCodes.ERROR_NO_ENTITLEMENT;
                                            }
                                            else
                                            {
                                                resRet.Result = (int)VPNReturnCodes.ERROR_REQUETS_WEB_SERVICES;
                                                // For an invalid token the outer call relogs and
                                                // retries; if the relogin fails,
                                                // ERROR_REQUETS_WEB_SERVICES is kept. The retry call
                                                // instead reports ERROR_INVALID_DEVICE when the
                                                // service type is above None.
                                                if (IsTokenInvalid(responseCountries))
                                                {
                                                    if (reentrancy)
                                                    {
                                                        var res = await Relogin(token);

                                                        if (res != null && res.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                                                        {
                                                            // The retry's result is returned directly. This
                                                            // call's finally block still runs but finds
                                                            // vpnConnecting already cleared by the retry, and
                                                            // the code after it is skipped. Notification,
                                                            // listener event and tracking therefore happen once,
                                                            // inside the retry.
                                                            return await ActivateAsync(token, qListener, vOptions, false);
                                                        }
                                                    }
                                                    else if (CurrentServiceVPNType > (int)CurrentServiceVPNApiTypes.None)
                                                    {
                                                        resRet.Result = (int)VPNReturnCodes.ERROR_INVALID_DEVICE;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A null response with no exception means the call was
                                        // cancelled or produced nothing.
                                        if (token.IsCancellationRequested)
                                        {
                                            resRet.Result = (int)VPNReturnCodes.ERROR_USER_CANCELED;
                                            resRet.ExtendedResult = "Task is cancelled by token source";
                                        }
                                        else
                                            resRet.Result = (int)VPNReturnCodes.ERROR_REQUETS_WEB_SERVICES;
                                    }
                                }
                                else
                                {
                                    resRet.Result = (int)VPNReturnCodes.ERROR_REQUETS_WEB_SERVICES;
                                }

                            }
                            else
                            {
                                // The default country skips validation entirely.
                                bLocalDefaultCountry = true;
                            }

                            // Connecting
                            if (resRet.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                            {
                                try
                                {
                                    // The TAP driver is enabled before every connect attempt; an
                                    // exception here is caught below as ERROR_CONNECTING_VPN.
                                    EnableTapDriver();

                                    Hydra.Sdk.Vpn.Response.ConnectionResponse connectionRes = null;

                                    Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_VERBOSE, "ActivateAsync(): Connect to {0}", currentCountry);
                                    // The default country is passed on as null rather than as
                                    // DEFAULT_COUNTRY.
                                    string strCountry = bLocalDefaultCountry ? null : currentCountry;
                                    // The lambda ignores its parameter and calls ConnectAsync with
                                    // no arguments; strCountry is handed to SDKHydraCall alongside
                                    // the name "StartVpn".
                                    connectionRes = await SDKHydraCall<ConnectionResponse, string>(async (ido) =>
                                    {
                                        var connRes = await HydraSdk.ConnectAsync();
                                        return connRes;
                                    }, "StartVpn", tokenSource.Token, strCountry);


                                    if (connectionRes != null)
                                    {
                                        resRet.ExtendedResult = string.Format("StartVpn Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", connectionRes.Result.ToString(), connectionRes.Error, connectionRes.RawResult);
                                        resRet.ResponseObject = connectionRes;

                                        // A Cancel result is accepted here as well, and then the
                                        // code waits for the tunnel to come up.
                                        if (connectionRes.IsSuccess || connectionRes.Result == ResponseResult.Cancel)
                                        {
                                            var countAux = 0;
                                            // Polls every 100 ms for up to 600 rounds, about 60
                                            // seconds, and blocks the current thread while doing
                                            // so. The loop ends early once the SDK is connected,
                                            // the token is cancelled or vpnConnecting is cleared.
                                            while (countAux < 600 && 
                                                   (!HydraSdk.IsConnected && vpnConnecting && !token.IsCancellationRequested))
                                            {
                                                Thread.Sleep(100);
                                                countAux++;
                                            }
                                            // Only a full 600 rounds counts as a timeout. The
                                            // count is tested first, so a connection appearing at
                                            // that moment is still reported as
                                            // ERROR_CONNECTING_VPN. An early exit for cancellation
                                            // leaves the result at ERROR_ALL_OK.
                                            if (countAux >= 600)
                                            {
                                                Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_ERROR, "ActivateAsync(): Exceed connection wait time");
                                                resRet.Result = (int)VPNReturnCodes.ERROR_CONNECTING_VPN;
                                            }
                                        }
                                        else
                                        {
                                            // A failed connect becomes ERROR_CONNECTING_VPN, which
                                            // later makes the finally block call DeactivateAsync.
                                            resRet.Result = (int)VPNReturnCodes.ERROR_CONNECTING_VPN;
                                            if (IsTokenInvalid(connectionRes))
                                            {
                                                if (reentrancy)
                                                {
                                                    // Same one-time relogin and retry as for the country
                                                    // list; the retry's result replaces this call's
                                                    // result.
                                                    var res = await Relogin(token);

                                                    if (res != null && res.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                                                    {
                                                        return await ActivateAsync(token, qListener, vOptions, false);
                                                    }
                                                }
                                                else if (CurrentServiceVPNType > (int)CurrentServiceVPNApiTypes.None)
                                                {
                                                    resRet.Result = (int)VPNReturnCodes.ERROR_INVALID_DEVICE;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A null connect response is a cancellation if the token
                                        // was cancelled, otherwise a connection error handled with
                                        // the same token-invalid retry rules.
                                        if (token.IsCancellationRequested)
                                        {
                                            resRet.Result = (int)VPNReturnCodes.ERROR_USER_CANCELED;
                                            resRet.ExtendedResult = "Task is cancelled by token source";
                                        }
                                        else
                                        {
                                            resRet.Result = (int)VPNReturnCodes.ERROR_CONNECTING_VPN;
                                            if (IsTokenInvalid(connectionRes))
                                            {
                                                if (reentrancy)
                                                {
                                                    var res = await Relogin(token);

                                                    if (res != null && res.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                                                    {
                                                        return await ActivateAsync(token, qListener, vOptions, false);
                                                    }
                                                }
                                                else if (CurrentServiceVPNType > (int)CurrentServiceVPNApiTypes.None)
                                                {
                                                    resRet.Result = (int)VPNReturnCodes.ERROR_INVALID_DEVICE;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception from enabling the driver, connecting or
                                    // waiting becomes ERROR_CONNECTING_VPN, with the exception
                                    // text as the extended result.
                                    resRet.Result = (int)VPNReturnCodes.ERROR_CONNECTING_VPN;
                                    resRet.ExtendedResult = ex.ToString();
                                }
                            }
                            else
                            {
                                // Unless the token was cancelled, any country-stage failure is
                                // reported as ERROR_GETTING_COUNTRY. This replaces more specific
                                // codes set above, such as ERROR_INVALID_COUNTRY,
                                // ERROR_NO_ENTITLEMENT or ERROR_INVALID_DEVICE.
                                if (token.IsCancellationRequested)
                                {
                                    resRet.Result = (int)VPNReturnCodes.ERROR_USER_CANCELED;
                                    resRet.ExtendedResult = "Task is cancelled by token source";
                                }
                                else
                                    resRet.Result = (int)VPNReturnCodes.ERROR_GETTING_COUNTRY;
                            }

                            if (resRet.Result == (int)VPNReturnCodes.ERROR_ALL_OK)
                            {
                                // Success bookkeeping: the VPN service's process id is looked up
                                // by service name, and the country used is saved both in the field
                                // and in the config.
                                hydraServiceProcessId = ProcessUtils.GetProcessIDByServiceName(SERVICE_VPN_NAME);
                                Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_VERBOSE, "ActivateAsync(): Hydra service process id: {0}", hydraServiceProcessId);

                                lastVpnCountrySuccessActivated = currentCountry;

                                var configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
                                if (configObj != null)
                                {
                                    COMUtils.CallMethod(() => configObj.SetConfigValue((uint)CONFIG_VALUES.CONFIG_LAST_VPN_COUNTRY_SUCCESS_ACTIVATED, lastVpnCountrySuccessActivated));
                                }

                                // The reported country comes from the SDK's current server, not
                                // from the request; it stays empty if the server info is missing.
                                if (HydraSdk.CurrentServer != null && !string.IsNullOrWhiteSpace(HydraSdk.CurrentServer.Country))
                                {
                                    connectedCountryCode = HydraSdk.CurrentServer.Country;
                                    Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_VERBOSE, "ActivateAsync(): VPN connection server info: country <{0}>, Name <{1}>", HydraSdk.CurrentServer.Country, HydraSdk.CurrentServer.Name);
                                }
                                else
                                {
                                    Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_ERROR, "ActivateAsync(): Error getting VPN connection server info");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other unhandled exception in the activation path is reported as
                // ERROR_INVALID_SUBSCRIPTION.
                resRet.Result = (int)VPNReturnCodes.ERROR_INVALID_SUBSCRIPTION;
                resRet.ExtendedResult = ex.ToString();
            }
            finally
            {
                // This runs only in the call that finds the flag set, either the outer call or a
                // retry that inherited it, so the state change below is reported once.
                if (vpnConnecting)
                {
                    vpnConnecting = false;

                    // Connected is reported only when the result is OK and the VPN is activated.
                    // An OK result without activation, for example after cancelling during the
                    // wait, reports Disconnected.
                    if (resRet.Result == (int)VPNReturnCodes.ERROR_ALL_OK && VPNActivated)
                    {
                        // if we are here, we were cancelled while waiting for connection to be ready and we are connected
                        // and must notify UI to show quick connect wheel again
                        Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_WARNING, "ActivateAsync(): Flag vpnconnecting is true, and vpn is activated. Send connected event status");
                        _connectionService_VpnStateChanged((uint)Enums.ConnectionState.Connected);
                    }
                    else
                    {
                        _connectionService_VpnStateChanged((uint)Enums.ConnectionState.Disconnected);
                        
                        // After a connect failure or timeout, the half-open connection is torn
                        // down with a SourceName of BSTRUNKNOWN. DeactivateAsync is awaited with
                        // this token, no listeners and the reentrancy flag true.
                        if (resRet.Result == (int)VPNReturnCodes.ERROR_CONNECTING_VPN)
                        {
                            // We have to disconnect
                            INDKStringMap _mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                            // DeactivateAsync below is still called when the map could not be
                            // created, with a null map.
                            if (_mapOptions != null)
                            {
                                COMUtils.CallMethod(() =>
                                {
                                    int hRes = _mapOptions.SetStringValue("SourceName", Win32Constants.BSTRUNKNOWN.ToString());
                                });
                            }

                            await DeactivateAsync(token, null, _mapOptions, true);
                        }
                    }
                }
            }


            // The status notification is sent only while no connection attempt is flagged as in
            // progress when this line runs.
            if (!vpnConnecting)
            {
                // Launch notification for VPN status change
                if (resRet.ResponseObject != null)
                    if (resRet.ResponseObject.Result == ResponseResult.TrafficExceeded)
                        trafficExceeded = true;

                var notifData = new List<Tuple<string, object>>();

                // With traffic exceeded, an account-info update with zeroed counters is sent
                // instead of a status change.
                if (trafficExceeded)
                {
                    notifData.Add(Tuple.Create<string, object>("TrafficLimit", 0));
                    notifData.Add(Tuple.Create<string, object>("TrafficRemaining", 0));
                    notifData.Add(Tuple.Create<string, object>("TrafficUsed", 0));
                    LaunchNotification((uint)NOTIFID_VALUES.NOTIFID_STATIC_UPDATE_MYACCOUNT_INFO, notifData);
                }
                else
                {
                    // Products without My Account see ERROR_INVALID_DEVICE reported as
                    // ERROR_INVALID_SUBSCRIPTION; every other result is passed through unchanged.
                    if (!Convert.ToBoolean(GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasMyAccount"])
                        && (resRet.Result == (int)VPNReturnCodes.ERROR_INVALID_DEVICE) )
                    {
                        notifData.Add(Tuple.Create<string, object>("Result", (uint)VPNReturnCodes.ERROR_INVALID_SUBSCRIPTION));
                    }
                    else
                        notifData.Add(Tuple.Create<string, object>("Result", resRet.Result));

                    notifData.Add(Tuple.Create<string, object>("ExtendedResult", resRet.ExtendedResult));

                    if (!string.IsNullOrWhiteSpace(connectedCountryCode))
                    {
                        notifData.Add(Tuple.Create<string, object>("Country", connectedCountryCode));
                    }
                    
                    // The response is flattened by serializing it to JSON and parsing it with
                    // Windows.Data.Json. Top-level booleans, numbers and strings are copied by
                    // key, nested objects become string maps, and arrays and nulls are dropped.
                    if (resRet.ResponseObject != null)
                    {
                        // Add trafic left
                        var vpnResponseInfo = ndk.getObject("Ndk.StringMap") as INDKVariantMap;
                        if (vpnResponseInfo != null)
                        {
                            COMUtils.CallMethod(() =>
                            {
                                var s = JsonConvert.SerializeObject(resRet.ResponseObject, Formatting.Indented);
                                var disconvpn = JsonConvert.DeserializeObject<ConnectionResponse>(s);
                                var disconvpnjson = JsonObject.Parse(s);
                                int count = disconvpnjson.Count;

                                for (UInt32 i = 0; i < count; i++)
                                {
                                    string key; IJsonValue value;
                                    var res = disconvpnjson.GetNamedValueAt(i, out key, out value);

                                    JsonValueType typevalue = JsonValueType.String;
                                    if (value != null)
                                        typevalue = value.ValueType;

                                    switch (typevalue)
                                    {
                                        case JsonValueType.Array:
                                            break;
                                        case JsonValueType.Boolean:
                                            vpnResponseInfo.SetBooleanValue(key, value.GetBoolean());
                                            break;
                                        case JsonValueType.Null:
                                            break;
                                        case JsonValueType.Number:
                                            vpnResponseInfo.SetNumberValue(key, value.GetNumber());
                                            break;
                                        // Each nested value is stored as Stringify's JSON text, so
                                        // nested strings keep their quotes: a value US is stored
                                        // as "US" with the quote characters.
                                        case JsonValueType.Object:
                                            if (value.ValueType == JsonValueType.Object)
                                            {
                                                var stringmap = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                                                var jsonobj = value.GetObject();

                                                int count2 = jsonobj.Count;
                                                for (uint j = 0; j < count2; j++)
                                                {

                                                    string key2; IJsonValue value2;
                                                    var res2 = jsonobj.GetNamedValueAt(j, out key2, out value2);
                                                    stringmap.SetStringValue(key2, value2.Stringify());
                                                }

                                                vpnResponseInfo.SetMapValue(key, stringmap);

                                            }
                                            break;
                                        case JsonValueType.String:
                                            vpnResponseInfo.SetStringValue(key, value.GetString());
                                            break;
                                    }
                                }
                            });

                            // The map is attached even if the copy loop stopped partway, so
                            // listeners may receive fewer keys than the response had.
                            notifData.Add(Tuple.Create<string, object>("VPNResponse", vpnResponseInfo));

                        }
                    }

                    // This is the normal status-change notification, carrying Result,
                    // ExtendedResult, an optional Country and an optional VPNResponse map.
                    LaunchNotification((uint)NOTIFID_VALUES.NOTIFID_STATIC_VPN_CHANGE_STATUS_STEP_1, notifData);
                }

            }

            // Listeners get a completion event only when the queue is non-empty; they are read but
            // not dequeued, so the same listeners remain queued after this call.
            if (qListener != null)
                if (qListener.Count > 0)
                {
                    var evt = ndk.getObject("Ndk.Event") as INDKEvent;
                    var mapResult = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                    if (evt != null && mapResult != null)
                    {
                        int hresult = COMUtils.CallMethod(() =>
                        {
                            uint count;
                            evt.GetNumElements(out count);

                            uint idxNotificationExtra = 0;
                            uint numNotificationExtraElements = 0;

                            for (uint i = 0; i < count; i++)
                            {
                                string key;
                                INDKVariant value;
                                evt.GetStringElementAt(i, out key, out value);

                                if (key == EXTRAPROPERTY_NOTIFICATIONEXTRA)
                                {
                                    idxNotificationExtra = i;
                                    INDKVariantMap map;
                                    value.GetMapValue(out map);

                                    map.GetNumElements(out numNotificationExtraElements);
                                }
                            }

                            // The numeric result code is sent as a decimal string, and the
                            // extended text is passed through as it is.
                            mapResult.SetStringValue(EXTRAPROPERTY_RESULT_RETURN_CODE, resRet.Result.ToString());
                            mapResult.SetStringValue(EXTRAPROPERTY_RESULT_EXTENDED_RETURN_CODE, resRet.ExtendedResult);

                            bool bTrafficLimit = false;

                            if (mapOptions != null)
                            {
                                COMUtils.CallMethod(() =>
                                {
                                    uint count2 = 0;
                                    mapOptions.GetNumElements(out count2);

                                    for (uint i = 0; i < count2; i++)
                                    {
                                        string key; INDKVariant var;
                                        mapOptions.GetStringElementAt(i, out key, out var);

                                        if (key == "TrafficLimit")
                                            bTrafficLimit = var.GetBooleanValue();
                                    }
                                });
                            }

                            // When traffic is exceeded, the three traffic values are set to "0".
                            if (trafficExceeded)
                            {
                                mapResult.SetStringValue(VALUE_PROPERTY_TRAFFICLIMIT, 0.ToString());
                                mapResult.SetStringValue(VALUE_PROPERTY_TRAFFICREMAINING, 0.ToString());
                                mapResult.SetStringValue(VALUE_PROPERTY_TRAFFICUSED, 0.ToString());
                            }

                            // The event data is set once and the same event object goes to every
                            // listener.
                            evt.SetEventData(mapResult);
                        });

                        // If building the event failed, no listener is called and only the HRESULT
                        // is logged.
                        if (COMUtils.SUCCEEDED(hresult))
                        {
                            // Enumerating a ConcurrentQueue works on a snapshot, so listeners
                            // added during the loop are not called. A failure for one listener is
                            // logged and does not stop the rest.
                            foreach (var listener in qListener)
                            {
                                hresult = COMUtils.CallMethod(() =>
                                {
                                    listener.ReceiveEvent(EVENT_TYPES.EVT_COMPLETED, evt);
                                });

                                if (COMUtils.SUCCEEDED(hresult))
                                {
                                    Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_VERBOSE, "ActivateAsync(): Sended result to listener");
                                }
                                else
                                {
                                    Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_ERROR, "ActivateAsync(): Error result to listener. HRESULT {0:x}", hresult);
                                }
                            }
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_ERROR, "ActivateAsync(): Error result to listener. HRESULT {0:x}", hresult); 
                        }
                    }
                }

            Logger.GetLogger().TraceMessage(Logger.TYPE_VPN_CLIENT, Logger.LogLevel.LOG_VERBOSE, "ActivateAsync() Result: {0} Extended Result: <{1}>", resRet.Result, resRet.ExtendedResult);

            // Track activate
            string toolsProperty = "";
            // The main window title is read inside DoActionOnPrincipalDispatchter and is used as
            // the tracking property.
            DoActionOnPrincipalDispatchter(() =>
            {
                toolsProperty = System.Diagnostics.Process.GetCurrentProcess().MainWindowTitle;
            });

            // The action name ends with the upper-cased source, and the label is the result code's
            // enum name. An unnamed code prints as its number.
            GoogleTracker.trackEvent(toolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_ACTIVATE + "_FROM_" + sourceName.ToUpper(),
                                                                    ((VPNReturnCodes)resRet.Result).ToString(), null);

            return resRet;
        }
        #endregion
    }
}
