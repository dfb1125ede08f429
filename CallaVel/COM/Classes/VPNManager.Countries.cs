/*
 * Fetches the VPN country list through the Hydra SDK, turns it into an NDK list of string maps,
 * and reports the outcome to queued NDK listeners as an event map holding Result and
 * ExtendedResult. GetCountriesAsync logs in first when the SDK session is not active, reuses a
 * cached response younger than 20 seconds, and on a token-invalid reply relogs and reruns itself
 * once with reentrancy off. RefreshTokens calls the Authorization COM object and keeps an
 * exponential ban window in the shared fields timestampToBeUnbanned and stsConnectionAttemtpt,
 * which IsSTSCallsBanned reads. UpdateConfigCountry writes a country code into the GUI config.
 */
using PSCCGUIUtilsLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using PSUAApiLib;

using BridaRex.Utils;

using NdkCoreApiLib;
using Hydra.Sdk.Backend.Misc;
using Hydra.Sdk.Backend.Response;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        //Task executor async
        private async Task GetCountriesAsync(CancellationToken token, ConcurrentQueue<INDKListener> qListener, bool reentrancy = true, bool cancelled = false)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "GetCountriesAsync() Enter. Reentrancy {0}", reentrancy.ToString());
            // res starts at its defaults and is overwritten by the login result or by an error
            // code. Whatever it holds at the end is what listeners receive.
            ResultOperations res = new ResultOperations();
            // Created before the cancellation check, so a null list is only noticed later, where
            // it yields code 13 or 4.
            INDKList lCountries = ndk.getObject("Ndk.List") as INDKList;

            // An already-cancelled token skips all SDK work, but listeners are still notified
            // below with code 13.
            if (token.IsCancellationRequested)
            {
                res.Result = 13;
                res.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                //Token invalid or empty, try auth
                try
                {
                    if (!HydraSdk.IsLoggedIn)
                    {
                        res = await Login(token, true);
                    }
                    // When already logged in, res keeps its initial Result. Otherwise a failed
                    // login's result passes straight to the listeners.
                    if (res.Result == 0)
                    {
                        if (lCountries != null)
                        {
                            // The same response serves two calls made in quick succession, the
                            // online list and the local-node list.
                            GetCountriesResponse listCountries = null;// GetCountries used two times - for online and local nodes. For locals use cached response
                            bool useCached = false;
                            // The cache is valid for less than 20 seconds after the last online
                            // fetch. For example, with a fetch at t=100, a call at t=115 uses the
                            // cache, while a call at t=120 gives a difference of 20, which fails
                            // the check and fetches again.
                            if (cachedCountriesList != null && prevTimestampGetCountriesList != (long)0 && TimeUtils.DateTimeToUnixTimestamp(DateTime.Now) - prevTimestampGetCountriesList < 20)
                            {
                                // use cachedCountriesList
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "GetCountriesAsync(): Use cached country list");
                                listCountries = cachedCountriesList;
                                useCached = true;
                            }
                            else
                            {
                                // get countries 
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "GetCountriesAsync() get online country list");
                                try
                                {
                                    // Any exception from the SDK call is caught here, so
                                    // listCountries stays null and the code below sets Result 4.
                                    listCountries = await SDKHydraCall<GetCountriesResponse, string>(_ => HydraSdk.GetCountries(tokenSource.Token), "GetCountries", tokenSource.Token, null, true);
                                }
                                catch (Exception e)
                                {
                                    res.Result = 4;
                                    res.ExtendedResult = e.ToString();
                                }
                            }

                            if (listCountries != null)
                            {
                                // ExtendedResult records the SDK result, error and raw payload for
                                // logging and for the listener event, whether or not the call
                                // succeeded.
                                res.ExtendedResult = String.Format("GetCountries Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", listCountries.Result.ToString()
                                    , listCountries.Error
                                    , listCountries.RawResult);
                                res.ResponseObject = listCountries;
                                // Only a successful response is cached and listed. Its
                                // VpnCountries is enumerated below.
                                if (listCountries.IsSuccess)
                                {
                                    cachedCountriesList = listCountries;
                                    // The timestamp is refreshed only on an online fetch. Repeated
                                    // cache hits therefore cannot extend the cache past 20 seconds
                                    // from the real fetch.
                                    if (!useCached)
                                    {
                                        prevTimestampGetCountriesList = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                                    }

                                    //Add automatic select server
                                    INDKStringMap mapCountry = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                                    if (mapCountry != null)
                                    {
                                        // The automatic-selection entry is added first, marked
                                        // with 100 under REFRESH_TOKEN, while every real country
                                        // below gets 0.
                                        mapCountry.SetElement("Iso", DEFAULT_COUNTRY);
                                        mapCountry.SetElement("REFRESH_TOKEN", 100);
                                        lCountries.Add(mapCountry);
                                    }

                                    string sLogCountry = String.Empty;
                                    // Each country gets its own new map. If the NDK factory
                                    // returns null for one, that country is left out without any
                                    // error.
                                    foreach (VpnServerCountry country in listCountries.VpnCountries)
                                    {
                                        // The comma-separated country string is built only when
                                        // logging is on, which avoids string work otherwise.
                                        if (Logger.IsEnabled())
                                        {
                                            if (!string.IsNullOrEmpty(sLogCountry))
                                                sLogCountry += ", ";

                                            sLogCountry += country;
                                        }

                                        INDKStringMap mapItem = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                                        if (mapItem != null)
                                        {
                                            // Routed through COMUtils.CallMethod, so a COM failure
                                            // while filling or adding one item is not thrown out
                                            // of the loop.
                                            COMUtils.CallMethod(() =>
                                            {
                                                mapItem.SetElement("Iso", country.Code);
                                                mapItem.SetElement("REFRESH_TOKEN", 0);
                                                lCountries.Add(mapItem);
                                            });
                                        }
                                    }
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "GetCountriesAsync() Countries returned {0}", sLogCountry);
                                } else if (listCountries.Result == ResponseResult.ServiceOperationCanceled) {
                                    // A cancelled SDK operation is reported as 15, separate from
                                    // 13 for a cancelled token.
                                    res.Result = 15;
                                } else {
                                    res.Result = 4;
                                    // Only a token-invalid failure tries to relogin. Other
                                    // failures stay at 4.
                                    if (IsTokenInvalid(listCountries))
                                    {
                                        if (reentrancy)
                                        {
                                            // Relogin is tried only on the first pass. If it
                                            // returns null or a nonzero Result, the outer call
                                            // keeps 4 and notifies the listeners itself.
                                            ResultOperations resLoginAgain = await Relogin(token);
                                            if (resLoginAgain != null && resLoginAgain.Result == 0) // relogin succeeded - refresh country list and send event
                                            {
                                                // The recursive call passes reentrancy false, so a
                                                // second token failure cannot loop. It notifies the
                                                // listeners itself, and the return here skips the
                                                // outer notification so they are called only once.
                                                await GetCountriesAsync(token, qListener, false);
                                                return;
                                            }
                                        } else if (CurrentServiceVPNType > 1)
                                        {// PURE3.0
                                            // Reached on the non-reentrant pass when
                                            // CurrentServiceVPNType is above 1, changing the
                                            // reported code from 4 to 12.
                                            res.Result = 12;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                res.Result = 4;
                            }
                        }
                        else
                        {
                            // A null NDK list is reported as 13 if the token was cancelled
                            // meanwhile, otherwise as 4.
                            if (token.IsCancellationRequested)
                            {
                                res.Result = 13; 
                                res.ExtendedResult = "Task is cancelled by token source";
                            }
                            else
                            {
                                res.Result = 4;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catches failures from Login, Relogin and the recursive call, reporting 4
                    // with the exception text.
                    res.Result = 4;
                    res.ExtendedResult = e.ToString();
                }
            }

            // Notification runs on every path except the early return after a successful relogin.
            // With a null or empty queue the result is only logged.
            if (qListener != null && qListener.Count > 0)
            {
                INDKEvent evt = ndk.getObject("Ndk.Event") as INDKEvent;
                INDKStringMap mapResult = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                if (evt != null && mapResult != null)
                {
                    // Both result fields go into one map, built once and shared by every listener.
                    int nhr = COMUtils.CallMethod(() => { mapResult.SetElement("Result", res.Result); mapResult.SetElement("ExtendedResult", res.ExtendedResult); });

                    if (COMUtils.SUCCEEDED(nhr))
                    {
                        // Enumerating a ConcurrentQueue walks a snapshot without dequeuing, so
                        // listeners stay registered. One listener's failure is logged and does not
                        // stop the others.
                        foreach (var listener in qListener)
                        {
                            nhr = COMUtils.CallMethod(() => listener.Call(evt, mapResult));

                            if (COMUtils.SUCCEEDED(nhr))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "GetCountriesAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "GetCountriesAsync(): Error result to listener. HRESULT {0:x}", nhr);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "GetCountriesAsync(): Error result to listener. HRESULT {0:x}", nhr);
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "GetCountriesAsync() Result: {0} Extended Result: <{1}>", res.Result, res.ExtendedResult);
        }

       
        /// <summary>
        /// Returns OK after storing new tokens, Banned when the refresh was refused or the call is
        /// inside the ban window, and TokenErrors for HTTP 400. It returns Unknown when the
        /// Authorization object or either map cannot be obtained, or on a non-400 HTTP error.
        /// </summary>
        private STSCallStatus RefreshTokens(bool force)
        {
            STSCallStatus result = STSCallStatus.Unknown;
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "RefreshTokens() Enter. Forced: {0}", force);

            // force bypasses the ban window. A forced failure below also leaves the ban counter
            // unchanged.
            if (!force && IsSTSCallsBanned())
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "RefreshTokens() Banned until {0}", TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned).ToString());
                result = STSCallStatus.Banned;
            }
            else
            { 
                // If this lookup fails, result stays Unknown, and neither the ban nor the reset
                // below applies.
                IAuthorization auth = ndk.getObject("CallaVel.Authorization") as IAuthorization;
                if (auth != null)
                {
                    INDKStringMap mapInputRefresh = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                    INDKStringMap mapOutputRefresh = null;
                    if (mapInputRefresh != null)
                    {
                        COMUtils.CallMethod(() =>
                        {
                            // Both current tokens are sent together. The same key names are read
                            // back from the output map.
                            mapInputRefresh.SetElement("TOKEN", GetOAuthToken());
                            mapInputRefresh.SetElement("REFRESH_TOKEN", GetOAuthAlternatToken());

                            mapOutputRefresh = auth.RefreshToken(mapInputRefresh) as INDKStringMap;
                        });
                    }

                    // refresh tokens - check result
                    if (mapOutputRefresh != null)
                    {
                        Double expiration = 0;
                        string token = String.Empty;
                        string alternateToken = String.Empty;
                        // error defaults to 1, so a reply without an ERROR key counts as "same
                        // tokens" and leads to a ban.
                        Int32 error = 1;
                        string errorInfo = "";
                        HttpStatusCode errorInfoExtend = HttpStatusCode.OK;
                        COMUtils.CallMethod(() =>
                        {
                            if (mapOutputRefresh.Contains("ERROR"))
                            {
                                error = Convert.ToInt32(mapOutputRefresh.GetElement("ERROR"));
                            }
                            if (mapOutputRefresh.Contains("ERROR_INFO"))
                            {
                                errorInfo = mapOutputRefresh.GetElement("ERROR_INFO").ToString();
                            }
                            if (mapOutputRefresh.Contains("ERROR_INFO_EXTEND"))
                            {
                                // The stored value is cast directly to HttpStatusCode, so it must
                                // be boxed as that enum type or the cast throws inside CallMethod.
                                errorInfoExtend = (HttpStatusCode)mapOutputRefresh.GetElement("ERROR_INFO_EXTEND");
                            }
                            if (mapOutputRefresh.Contains("TOKEN"))
                            {
                                token = mapOutputRefresh.GetElement("TOKEN") as string;
                            }
                            if (mapOutputRefresh.Contains("REFRESH_TOKEN"))
                            {
                                alternateToken = mapOutputRefresh.GetElement("REFRESH_TOKEN") as string;
                            }
                            if (mapOutputRefresh.Contains("EXPIRATION_DATE"))
                            {
                                expiration = Convert.ToDouble(mapOutputRefresh.GetElement("EXPIRATION_DATE"));
                            }
                        });

                        switch (error)
                        {
                            //refresh OK
                            case 0:
                                // Only this case stores tokens and, through the OK branch below,
                                // clears the ban state.
                                UpdateTokens(token, alternateToken, expiration);
                                result = STSCallStatus.OK;
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "RefreshTokens() Returned new tokens");
                                break;
                            case 1:
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "RefreshTokens() Returned same tokens");
                                // Unchanged tokens count as a failed attempt and lengthen the
                                // back-off.
                                result = STSCallStatus.Banned;
                                 break;
                            //error on http call
                            case 5:
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "RefreshTokens() Error on http request");
                                // Only a 400 response maps to TokenErrors. Any other HTTP failure
                                // leaves Unknown, with no ban and no reset.
                                if (errorInfoExtend == HttpStatusCode.BadRequest)
                                    result = STSCallStatus.TokenErrors;
                                break;
                            default:

                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "RefreshTokens(): Error refreshing tokens. Error: {0}.", error);
                                // Any unknown error code is treated like a refusal and starts or
                                // extends the ban.
                                result = STSCallStatus.Banned;
                                break;
                        }
                    }
                }
                // Mark next refresh as banned if failed
                if (result == STSCallStatus.Banned && !force)
                {
                    // The ban lasts 2^attempts seconds from now: 2 seconds after the first
                    // failure, 8 after the third, 64 after the sixth. The counter only grows until
                    // an OK result resets it.
                    stsConnectionAttemtpt++;
                    // 2 sec to power connectionAttemtpt
                    timestampToBeUnbanned = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now + TimeSpan.FromSeconds(Math.Pow((double)2, (double)stsConnectionAttemtpt)));
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "RefreshTokens() Sts connection failed atempts {0}, Banned until {1}", stsConnectionAttemtpt, TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned).ToString());
                }
                else if (result == STSCallStatus.OK) // clear connection flow
                {
                    // Clearing both fields makes IsSTSCallsBanned false and restarts the back-off
                    // from 2 seconds, even when the refresh was forced.
                    timestampToBeUnbanned = 0;
                    stsConnectionAttemtpt = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// True only when CurrentServiceVPNType is above 1 and a nonzero unban time lies in the
        /// future. Any other service type is never banned.
        /// </summary>
        private bool IsSTSCallsBanned()
        {
            bool isSTS_available = CurrentServiceVPNType > 1;
            // Zero means no ban is set. The stored Unix time is converted to local time before
            // comparing with DateTime.Now.
            bool result = timestampToBeUnbanned != 0  && TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned) > DateTime.Now;
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "IsSTSCallsBanned() return '{0}'", result);
            return isSTS_available && result;

        }

        /// <summary>
        /// Returns true only if the config object exists and SetConfigValue succeeds by HRESULT. A
        /// null config object gives false with no call made.
        /// </summary>
        public bool UpdateConfigCountry(string vCountry)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Debug, "UpdateConfigCountry() Country code '{0}'", vCountry);
            bool result = false;
            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            // The code is passed as given. A null or empty vCountry is not checked here.
            if (configObj != null)
                result = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => configObj.SetConfigValue(67148170, vCountry)));

            return result;
        }
    }

}
