/*
 * Runs the VPN manager's startup and login flow, along with the config and registry flags that
 * control it. StartOperations moves a pending restart flag from the GUI config into a registry
 * mark, queues a traffic check, and optionally auto-activates. If activation fails before any
 * client is registered, a deferred StartOperations is queued in listNotifPendingTask, and
 * SessionRegisterClientListener_NotifCallback starts it later. Login serialises LoginImpl under
 * synchLogin. LoginImpl checks preconditions, logs in through HydraSdk, and on token errors
 * refreshes through STS and retries itself once with reentrancy false. attemtpsRefreshValidTokens
 * is shared across calls and counts failed STS refreshes.
 */
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Models;
using BridaRex.Models.Listeners;
using BridaRex.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NdkCoreApiLib;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using START_TYPE = PSUAApiLib.START_TYPE;
using SERVICE_STATUS = PSUAApiLib.SERVICE_STATUS;
using ConsoleCommonWpfLib.Utils;
using UsageObj = PSUAApiLib.UsageObj;
using static PSUAApiLib.Enums;
using Microsoft.Win32;
using Hydra.Sdk.Backend;
using Hydra.Sdk.Backend.Misc;
using Hydra.Sdk.Base;
using Hydra.Sdk.Windows;
using Hydra.Sdk.Backend.Response;
using Hydra.Sdk.Windows.Misc;
using Hydra.Sdk.Vpn.Response;
using Hydra.Sdk.Base.Mapper;
using Hydra.Sdk.Vpn;
using Hydra.Sdk.Vpn.Request;
using Hydra.Sdk.Backend.Request;
using Newtonsoft.Json;
using System.Windows.Controls;
using Hydra.Sdk.Vpn.Misc;
using ConsoleCommonWpfLib.Misc;
using System.Linq;
using Hydra.Sdk.Vpn.Requests;
using ConsoleCommonWpfLib.User.Controls;
using ConsoleCommonWpfLib.Delegates;
using ConsoleCommonWpfLib;
using Hydra.Sdk.Vpn.Native;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        #region REGISTRY_MGMT
        /// <summary>
        /// Reads the URL exclusion list from the GUI config object. Returns an empty list rather
        /// than null when the config object is missing or the stored value is not a string array.
        /// </summary>
        private List<string> GetVPNURLExclusionsList()
        {
            List<string> lstUrlConfig = new List<string>();
            var configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if(configObj != null)
            {
                string[] buffConfig = null;
                // The `as string[]` cast turns a value of any other type into null instead of
                // throwing, so the empty list is kept.
                COMUtils.CallMethod(() => buffConfig = configObj.GetConfigValue((uint)FromManaged.CCCFG_VPN_URL_EXCLUSION_LIST) as string[]);
                if(buffConfig != null)
                {
                    lstUrlConfig = buffConfig.ToList();
                }
            }

            // The count is logged whether or not the config read succeeded, so 0 covers both "no
            // config" and "empty list".
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "GetVPNURLExclusionsList(): Exclusion list count: {0}", lstUrlConfig.Count);

            return lstUrlConfig;


        }
        /// <summary>
        /// Reads the restart-required flag from the GUI config and returns false when no config
        /// object is available. StartOperations uses this together with
        /// SetConfigRequireRestart(false) to move the flag into the registry mark.
        /// </summary>
        public bool GetConfigRequiredRestart()
        {
            bool bReq = false;
            var config = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if(config != null)
            {
                // Convert.ToBoolean returns false for a null value, so an unset config entry reads
                // as "no restart needed".
                COMUtils.CallMethod(() => bReq = Convert.ToBoolean(config.GetConfigValue((uint)FromManaged.INTERFACECFG_VPN_REQUIRE_SYSTEM_RESTART)));
            }

            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "GetConfigRequiredRestart(): Exit with {0}", bReq.ToString());

            return bReq;
        }

        /// <summary>
        /// Writes the restart-required flag back to the GUI config. Nothing is returned, so the
        /// caller cannot tell whether the write happened.
        /// </summary>
        public void SetConfigRequireRestart(bool value)
        {
            var config = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (config != null)
            {
               int hr = COMUtils.CallMethod(() => config.SetConfigValue((uint)FromManaged.INTERFACECFG_VPN_REQUIRE_SYSTEM_RESTART, value));
               // A failed HRESULT is only traced at DEBUG level. When the config object is missing
               // there is no trace at all.
               if (COMUtils.FAILED(hr))
               {
                  Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "SetConfigRequireRestart(): Error setting value to  INTERFACECFG_VPN_REQUIRE_SYSTEM_RESTART. HRESULT {0:x}", hr);
               }
            }
        }

        /// <summary>
        /// Writes VPNRequireSystemRestart = 1 as a DWORD under the HKEY_USERS .DEFAULT hive, which
        /// VPNRequireSystemRestart later reads back. Any exception, such as a denied registry
        /// access, is logged as SEVERE and swallowed.
        /// </summary>
        public void SetVPNRestartMarkValueOnRegistry()
        {
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "SetVPNRestartOnRegistry(): Enter");
            try
            {
                // The key is opened with write access, since the value is set on it directly
                // below.
                var registryKey = Registry.Users.OpenSubKey(@".DEFAULT\Software\Example Vendor\Example VPN", true);
                if (registryKey == null)
                {
                    // A key created here uses RegistryOptions.Volatile, so the key and its value
                    // are not preserved across a system restart. That clears the mark, and
                    // LoginImpl stops refusing login.
                    registryKey = Registry.Users.CreateSubKey(@".DEFAULT\Software\Example Vendor\Example VPN", true, RegistryOptions.Volatile);
                }
                if (registryKey != null) 
                {
                    // The existing key is opened writable, so SetValue works on it as well as on
                    // a newly created key.
                    registryKey.SetValue("VPNRequireSystemRestart", 1, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.SEVERE, "SetVPNRestartOnRegistry(): Error updating registry. Exception info: {0}", ex.ToString());
            }
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "SetVPNRestartOnRegistry(): Exit");
        }

        /// <summary>
        /// Returns true only when the registry mark converts to exactly 1. A missing key, a missing
        /// value (default 0), any other number, or a read or conversion exception all give false,
        /// so login is not blocked.
        /// </summary>
        private bool VPNRequireSystemRestart() 
        {
            bool require= false;
            try
            {
                var registryKey = Registry.Users.OpenSubKey(@".DEFAULT\Software\Example Vendor\Example VPN");
                if (registryKey != null)
                {
                    // GetValue falls back to 0 when the value name is absent. Convert.ToInt32 also
                    // accepts a numeric string such as "1".
                    if(Convert.ToInt32(registryKey.GetValue("VPNRequireSystemRestart", 0)) == 1)
                    {
                        require = true;
                    }
                    else
                    {
                        require = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.SEVERE, "VPNRequireSystemRestart(): Error getting value from registry. Exception info: {0}", ex.ToString());
            }
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "VPNRequireSystemRestart(): Exit with {0}", require.ToString());
            return require;
        }

        /// <summary>
        /// Reads the "auto start on unsecure Wi-Fi" flag from the GUI config. The result is false
        /// when the config object is unavailable or the entry is null, because
        /// Convert.ToBoolean(null) is false.
        /// </summary>
        private bool GetAutoStartStatusOnWifiUnsecure()
        {
            bool res = false;
            var config = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;
            if (config != null)
            {
                COMUtils.CallMethod(() => res = Convert.ToBoolean(config.GetConfigValue((uint)FromManaged.INTERFACECFG_VPN_AUTOSTART_ON_UNSECURE_WIFI)));
            }
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "GetAutoStartStatusOnWifiUnsecure() return '{0}'", res);
            return res;
        }
        #endregion

        #region EVENTS
        /// <summary>
        /// Handles notifications about registered clients; the event payload is the number of
        /// registered clients. When that number is positive, every task queued by
        /// Listener_AutoStart_Activate_NotifCallback is started and the list is emptied. Both
        /// methods use pendingTaskLock, so queuing and draining never interleave.
        /// </summary>
        private void SessionRegisterClientListener_NotifCallback(INDKEvent data)
        {
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "SessionRegisterClientListener_NotifCallback() Enter");
            if (data != null)
            {
                int countClientRegistered = 0;
                // The count starts at 0, so a payload that cannot be read or converted leaves the
                // queued tasks untouched for a later notification.
                COMUtils.CallMethod(() => countClientRegistered = Convert.ToInt32(data.GetEventData()));
                Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "SessionRegisterClientListener_NotifCallback() Registered client {0}", countClientRegistered);
                // Only a positive count drains the queue. A notification reporting 0 clients keeps
                // the pending tasks for later.
                if(countClientRegistered>0)
                {
                    // I assume that the client is the module itself
                    lock (pendingTaskLock)
                    {
                        try
                        {
                            // The queued tasks were created unstarted with new Task(...), so Start
                            // here is what first schedules each deferred StartOperations.
                            foreach (Task pending in listNotifPendingTask)
                            {
                                pending.Start();
                            }
                            // Clearing while still holding the lock ensures a task started in this
                            // pass is not found again by the next notification.
                            listNotifPendingTask.Clear();
                        }
                        catch
                        {
                            // Al tareas dadas de alta se ejecutan o cancelan.
                            // Si hay excepción, se captura que no se ha cancelado
                        }
                    }
                }
                
                
            }
            else
            {
                Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "SessionRegisterClientListener_NotifCallback() indkevent is null.");
            }
        }

        #endregion
        #region AUXFUNCIONS
        /// <summary>
        /// Resets HydraSdk, then does work only when the VPN is installed. It moves a pending
        /// restart flag from config to the registry, queues a startup traffic check, and, if
        /// auto-start is on, calls Activate. With reentrancy true (the first call), a listener is
        /// attached so a failed activation can be queued for retry. Queued retries run with
        /// reentrancy false and attach no listener, so a second failure does not queue another
        /// retry.
        /// </summary>
        private void StartOperations(bool reentrancy = true)
        {
            // LoginImpl reads HydraSdk.IsLoggedIn inside its try block. While this field is null,
            // a login attempt ends in the catch with SR_INTERNAL_ERROR.
            HydraSdk = null;
            if (IsVPNInstalled())
            {
                bool vpnEnabled = false;
                DoActionOnPrincipalDispatchter(() =>
                {
                    vpnEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].Enabled;
                });
                // The order matters: the config flag is cleared first, then the registry mark is
                // set. After this, LoginImpl answers "System restart is required" until the mark
                // no longer reads 1.
                if (GetConfigRequiredRestart())
                {
                    SetConfigRequireRestart(false);
                    SetVPNRestartMarkValueOnRegistry();
                }
                // check traffic on startup
                AddTask(async (listeners, _) =>
                {
                    // UpdateCheckTraffictTimer(false) runs only after this await completes, so the
                    // timer is adjusted after the first traffic read at startup.
                    await GetTrafficInfoAsync(tokenSource.Token, listeners, true, false);
                    UpdateCheckTraffictTimer(false);
                },null,null, TaskType.Custom);

                if ((bool)GetAutoStart())
                {
                    GenericListener startListener = null;
                    // Only the outer call subscribes to the activation result. The retry queued by
                    // that callback passes false and so gets no listener.
                    if(reentrancy)
                    {
                        // No call with login and don't wait for check activate is valid
                        startListener = new GenericListener(false);
                        startListener.NotifCallback += new GenericListener.NotificationCallback(Listener_AutoStart_Activate_NotifCallback);
                    }
                    // The options map tags the request with its source name. If getObject does not
                    // yield a string map, Activate receives null options.
                    var mapOptions = (ndk.getObject("Ndk.StringMap") as INDKStringMap);
                    if (mapOptions != null)
                    {
                        COMUtils.CallMethod(() => mapOptions.SetElement("SourceName", "PSUAService"));
                    }
                    // With a null listener (reentrancy false), no activation result is reported
                    // back to this class.
                    Activate(startListener, mapOptions);
                }
            }
         }
         
        /// <summary>
        /// Processes the Activate result map, which holds a numeric Result and a string
        /// ExtendedResult. When Result is non-zero and no client is registered with the session
        /// manager, it queues an unstarted task that reruns StartOperations with reentrancy false.
        /// Example: auto-start activation fails before any client session exists, so the count is 0
        /// and a task is queued. When a later notification reports 1 client, the task starts and
        /// activation is retried once without a listener.
        /// </summary>
        private void Listener_AutoStart_Activate_NotifCallback(INDKEvent data)
        {
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "Listener_AutoStart_Activate_NotifCallback() Enter");

            INDKStringMap mapResult = null;
            COMUtils.CallMethod(() => mapResult = data.GetEventData() as INDKStringMap);
            // If the event data is not a string map, the callback does nothing, so no retry is
            // queued.
            if (mapResult!= null)
            {
                UInt32 result = 0;
                string messageException = string.Empty;
                COMUtils.CallMethod(() => result = Convert.ToUInt32(mapResult.GetElement("Result")));
                COMUtils.CallMethod(() => messageException = mapResult.GetElement("ExtendedResult") as string);
                Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "Listener_AutoStart_Activate_NotifCallback() Result: {0}, Extended Result: <{1}>", result, messageException);
                // A Result of 0 is success, so nothing is queued.
                if (result != 0)
                {
                    int countClientRegistered = 0;
                    var sessionMgr = ndk.getObject("UA.SessionManager") as IUASessionManager;
                    if (sessionMgr != null)
                    {
                        // If the session manager cannot be obtained, the count stays 0 and the
                        // failure is treated as "no client registered", which queues a retry.
                        COMUtils.CallMethod(() => sessionMgr.GetRegisteredClientsCount(ref countClientRegistered));
                    }
                    if (countClientRegistered == 0)
                    {
                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "Listener_AutoStart_Activate_NotifCallback() No client registered for notify activate error. add activation pending task");
                        lock (pendingTaskLock)
                        {
                            try
                            {
                                // The Task(Action<object>, object) constructor passes false as the
                                // state, which the action unboxes into StartOperations' reentrancy
                                // argument.
                                Task pendingAct = new Task((_reentrancy) =>
                                {
                                    StartOperations((bool)_reentrancy);
                                },false);
                                listNotifPendingTask.Add(pendingAct);
                            }
                            catch
                            {
                                // Al tareas dadas de alta se ejecutan o cancelan.
                                // Si hay excepción, se captura que no se ha cancelado
                            }
                        }
                    }
                }

           }
        }
        
        /// <summary>
        /// Performs an STS login through VPNUtils.doLogin and maps its "ERROR" element to a bool.
        /// The result is true only for DLRC_TOKENS_UPDATED or DLRC_TOKENS_NOCH. LoginImpl calls
        /// this for premium users who have neither an alternate OAuth token nor MyAccount.
        /// </summary>
        private bool LoginSTS()
        {
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "LoginSTS() Enter");
            var loginRes = VPNUtils.doLogin(null, null);
            // Starts as DLRC_ERROR_RESULT, so a null result map or a map without an "ERROR" key
            // ends as false.
            int enumLogiRes = (int)doLoginResult.DLRC_ERROR_RESULT;

            if (loginRes != null)
            {
                COMUtils.CallMethod(() => {
                    if (loginRes.Contains("ERROR"))
                    {
                        enumLogiRes = Convert.ToInt32(loginRes.GetElement("ERROR"));
                    }
                });

            }
            // The switch only chooses the log message and does not affect the returned value.
            if (Logger.IsEnabled())
            {
                switch (enumLogiRes)
                {
                    case (int)doLoginResult.DLRC_TOKENS_UPDATED:
                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "RefreshTokens() Returned new tokens");
                        break;
                    case (int)doLoginResult.DLRC_TOKENS_NOCH:
                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "RefreshTokens() Returned same tokens");
                        break;
                    case (int)doLoginResult.DLRC_TOKENS_ERR_STSCALL:
                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "RefreshTokens() Error on http request");
                        break;
                    default:
                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.SEVERE, "RefreshTokens(): Error refreshing tokens. Error: {0}.", enumLogiRes);
                        break;
                }
            }

            // Example: if doLogin reports DLRC_TOKENS_ERR_STSCALL, enumLogiRes matches neither
            // success code, and the method returns false.
            bool res = enumLogiRes == (int)doLoginResult.DLRC_TOKENS_UPDATED || enumLogiRes == (int)doLoginResult.DLRC_TOKENS_NOCH;
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "LoginSTS() Exit with {0}",res?"TRUE":"FALSE");

            return res;
        }

        /// <summary>
        /// Returns whether the token refresh timer is enabled in the GUI config. The result is
        /// false when the config object is missing or the entry is null.
        /// </summary>
        private bool GetTimerRefreshTokensEnabled()
        {
            if(!ndk.Initialized)
            {
                // If the proxy is not initialized, the shared ndk field is replaced with a fresh
                // proxy before it is used, and other methods then use that new instance.
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }
            bool output = false;
            var config = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;
            if (config != null)
            {
                COMUtils.CallMethod(() => output = Convert.ToBoolean(config.GetConfigValue((uint)FromManaged.CCCFG_VPN_REFRESH_TOKEN_TIMER_ENABLE)));
            }
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "GetTimerRefreshTokensEnabled() return '{0}'", output);
            return output;
        }

        /// <summary>
        /// Returns the configured expiration check period in minutes for refreshing tokens.
        /// </summary>
        private UInt32 GetCheckAfterExpirationRefreshTokens()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }
            // 10080 is used only when no config object is obtained. If the entry is read as null,
            // Convert.ToUInt32(null) yields 0 instead of this default.
            UInt32 output = 10080;
            var config = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;
            if (config != null)
            {
                COMUtils.CallMethod(() => output = Convert.ToUInt32(config.GetConfigValue((uint)FromManaged.CCCFG_VPN_REFRESH_TOKEN_TIMER_EXP_MINUTES_PERIOD)));
            }
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "GetCheckAfterExpirationRefreshTokens() return '{0:#}'", output);
            return output;
        }
        /// <summary>
        /// Performs a single login attempt and returns a ResultOperations whose Result stays 0 on
        /// success. Precondition checks run in a fixed order, and each runs only while Result is
        /// still 0, so the first failure decides the outcome. With reentrancy true, a token error
        /// may trigger an STS refresh followed by one recursive retry with reentrancy false. When a
        /// call with reentrancy false ends in SR_INVALID_OAUTH_TOKEN, the stored tokens are
        /// cleared.
        /// </summary>
        private ResultOperations LoginImpl(CancellationToken token, bool reentrancy)
        {
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "LoginImpl() Enter. Reentrancy {0}", reentrancy.ToString());
            ResultOperations result = new ResultOperations();
            if (token.IsCancellationRequested)
            {
                // Cancellation is checked before any work, so a cancelled token never touches
                // HydraSdk or the tokens.
                result.Result = (uint)ServiceResult.SR_CANCEL;
                result.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    // When already logged in, the fresh result object is returned unchanged. This
                    // also skips the closing log line and the token clean-up at the end.
                    if (HydraSdk.IsLoggedIn)
                    {
                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "LoginImpl() Already logged");
                        return result;
                    }
                    
                    // "Premium" means any service type above MVPN_FREE. This choice decides
                    // between the token-based and the anonymous login below.
                    bool isVPNPremium = CurrentServiceVPNType > (uint)ModeVPN.MVPN_FREE;
                    bool vpnEnabled = false;
                    DoActionOnPrincipalDispatchter(() =>
                    { 
                        vpnEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].Enabled;
                    });
                    // Example: with the VPN both disabled and not installed, only this first check
                    // fires, so ExtendedResult reads "Module vpn not enabled".
                    if (result.Result == 0 && !vpnEnabled)
                    {
                        result.Result = (uint)ServiceResult.SR_NOT_ENABLED;
                        result.ExtendedResult = "Module vpn not enabled";
                    }
                    if (result.Result == 0 && !IsVPNInstalled())
                    {
                        result.Result = (uint)ServiceResult.SR_NOT_ENABLED;
                        result.ExtendedResult = "Module vpn not installed";
                    }
                    
                    // Login is refused while the platform service is reported offline, before any
                    // token or SDK work is done.
                    if (result.Result == 0 && !GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
                    {
                        result.Result = (uint)ServiceResult.SR_NOT_ENABLED;
                        result.ExtendedResult = "Platform service is not available";
                    }
                    // This reads the registry mark written by SetVPNRestartMarkValueOnRegistry, so
                    // login stays blocked until that mark is gone or is no longer 1.
                    if(result.Result == 0 && VPNRequireSystemRestart())
                    {
                        result.Result = (uint)ServiceResult.SR_NOT_ENABLED;
                        result.ExtendedResult = "System restart is required";
                    }
                    // needStsLogin remains null unless LoginSTS runs in this call. The later
                    // token-validity check requires it to be null, so a call that just did an STS
                    // login does not also run CheckIfNeccesaryRefreshTokens.
                    bool? needStsLogin = null;
                    if (!HydraSdk.IsLoggedIn && result.Result==0)
                    {
                        if (result.Result == 0)
                        {
                            // Free use alternate user vs Pro with oauth token
                            // With pro (only) level must be oauth user logged
                            if (isVPNPremium && string.IsNullOrWhiteSpace(GetOAuthAlternatToken()))
                            {
                                // Tokens are cleared before the STS login. With MyAccount,
                                // LoginSTS is not called, needStsLogin stays null, and the result
                                // becomes SR_INVALID_OAUTH_TOKEN.
                                UpdateTokens("", "", 0);
                                // With MyAccount the login is not obtained by name/password of STS, but with the MyAccount token
                                if (!Convert.ToBoolean(GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasMyAccount"]))
                                {
                                    needStsLogin = LoginSTS();
                                }
                                // This condition is true whenever needStsLogin is null or false,
                                // meaning no successful STS login took place.
                                if (!needStsLogin.HasValue || (needStsLogin.HasValue && !needStsLogin.Value))
                                {
                                    result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                    result.ExtendedResult = "Tokens are empty or invalid";
                                }
                            }
                            // This validity check runs only on a reentrant premium call that
                            // skipped STS login, is still successful so far, and is not banned.
                            // The recursive call below passes reentrancy false, so it can never
                            // enter this branch again, which limits the recursion to one level.
                            if (!needStsLogin.HasValue && isVPNPremium && result.Result == 0 && reentrancy && !IsSTSCallsBanned() && CheckIfNeccesaryRefreshTokens(false, 0) == STSCallStatus.TokenErrors)
                            {
                                // Changes in oauth token is not catched by expiration checker.
                                // In consecuence tokens are invalid
                                Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "Login() Tokens are invalid.");
                                UpdateTokens("", "", 0);
                                // With MyAccount the login is not obtained by name/password of STS, but with the MyAccount token
                                if (!Convert.ToBoolean(GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasMyAccount"]))
                                {
                                    // The inner call's result is returned as is. That inner call,
                                    // being non-reentrant, does its own token clean-up and
                                    // logging.
                                    return LoginImpl(token, false);
                                }
                                result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                result.ExtendedResult = "Tokens are empty or invalid";
                            }
                            // Even after the checks above pass, a premium login is refused while
                            // STS calls are banned. The message shows timestampToBeUnbanned
                            // converted to local time.
                            if (result.Result == 0 && isVPNPremium && IsSTSCallsBanned())
                            {
                                result.Result = (uint)ServiceResult.SR_EXTERNAL_OPERATION_BANNED;
                                result.ExtendedResult = $"STS calls are banned. Banned until {TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned)}";
                            }
                            else if (result.Result == 0)
                            {
                                AuthMethod typeLogin = null;
                                if (isVPNPremium)
                                {
                                    Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "LoginImpl() Login type PRO");
                                    // Premium users authenticate with the current OAuth token
                                    // through a custom auth method, while free users log in
                                    // anonymously below.
                                    typeLogin = AuthMethod.Custom(GetOAuthToken(), "panda");
                                }
                                else
                                {
                                    Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "LoginImpl() Login type FREE");
                                    typeLogin = AuthMethod.Anonymous();
                                }

                                // A pro user with a ban timestamp set skips the login call and refreshes the tokens through STS
                                bool loggedStsNeeded = (isVPNPremium && timestampToBeUnbanned != 0);
                                // loginResponse stays null when the SDK call is skipped or throws.
                                // The branches that follow handle those cases in order:
                                // cancellation first, then the STS path, otherwise
                                // SR_INTERNAL_ERROR.
                                PostLoginResponse loginResponse = null;
                                if (!loggedStsNeeded)
                                {
                                    try
                                    {
                                        // The SDK call receives tokenSource.Token, while Wait uses
                                        // the caller's token. Cancelling the caller's token makes
                                        // Wait throw, which is caught below; the later
                                        // cancellation check then turns the result into SR_CANCEL.
                                        var taskWrapper = SDKHydraCall(
                                            async (_vpnParams) =>
                                            {
                                                var loginResult = await HydraSdk.Login((AuthMethod)_vpnParams);
                                                return loginResult;
                                            }, "Login", tokenSource.Token, typeLogin, true);
                                        taskWrapper.Wait(token);
                                        // Result rethrows a faulted task's exception wrapped in an
                                        // AggregateException, and that exception also ends up in
                                        // the catch below.
                                        loginResponse = taskWrapper.Result;
                                    }
                                    catch (Exception exception)
                                    {
                                        result.Result = (uint)ServiceResult.SR_INTERNAL_ERROR;
                                        result.ExtendedResult = exception.ToString();
                                    }
                                }


                                if (loginResponse !=null)
                                {
                                    // ExtendedResult is replaced with the SDK result, error and
                                    // raw text, and a failed refresh later appends more
                                    // information to it.
                                    result.ExtendedResult = string.Format("Login Result: <{0}>, Error: <{1}>, RawResult: <{2}> ", loginResponse.Result.ToString(), loginResponse.Error, loginResponse.RawResult);
                                    result.ResponseObject = loginResponse;

                                    // DeviceAlreadyExists counts as success, so the returned name
                                    // is stored just as it is after a normal login.
                                    if (loginResponse.IsSuccess || loginResponse.Result == ResponseResult.DeviceAlreadyExists )
                                    {
                                        SetLoginName(loginResponse.Name);
                                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "LoginImpl() Vpn token received");
                                    }
                                    else if(loginResponse.Result == ResponseResult.ProUserOnly)
                                    {
                                        // A ProUserOnly reply gets its own code, with no token
                                        // refresh attempted.
                                        result.Result = (uint)ServiceResult.SR_PRO_USER_ONLY;
                                    }
                                    else
                                    {
                                        result.Result = (uint)ServiceResult.SR_INTERNAL_ERROR;
                                        // Only premium users with an invalid token, as decided by
                                        // IsTokenInvalid, try an STS refresh. Every other failure
                                        // stays SR_INTERNAL_ERROR.
                                        if (IsTokenInvalid(loginResponse) && isVPNPremium)
                                        {
                                            if (reentrancy)
                                            {
                                                // Changes in oauth token is not catched by expiration checker.
                                                // In consecuence tokens are invalid
                                                STSCallStatus statusStsRequest = RefreshTokens(false);
                                                // attemtpsRefreshValidTokens is decremented on each
                                                // TokenErrors reply. Example: starting from 3, the
                                                // first two failures leave 2 and then 1 with
                                                // SR_INTERNAL_ERROR. The third reaches 0, which
                                                // clears the tokens, resets the counter to 3, and
                                                // returns SR_INVALID_OAUTH_TOKEN.
                                                if (statusStsRequest == STSCallStatus.TokenErrors)
                                                {
                                                    result.ExtendedResult += $"AdditionalInfo: <STS call return bad request with tokens>";
                                                    attemtpsRefreshValidTokens--;
                                                    if (attemtpsRefreshValidTokens == 0)
                                                    {
                                                        Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.WARN, "LoginImpl(): Max attemtps exceeded for update tokens");
                                                        UpdateTokens("", "", 0.0);
                                                        attemtpsRefreshValidTokens = 3;
                                                        result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                                    }
                                                }
                                                else
                                                {
                                                    // Any STS reply other than TokenErrors resets the
                                                    // counter, so only consecutive token errors count
                                                    // toward the limit.
                                                    attemtpsRefreshValidTokens = 3;
                                                    if (statusStsRequest == STSCallStatus.Valid)
                                                    {
                                                        // The login is retried only when the refresh
                                                        // actually produced a non-empty token. The retry
                                                        // passes reentrancy false, so it cannot refresh
                                                        // again.
                                                        if (!string.IsNullOrWhiteSpace(GetOAuthToken()))
                                                        {
                                                            // Some STS calls in secs are banned (in 24h blocked). When call return token or banned,
                                                            // call login with reentrancy false
                                                            result = LoginImpl(token, false);
                                                        }
                                                        else
                                                        {
                                                            result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                                            result.ExtendedResult += $"AdditionalInfo: <STS returns empty token>";
                                                        }
                                                    }
                                                    else if (statusStsRequest == STSCallStatus.Banned)
                                                    {
                                                        // A banned STS reply is reported along with the
                                                        // local time when the ban ends.
                                                        result.Result = (uint)ServiceResult.SR_EXTERNAL_OPERATION_BANNED;
                                                        result.ExtendedResult += $"AdditionalInfo: <STS calls are banned. Banned until {TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned)}>";
                                                    }
                                                    else
                                                    {
                                                        result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // On a non-reentrant call no refresh is attempted.
                                                // This code makes the end-of-method step clear the
                                                // stored tokens.
                                                result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                            }
                                        }
                                    }
                                }
                                else if (token.IsCancellationRequested)
                                {
                                    // This is reached when the SDK call was cancelled or failed
                                    // while the caller's token was cancelled, and it overrides any
                                    // SR_INTERNAL_ERROR set by the catch.
                                    result.Result = (uint)ServiceResult.SR_CANCEL;
                                    result.ExtendedResult = "Task is cancelled by token source";
                                }
                                else if (loggedStsNeeded)
                                {
                                    if (!isVPNPremium)
                                    {
                                        result.Result = (uint)ServiceResult.SR_INTERNAL_ERROR;
                                        result.ExtendedResult = "Loging error";
                                    }
                                    // Yield the result with reentrancy
                                    else if (reentrancy)
                                    {
                                        
                                        // This follows the same refresh-and-retry rules as the
                                        // failed-login path above. The differences are that
                                        // ExtendedResult is replaced rather than appended, and
                                        // that a TokenErrors reply below the limit explicitly sets
                                        // SR_INTERNAL_ERROR.
                                        STSCallStatus statusStsRequest = RefreshTokens(false);
                                        if (statusStsRequest == STSCallStatus.TokenErrors)
                                        {
                                            result.ExtendedResult = "STS call return bad request with tokens";
                                            attemtpsRefreshValidTokens--;
                                            if (attemtpsRefreshValidTokens == 0)
                                            {
                                                Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.WARN, "Login(): Max attemtps exceeded for update tokens");
                                                UpdateTokens("", "", 0.0);
                                                attemtpsRefreshValidTokens = 3;
                                                result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                            }
                                            else
                                            {
                                                result.Result = (uint)ServiceResult.SR_INTERNAL_ERROR;
                                            }
                                        }
                                        else 
                                        {
                                            attemtpsRefreshValidTokens = 3;
                                            if (statusStsRequest == STSCallStatus.Valid)
                                            {
                                                if (!string.IsNullOrWhiteSpace(GetOAuthToken()))
                                                {
                                                    // Some STS calls in secs are banned (in 24h blocked). When call return token or banned,call login with reentrancy false
                                                    result = LoginImpl(token, false);
                                                }
                                                else
                                                {
                                                    result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                                    result.ExtendedResult = $"STS returns empty token";
                                                }
                                            }
                                            else if (statusStsRequest == STSCallStatus.Banned)
                                            {
                                                result.Result = (uint)ServiceResult.SR_EXTERNAL_OPERATION_BANNED;
                                                result.ExtendedResult = $"STS calls are banned. Banned until {TimeUtils.UnixTimeToLocalDateTime(timestampToBeUnbanned)}";
                                            }
                                            else
                                            {
                                                result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                                result.ExtendedResult = "Token is invalid";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On a non-reentrant call this path also ends as
                                        // SR_INVALID_OAUTH_TOKEN, so the stored tokens are cleared
                                        // at the end of the method.
                                        result.Result = (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN;
                                    }
                                }
                                else
                                {
                                    // Reached when the SDK call produced no response and was not
                                    // cancelled, for example after the exception caught above.
                                    result.Result = (uint)ServiceResult.SR_INTERNAL_ERROR;
                                }
                            }
                        }
                        else
                        {
                            result.Result = (uint)ServiceResult.SR_NETWORK_ERROR;
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    // This also catches a NullReferenceException from HydraSdk being null, which
                    // reports SR_INTERNAL_ERROR with the exception text.
                    result.Result = (uint)ServiceResult.SR_INTERNAL_ERROR;
                    result.ExtendedResult = ex.ToString();

                }

                
                // Reentrant calls may still refresh and retry. Tokens are wiped here only on a
                // non-reentrant attempt that ends with an invalid token.
                if (!reentrancy && result.Result == (uint)ServiceResult.SR_INVALID_OAUTH_TOKEN)
                {
                    Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "Login() Remove invalid tokens.");
                    UpdateTokens("", "", 0);
                }
            }
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.INFO, "Login() Result: {0} Extended Result: <{1}>", result.Result, result.ExtendedResult);
            return result;
        }

        /// <summary>
        /// Serialises logins with the synchLogin lock, so concurrent callers wait for each other.
        /// Recursive LoginImpl retries run inside the same lock. The method contains no await, so
        /// the whole login runs synchronously on the calling thread and the returned task is
        /// already complete. Any exception escaping LoginImpl becomes SR_INTERNAL_ERROR.
        /// </summary>
        private async Task<ResultOperations> Login(CancellationToken token, bool reentrancy = true)
        {
            Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.DEBUG, "Login() Enter. Reentrancy {0}",reentrancy.ToString());
            ResultOperations result = new ResultOperations();
            lock (synchLogin)
            {
                try
                {
                    result = LoginImpl(token, reentrancy);
                }
                catch (Exception ex)
                {
                    // Unlike LoginImpl's own catch, this path leaves ExtendedResult unset and
                    // writes the exception only to the log.
                    result.Result = (uint)ServiceResult.SR_INTERNAL_ERROR;
                    Logger.GetLogger().TraceMessage(Logger.VpnClientArea, Logger.LogLevel.SEVERE, "Login() Exception doing login. Exception trace {0}", ex.ToString());
                }
            }
            

            return result;
        }

        /// <summary>
        /// A token counts as invalid when a premium user has no OAuth token, or when the SDK
        /// replied BadRequest or Unauthorized. Example: a free user whose login is Unauthorized
        /// gets true here, but LoginImpl refreshes only for premium users.
        /// </summary>
        private bool IsTokenInvalid(BaseApiResult result)
        {
            return (string.IsNullOrWhiteSpace(GetOAuthToken()) && CurrentServiceVPNType > (uint)ModeVPN.MVPN_FREE) || result.Result == ResponseResult.BadRequest || result.Result == ResponseResult.Unauthorized;
        }
        #endregion
    }
    
    
}
