/*
 * Reads and writes the VPN part of a COM configuration store, refreshes access and alternate
 * tokens, tracks connection state and passes state and traffic changes to registered COM
 * listeners. Most methods first make sure `ndk` is initialized, then fetch a configuration object
 * from it and wrap each COM call in `COMUtils.CallMethod`, which returns an HRESULT.
 * `RefreshTokens` reads the stored tokens, sends them to the authorization object and saves the
 * new ones through `UpdateTokens`. It also keeps an exponential backoff, held in
 * `stsConnectionAttemtpt` and `timestampToBeUnbanned`, that `IsSTSCallsBanned` checks on later
 * calls. `IsVPNConnected` logs in if needed, asks the SDK for the connection state and feeds any
 * change into `_connectionService_VpnStateChanged`, which updates the shared `vpn*` flags and
 * notifies listeners.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using UnifiedSDK.Core;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.RPC.Vpn;

using PSUAApiLib;
using BridaRex.Utils;

namespace VELROBEX
{
    /// <summary>
    /// This class manages the VPN based on the vpn connector of the SDK.
    /// This class have all the methods and properties required to manage the VPNs conections
    /// </summary>
    public partial class VPNManager : PSCCGUIUtilsLib.IVPNManager, PSUAApiLib.IUAService
    {
        public void SetConfigRequireRestart(bool value)
        {
            // This looks up the configuration object by a literal name rather than through
            // `Constants.NDKCORE_CONFIG_OBJ`, and it does not re-initialize `ndk` first as the
            // getters below do.
            PSCCGUIUtilsLib.ICCGUIConfig config = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;

            // When the configuration object can't be obtained, nothing is written and nothing is
            // logged.
            if (config != null)
            {
                int hr = COMUtils.CallMethod(() =>
                   {
                       config.SetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_REQUIRE_SYSTEM_RESTART, value);
                   });

                // A failed HRESULT is only logged at debug level; the caller gets no result.
                if (COMUtils.FAILED(hr))
                    Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "SetConfigRequireRestart(): Error setting value to  INTERFACECFG_VPN_REQUIRE_SYSTEM_RESTART. HRESULT {0:x}", hr);
            }
        }

        /// <summary>
        /// Function tor set the value of VPNRequireSystemRestart on REgistry to indicate that a system restart is required or not
        /// The value is on registry because this function can be called when the application backend is not on execution and
        /// this flag will be readed when the console process start
        /// </summary>
        public void SetVPNRestartMarkValueOnRegistry()
        {
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "SetVPNRestartOnRegistry(): Enter");

            try
            {
                // The flag lives under the `.DEFAULT` user hive, so it does not depend on which
                // user profile the caller runs under.
                RegistryKey subkey = Registry.Users.OpenSubKey(@".DEFAULT\Software\Panda Security\Panda VPN");

                // A missing key is created below as volatile, so Windows discards it, along with
                // the flag, when the system restarts.
                if (subkey == null)
                {
                    //Create the subkey and store it as a ".DEFAULT" subkey under Registry.Users
                    subkey = Registry.Users.CreateSubKey(@".DEFAULT\Software\Panda Security\Panda VPN", true, RegistryOptions.Volatile);
                }

                // The value written is always 1; nothing in this method clears or lowers it.
                if (subkey != null)
                {
                    //Modify (or create) a Registry value in the ".DEFAULT" subkey
                    subkey.SetValue("VPNRequireSystemRestart", 1, RegistryValueKind.DWord);
                }
            }
            catch (Exception e)
            {
                // Any registry exception, such as a denied access, is logged and swallowed, so the
                // method returns normally either way.
                Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.ERROR, "SetVPNRestartOnRegistry(): Error updating registry. Exception info: {0}", e.ToString());
            }

            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "SetVPNRestartOnRegistry(): Exit");
        }

        /// <summary>
        /// Method to get the state of the AutoRefreshToken POC Setting.
        /// The POC setting specifies if the application will automatically 
        /// refresh the VPN tokens before expired error happened
        /// </summary>
        /// <returns>
        /// - AutoRefresh POC value if succeeded 
        /// - false if error
        /// </returns>
        private bool GetTimerRefreshTokensEnabled()
        {

            // Each getter re-creates the proxy when it is not initialized, so these methods can be
            // called before the rest of the manager has set `ndk` up.
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // This stays false when the configuration object is missing, so auto-refresh is off by
            // default.
            bool refreshTokensEnabled = false;
            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj is not null)
            {
                COMUtils.CallMethod(() =>
                {
                    // The stored value is passed through `Convert.ToBoolean`, so a numeric 0 gives
                    // false and any other number gives true.
                    refreshTokensEnabled = Convert.ToBoolean(configObj.GetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TIMER_REFRESH_TOKENS_ENABLED));
                });
            }


            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "GetTimerRefreshTokensEnabled() return '{0}'", refreshTokensEnabled);
            return refreshTokensEnabled;
        }


        /// <summary>
        /// Method to obtain expiration date form config object
        /// </summary>
        /// <returns>
        ///- the token Expiration date
        ///- 0 if is not possbile to accesss to the config object 
        /// </returns>
        private double GetExpirationDate()
        {
            // 0.0 is both the value returned when there is no configuration object and the value a
            // caller sees when no expiration was ever stored.
            double res = 0.0;

            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj is not null)
            {
                COMUtils.CallMethod(() =>
                {
                    // The stored value is treated as Unix time, as the log line below shows by
                    // converting it with `TimeUtils.UnixTimeToDateTime`.
                    res = Convert.ToDouble(configObj.GetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TOKEN_EXPIRATION));
                });
            }
            else
            {
                Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.ERROR, "Error getting {0}", Constants.NDKCORE_CONFIG_OBJ);
            }

            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "GetExpirationDate() return '{0}' FormatData {1}", res, TimeUtils.UnixTimeToDateTime(res).ToString());
            return res;
        }


        /// <summary>
        /// Method to obtain OAuth token
        /// </summary>
        /// <returns>
        /// - the OAuthToken
        /// - empty string if error
        /// </returns>
        private string GetOAuthToken()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj is not null)
            {
                // The result goes into the shared `oauthToken` field, not a local variable, so
                // every call to this getter also refreshes the cached token. If the stored value
                // is not a string, the `as` cast makes the field null.
                COMUtils.CallMethod(() => oauthToken = configObj.GetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TOKEN) as string);
            }


            // Only whether a token is present is logged, never the token text.
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "GetOAuthToken() return token present '{0}'", !string.IsNullOrEmpty(oauthToken));

            // When the configuration object is missing, the field is left as it was, so the method
            // returns the last cached token rather than an empty string.
            return oauthToken;
        }

        /// <summary>
        /// Method to obtain Alternate token
        /// </summary>
        /// <returns>
        /// - the Alternate OAuthToken
        /// - empty string if error
        /// </returns>
        private string GetOAuthAlternatToken()
        {
            // Unlike `GetOAuthToken`, this uses a local variable, so it returns empty when no
            // configuration object is available and it changes no shared state.
            string token = string.Empty;

            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj is not null)
            {
                COMUtils.CallMethod(() => token = configObj.GetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TOKEN_ALTERNATE) as string);
            }


            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "GetOAuthAlternatToken() return token present '{0}'", !string.IsNullOrEmpty(token));
            return token;
        }

        /// <summary>
        /// Determines if STS connections are banned due to continous error in the connectiona with sts
        /// </summary>
        /// <returns>
        /// true if is forbbiden
        /// #false if its allow 
        /// </returns>
        private bool IsSTSCallsBanned()
        {
            // Type values above 1 are the only ones for which a ban can apply. For types 0 and 1
            // this method always returns false, whatever the timestamp.
            bool isTimeToConnect = CurrentServiceVPNType > 1U;
            // Zero means no ban is set. Example: a failed refresh sets the unban time to now + 4
            // s; a call 2 s later finds it still in the future, so it counts as banned, while a
            // call 5 s later does not.
            bool isTimestampCorrect  = (timestampToBeUnbanned != 0) && TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned) > DateTime.Now;

            // Only the timestamp part is logged here; the service-type condition applied in the
            // return is not shown in the log.
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "IsSTSCallsBanned() return '{0}'", isTimestampCorrect);

            return isTimeToConnect && isTimestampCorrect;
        }

        /// <summary>
        /// Method to update the new tokens 
        /// </summary>
        /// <param name="newToken">New Token</param>
        /// <param name="newRefreshToken">New Alternate token</param>
        /// <param name="expirationUnixTime">New Expiratio time</param>
        public void UpdateTokens(object newToken, object newRefreshToken, object expirationUnixTime) 
        {
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "UpdateTokens() Enter");
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "UpdateTokens() New token present '{0}'", !string.IsNullOrEmpty(newToken as string));
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "UpdateTokens() New Alternate token present '{0}'", !string.IsNullOrEmpty(newRefreshToken as string));
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "UpdateTokens() Expiration date '{0}'", expirationUnixTime);

            PSCCGUIUtilsLib.ICCGUIConfig configObj;
            

            // `GetOAuthToken` re-reads the stored access token and, as a side effect, updates the
            // `oauthToken` cache. The configuration is written only when the new access token
            // differs from the stored one. When they match, the alternate token and the expiration
            // passed in are not stored either.
            if (GetOAuthToken()!= (string)newToken)
            {
                if (!ndk.Initialized)
                {
                    ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
                }

                configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
                if (configObj is not null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        // The three values are written together in one `CallMethod` block, so
                        // readers see a matching set of access token, alternate token and
                        // expiration.
                        configObj.SetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TOKEN, newToken);
                        configObj.SetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TOKEN_ALTERNATE, newRefreshToken);
                        configObj.SetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TOKEN_EXPIRATION, expirationUnixTime);
                    });
                }
            }

            // The cache always takes the new access token, even when the configuration was not
            // written because the configuration object was missing.
            oauthToken = newToken as string;
            
        }
        
        /// <summary>
        /// Method to refresh the VPN tokens
        /// The method will check the connectivity with STS is banned or not and request new access and alternate tokens.
        /// It will update this values on tge configObj, so its available for other parts of the application
        /// </summary>
        /// <param name="force">if true, the method will retry the configuration even if there are NO blocking errors detected</param>
        private STSCallStatus RefreshTokens(bool force)
        {
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "RefreshTokens() Enter. Forced: {0}", force);

            // Fast path
            if (!force && IsSTSCallsBanned())
            {
                Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "RefreshTokens() Banned until {0}", TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned).ToString());
                return STSCallStatus.Banned;
            }

            // `Unknown` is what the caller gets when the authorization object or the string maps
            // can't be obtained, and when an HTTP error is not a Bad Request.
            STSCallStatus retRefresh = STSCallStatus.Unknown;

            PSCCGUIUtilsLib.IAuthorization auth = ndk.getObject("VELROBEX.Authorization") as PSCCGUIUtilsLib.IAuthorization;

            if (auth is not null)
            {
                // The input map is a fresh object from `ndk`, filled with the current access and
                // alternate tokens as read from the configuration store.
                NdkCoreApiLib.INDKStringMap mapInputRefresh = ndk.getObject(Constants.NDKCORE_STRINGMAP_OBJ) as NdkCoreApiLib.INDKStringMap;
                NdkCoreApiLib.INDKStringMap mapOutputRefresh = null;
                if (mapInputRefresh is not null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        mapInputRefresh.SetElement("TOKEN", GetOAuthToken());
                        mapInputRefresh.SetElement("REFRESH_TOKEN", this.GetOAuthAlternatToken());

                        // `RefreshToken` runs inside the same `CallMethod` block as the map setup,
                        // so if it fails the output map stays null and the result stays `Unknown`.
                        mapOutputRefresh = auth.RefreshToken(mapInputRefresh) as NdkCoreApiLib.INDKStringMap;
                    });
                }


                if (mapOutputRefresh is not null)
                {

                    // Get aouth fields
                    Double expiration = 0.0;
                    string token = string.Empty;
                    string alternateToken = string.Empty;
                    // If the output has no ERROR key, this generic authorization error code stays
                    // in place and the switch below handles it like any other returned code.
                    int error = (int)NDKVpnManagerErrors.NDKVPNCLIENT_IAUTHORZATION_ERROR;
                    string errorInfo = "";
                    System.Net.HttpStatusCode errorInfoExtend = System.Net.HttpStatusCode.OK;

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
                            // The extended info is cast directly to `HttpStatusCode`, which here
                            // is compared only with Bad Request.
                            errorInfoExtend = (System.Net.HttpStatusCode) mapOutputRefresh.GetElement("ERROR_INFO_EXTEND");
                        }

                        if (mapOutputRefresh.Contains("TOKEN"))
                        {
                            // Keys missing from the output map leave the token, alternate token
                            // and expiration at their empty or zero defaults.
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
                        case (int)NDKVpnManagerErrors.NDKVPNCLIENT_IAUTHORZATION_OK:

                            // Only a success code stores the returned values. `UpdateTokens` then
                            // writes all three, but only if the returned access token differs from
                            // the stored one.
                            UpdateTokens(newToken: token, newRefreshToken: alternateToken, expirationUnixTime: expiration);
                            retRefresh = STSCallStatus.OK;
                            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "RefreshTokens() Returned new tokens");
                            break;

                        case (int)NDKVpnManagerErrors.NDKVPNCLIENT_IAUTHORZATION_AUTHERROR:

                            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "RefreshTokens() Returned same tokens");
                            // An authorization error counts as a ban, so a non-forced call below
                            // extends the backoff window.
                            retRefresh = STSCallStatus.Banned;
                            break;

                        case (int)NDKVpnManagerErrors.NDKVPNCLIENT_IAUTHORZATION_EXTENDED_HTTP_ERROR:

                            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "RefreshTokens() Error on http request");
                            // Only HTTP 400 is reported as `TokenErrors`; any other status keeps
                            // `Unknown` and leaves the backoff counters unchanged.
                            if (errorInfoExtend == HttpStatusCode.BadRequest)
                            {
                                    retRefresh = STSCallStatus.TokenErrors;
                            }
                            break;

                        default:
                            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.ERROR, "RefreshTokens(): Error refreshing tokens. Error: {0}.", error);
                            // Any unrecognized code, including the default used when ERROR is
                            // missing, is treated as a ban.
                            retRefresh = STSCallStatus.Banned;
                            break;
                    }
                }
            }

            // Forced calls never extend the backoff window, even when the result is `Banned`.
            if (retRefresh == STSCallStatus.Banned && !force)
            {
                // If the client is banned, extend the connection attempts timer using exponential backoff
                stsConnectionAttemtpt++;
                // The window is 2^n seconds after the nth failure in a row. Example: with 2
                // earlier failures the counter becomes 3, so the next non-forced attempt is
                // blocked for 8 s.
                timestampToBeUnbanned = TimeUtils.DateTimeToUnixTimestamp(DateTime.Now + TimeSpan.FromSeconds(Math.Pow(2d, stsConnectionAttemtpt)));
                Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "RefreshTokens() Sts connection failed atempts {0}, Banned until {1}", stsConnectionAttemtpt, TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned).ToString());
            }
            else if (retRefresh == STSCallStatus.OK)
            {
                // If the client is not banned, reset the connection attempts timer
                timestampToBeUnbanned = default;
                // Only a successful refresh resets the backoff; `Unknown` and `TokenErrors` keep
                // whatever window and count were already in place.
                stsConnectionAttemtpt = default;
            }

            return retRefresh;
        }

        /// <summary>
        /// Method to obtain a value for Autonconnect on WiFi Open Network
        /// </summary>
        /// <returns>
        /// - Value for AutoconnectOnWifiUnsecure
        /// - false if error
        /// </returns>
        private bool GetAutoStartStatusOnWifiUnsecure()
        {
            // False is the default when the configuration object can't be obtained.
            bool value = false;
            // Unlike the token getters, this does not re-initialize `ndk` first.
            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;

            if (configObj is not null) 
            {
                COMUtils.CallMethod(() => value = Convert.ToBoolean(configObj.GetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_STARTUP_UNSECURE_NETWORK)));
            }

            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "GetAutoStartStatusOnWifiUnsecure() return '{0}'", value);
            return value;
        }


        /// <summary>
        /// Method for update the timer time for check quota.
        /// </summary>
        /// <param name="forceUnlimited"></param>
        private void UpdateCheckTraffictTimer(Boolean forceUnlimited = false)
        {

            // `forceUnlimited` lets a caller switch to the unlimited-plan interval before
            // `isTrafficUnlimited` itself is set. The non-short-circuit `|` gives the same result
            // as `||` for two bools.
            if (isTrafficUnlimited | forceUnlimited)
            {
                // The interval is changed only when it differs from the target, so repeated calls
                // with the same plan do not restart the timer.
                if (timerCheckTraffic.Interval != TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS)
                {
                    Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "UpdateCheckTraffictTimer(): Updating timer to {0} secs", TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS/1000);
                    timerCheckTraffic.Interval = TIMER_CHECK_TRAFFIC_UNLIMITED_MILLISECS;
                    if (timerCheckTraffic.Enabled)
                    {
                        // A running timer is stopped and started so it counts the new interval
                        // from now. A stopped timer keeps the new interval and stays stopped.
                        timerCheckTraffic.Stop();
                        timerCheckTraffic.Start();
                    }
                }
                    
            }
            else
            {
                if (timerCheckTraffic.Interval != TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS)
                {
                    Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "UpdateCheckTraffictTimer(): Updating timer to {0} secs", TIMER_CHECK_TRAFFIC_LIMITED_MILLISECS / 1000);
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
        /// Callback to proccess SessionRegisterClientListener
        /// </summary>
        /// <param name="data">NDK event</param>
        private void SessionRegisterClientListener_NotifCallback(NdkCoreApiLib.INDKEvent data)
        {
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "SessionRegisterClientListener_NotifCallback() Enter");

            if (data is not null)
            {
                int countClientRegistered = 0;

                // The event data is read as the number of registered clients; if it can't be read,
                // the count stays 0 and no queued task is started.
                COMUtils.CallMethod(() => countClientRegistered = Convert.ToInt32(data.GetEventData()));

                Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "SessionRegisterClientListener_NotifCallback() Registered client {0}", countClientRegistered);

                if (countClientRegistered > 0)
                {
                    // The queued tasks are started and the list cleared under the same lock, so a
                    // task added concurrently is neither missed nor started twice.
                    lock (pendingTaskLock)
                    {
                        try
                        {
                            // The queued tasks are expected to be unstarted (cold) tasks; `Start`
                            // throws on one that has already been started.
                            foreach (Task task in listNotifPendingTask)
                            {
                                task.Start();
                            }
                            listNotifPendingTask.Clear();

                        }
                        catch
                        {

                        }
                    }
                }
            }
            else
            {
                Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "SessionRegisterClientListener_NotifCallback() indkevent is null.");
            }
            
        }

        /// <summary>
        /// Method to call the listeners when the trafic info change
        /// </summary>
        /// <param name="mapTraficInfo"> The traffic info</param>
        private void CallTrafficListeners(NdkCoreApiLib.INDKStringMap mapTraficInfo)
        {
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "CallTrafficListeners() Enter");
            // The lock keeps the listener collection unchanged while it is being walked, against
            // concurrent adds and removes.
            lock (trafficInfoListenersLock)
            {
                try
                {
                    List<NdkCoreApiLib.INDKListener> listDeleteListeners = new List<NdkCoreApiLib.INDKListener>();

                    foreach (NdkCoreApiLib.INDKListener pListener in TrafficInfoListeners)
                    {
                        if (pListener is not null)
                        {
                            // Each listener gets its own event object from `ndk`, carrying the
                            // same traffic map.
                            NdkCoreApiLib.INDKEvent evt = this.ndk.getObject(Constants.NDKEventObject) as NdkCoreApiLib.INDKEvent;

                            if (evt is not null)
                            {
                                int hr = COMUtils.CallMethod(() => 
                                {
                                    evt.SetEventData(mapTraficInfo);
                                    pListener.Notify(evt);
                                });

                                // A listener whose `Notify` returns one of these four HRESULTs is
                                // collected and removed after the loop. Any other failure keeps
                                // the listener registered.
                                if (hr == unchecked((int)0x800706BA) ||
                                    hr == unchecked((int)0x80010007) ||
                                    hr == unchecked((int)0x80010012) ||
                                    hr == unchecked((int)0x80010108))
                                {
                                    listDeleteListeners.Add(pListener);
                                }
                            }
                        }
                    }

                    //Delete listeners to be removed from the list
                    foreach (NdkCoreApiLib.INDKListener listenerRemove in listDeleteListeners)
                    {
                        // Removal happens after the loop, so the collection is not changed while
                        // it is being enumerated.
                        RemoveTrafficInfoChange(listenerRemove);
                    }
                }
                catch
                {
                }
            }
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "CallTrafficListeners() Exit");
        }


        /// <summary>
        /// Method to get the country of the correct country
        /// </summary>
        /// <returns>
        /// - the country code 
        /// - empty string if error
        /// </returns>
        public object GetCurrentCountry()
        {
            // A null or non-string configuration value makes the `as` cast give null, so callers
            // can receive null as well as "".
            string retCountry = "";
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj is not null)
            {
                COMUtils.CallMethod(() => retCountry = configObj.GetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_COUNTRY) as string);

            }

            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "GetCurrentCountry() country '{0}'", retCountry);
            return retCountry;
        }

        /// <summary>
        /// Method to store the country code in the configuration
        /// </summary>
        /// <param name="vCountry"></param>
        /// <returns></returns>
        public bool UpdateConfigCountry(string vCountry)
        {
            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "UpdateConfigCountry() Country code '{0}'", vCountry);

            bool bRet = false;
            
            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj is not null)
            {
                // Success is judged only by the HRESULT from `CallMethod`; a missing configuration
                // object returns false.
                bRet = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => configObj.SetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_COUNTRY, vCountry)));
            }

            return bRet;
        }

        /// <summary>
        /// Delegate method for VpnStateChanged proerty of IVpnConnector 
        /// </summary>
        /// <param name="status"> it can be:
        /// 0: disconnect/idle
        /// 1: disconnecting
        /// 2: connected
        /// 3: connecting
        ///</param>
        private void _connectionService_VpnStateChanged(UInt32 status)
        {
            string statusString = "";
            switch (status)
            {
                case 0://Status.Disconnected:
                    // Disconnecting stops the traffic polling timer and clears both cached country
                    // values.
                    if (timerCheckTraffic.Enabled)
                    {
                        timerCheckTraffic.Stop();
                    }
                    statusString = "Disconnected";
                    this.currentCountry = string.Empty;
                    vpnConnectedCountry = null;
                    break;
                case 2://Status.Connected:
                    statusString = "Connected";
                    // On connect, `offlineTraffic` is reset and traffic polling starts if it is
                    // not already running.
                    offlineTraffic = false;
                    if (!timerCheckTraffic.Enabled)
                    {
                        timerCheckTraffic.Start();
                    }
                    break;
                case 3://Status.Connecting:
                    statusString = "Connecting";
                    break;
                case 1://Status.Disconnecting:
                    statusString = "Disconnecting";
                    break;
            }

            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "_connectionService_VpnStateChanged() status '{0}'", statusString);

            // Disconnecting (1) still counts as connected and Connecting (3) still counts as
            // disconnected. Example: status 3 gives connected = false, disconnected = true,
            // connecting = true, disconnecting = false.
            vpnConnected = ( (status == 2U) || (status == 1U) );
            vpnDisconnected = ( (status == 0U) || (status == 3U) );
            vpnConnecting = (status == 3U);
            vpnDisconnecting = (status == 1U);

            lock (connectionStatusListenersLock)
            {
                try
                {
                    List<NdkCoreApiLib.INDKListener> listDeleteListeners = new List<NdkCoreApiLib.INDKListener>();

                    // Listeners are notified with the raw status number, each through its own
                    // event object from `ndk`, in the same pattern used for traffic listeners.
                    foreach (NdkCoreApiLib.INDKListener pListener in ConnectionStatusListeners)
                    {
                        if (pListener is not null)
                        {
                            NdkCoreApiLib.INDKEvent evt = this.ndk.getObject(Constants.NDKEventObject) as NdkCoreApiLib.INDKEvent;

                            if (evt is not null)
                            {
                                int hr = COMUtils.CallMethod(() => 
                                {
                                    evt.SetEventData(status);
                                    pListener.Notify(evt);
                                });

                                // The same four HRESULTs mark a listener for removal after the
                                // loop; other failures keep the listener registered.
                                if (hr == unchecked((int)0x800706BA) ||
                                    hr == unchecked((int)0x80010007) ||
                                    hr == unchecked((int)0x80010012) ||
                                    hr == unchecked((int)0x80010108))
                                {
                                    listDeleteListeners.Add(pListener);
                                }
                            }
                        }
                    }

                    //Delete listeners to be removed from the list
                    foreach (NdkCoreApiLib.INDKListener listenerRemove in listDeleteListeners)
                    {
                        RemoveStatusConnectionChange(listenerRemove);
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Method to get the percent of data to notify the user, when use is almost out of data
        /// </summary>
        /// <returns>uint percent >=0 and <=100</returns>
        private uint GetTrafficPercentForNotify()
        {
            // 80 is the fallback used when the configuration object can't be obtained. No range
            // check is done on the stored value.
            uint percent = 80U;

            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject(Constants.NDKCORE_CONFIG_OBJ) as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj is not null)
            {
                COMUtils.CallMethod(() =>
                {
                    percent = Convert.ToUInt32(configObj.GetConfigValue((uint)PSCCGUIUtilsLib.ConfigGroup.INTERFACECFG_VPN_TRAFIC_PERCENTAGE_TO_NOTIFY_USER));
                });

            }

            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.INFO, "GetTrafficPercentForNotify() Value: {0}", percent);

            return percent;
        }

        /// <summary>
        /// Determines if the tokens are missing or if the rpc response reports a token or state error.
        /// </summary>
        /// <param name="result">result of rpc method</param>
        private bool IsTokenInvalid(MethodResponse result)
        {
            // Three separate conditions each mark the token as invalid: an empty SDK access token;
            // an empty stored OAuth token when the service type is above 1; or a response result
            // of invalid token, token too old or invalid operational state. A null `result` alone
            // never marks the token as invalid.
            if (string.IsNullOrWhiteSpace(sdkAccessToken) ||
                (string.IsNullOrWhiteSpace(GetOAuthToken()) &&
                 CurrentServiceVPNType > 1) ||
                (result?.Result == ResponseResult.InvalidToken ||
                    result?.Result == ResponseResult.TokenTooOld ||
                    result?.Result == ResponseResult.InvalidOperationalState))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Launch Notification for .net console
        /// </summary>
        /// <param name="notifid"> Id notification</param>
        /// <param name="data"> Data for notify, it will be a pair value of field name and value. </param>
        private bool LaunchNotification(UInt32 notifid, List<Tuple<string, object>> data)
        {
            Boolean bRet = false;

            Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.DEBUG, "LaunchNotification() Notification id {0:X}", notifid);

            NdkCoreApiLib.INDKNotification notif = this.ndk.getObject(Constants.NDKNOTIFICATION) as NdkCoreApiLib.INDKNotification;
            NdkCoreApiLib.INDKNotificationData notifData = this.ndk.getObject(Constants.NDKNOTIFICATIONDATA) as NdkCoreApiLib.INDKNotificationData;

            if (notif is not null && notifData is not null)
            {
                // These four fields are set before the caller's pairs, so every notification
                // carries an event id, is shown to the user and is neither reported nor raised as
                // an alert unless a caller pair changes that.
                COMUtils.CallMethod(() => notifData.SetElement(Constants.NDKNOTIFEVENTIDDATA, notifid));
                COMUtils.CallMethod(() => notifData.SetElement(Constants.NDKNOTIFSHOWUSER, true));
                COMUtils.CallMethod(() => notifData.SetElement(Constants.NDKNOTIFREPORT, false));
                COMUtils.CallMethod(() => notifData.SetElement(Constants.NDKNOTIFALERT, false));

                if (data is not null)
                {
                    // Each caller pair is set as its own element, using `Item1` as the field name
                    // and `Item2` as the value.
                    foreach (Tuple<string, object> pairData in data)
                    {
                        COMUtils.CallMethod(() => notifData.SetElement(pairData.Item1, pairData.Item2));
                    }
                }

                // Only the `Send` HRESULT decides the return value; failures while setting
                // elements are not checked.
                int hr = COMUtils.CallMethod(() => notif.Send(notifData));

                if (COMUtils.FAILED(hr))
                {
                    Logger.GetLogger().TraceMessage(Constants.VPNCLIENT_CATEGORY, Logger.LogLevel.ERROR, "LaunchNotification() : Error sending notification: HRESULT {0:X}", hr);
                }
                else
                {
                    bRet = true;
                }
            }

            // False is also returned when either the notification object or its data object can't
            // be obtained from `ndk`.
            return bRet;
        }


        /// <summary>
        /// Method to login on vpn service if it is not logged
        /// The methods block until login success/fault
        /// </summary>
        void DoLoginIsNeccessary()
        {
            if (!isLoggedIn)
            {
                // The login runs on a thread-pool task and the caller's thread blocks on it. After
                // this call, `isLoggedIn` reflects the login outcome.
                Task.Run(async () => await Login(GetSafeToken(), true)).Wait(GetSafeToken());
            }
        }
        

        /// <summary>
        /// Method to know if VPN is connectividy is stablished or not
        /// </summary>
        /// <returns>true or false if connection is stablished</returns>
        private bool IsVPNConnected()
        {
            // Logging in first means that when login fails, this returns false without calling the
            // SDK.
            DoLoginIsNeccessary();

            if (!isLoggedIn)
            {
                return false;
            }

            // The async SDK call is run through `Task.Run` and then blocked on with `GetResult`,
            // so this method can stay synchronous for its callers.
            var result = Task.Run(async () => 
                await this.SDKUnifiedCall<GetConnectionStateResponse, object>(
                    async (_params) => await UnifiedSdkObject.GetConnectionStateAsync()
                        .ConfigureAwait(false),
                    "ConnectionVPN", GetSafeToken())).GetAwaiter().GetResult();

            if (result is not null && result.Result is ResponseResult.Success)
            {
                switch (result.OperationalState)
                {
                    // A state change is raised only when the local flag disagrees with the SDK, so
                    // listeners are not notified again for a state they already know about.
                    case OperationalState.Connected when vpnConnected is false
                        : _connectionService_VpnStateChanged((UInt32)VPNState.Connected); break;
                    case OperationalState.Connecting when vpnConnecting is false 
                        : _connectionService_VpnStateChanged((UInt32)VPNState.Connecting); break;
                    case OperationalState.Disabled when vpnDisconnected is false
                        : _connectionService_VpnStateChanged((UInt32)VPNState.Disconnected); break;
                }

                // The return value is the shared flag after any update above, so a Disconnecting
                // state still reports as connected.
                return vpnConnected;
            }
            
            // A null response or any non-success result counts as not connected and leaves the
            // state flags unchanged.
            return false;
        }
    }
}
