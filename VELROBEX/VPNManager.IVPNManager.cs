/*
 * Exposes the VPN management interface to the console: most entry points first make sure the NDK
 * proxy in `ndk` is initialized, then do one of three things. They read or write GUI configuration
 * values through the COM config object, add or remove listeners in lock-guarded collections, or
 * queue asynchronous work with `AddTask` tagged by a `TaskType`. SDK work is funnelled through
 * `SDKUnifiedCall`, which serializes calls on `hydraAppSDKSemaphoreSlim`, applies a timeout, turns
 * `SdkException` failures into `MethodResponse` results, retries once after a too-many-requests
 * answer and once more after a not-initialized answer. A WMI event watcher tracks modifications of
 * the VPN Windows service and, when created, immediately tries to start the service if it is
 * stopped. Status answers come from shared flags (`vpnConnecting`, `vpnDisconnecting`,
 * `isLoggedIn`, `VPNActivated`) and cached values (`vpnInstalled`, `killSwithEnabled`,
 * `currentCountry`).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NdkCoreApiLib;
using PSUAApiLib;
using BridaRex.Utils;
using UnifiedSDK;
using static BridaRex.Utils.Logger;
using LogLevel = BridaRex.Utils.Logger.LogLevel;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.RPC;
using System.Linq;
using PSCCGUIUtilsLib;
using UnifiedSDK.Core.Utils.Retry;
using UnifiedSDK.Core.Utils.Net;
using PSUAConsole.Security;
using ConsoleCommonWpfLib;
using System.Windows.Threading;
using System.ServiceProcess;
using System.Management;
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;
using UnifiedSDK.Core.Utils;
using System.Windows.Interop;
using System.Windows;
using UnifiedSDK.Utils.Net;

using UnifiedSDK.Net.Http;
using UnifiedSDK.Core.Rest.Auth;
using UnifiedSDK.Core.Crypto;
using Newtonsoft.Json;
using System.Globalization;
using Microsoft.Extensions.Logging.Abstractions;
using PSUAConsole.Threading;
using UnifiedSDK.Core.Model.Auth;
using GalaSoft.MvvmLight.Command;
using System.Security.Principal;
using UnifiedSDK.Service.Bridge;
using UnifiedSDK.Service.Bridge.Models.Responses;
using PSUAConsole.Windows.Plugins.PSNotificationsProvider;
using UnifiedSDK.Core.Model.Notifications;
#pragma warning disable 0184

namespace VELROBEX
{
    /// <summary>
    /// Maneja la VPN.
    /// </summary>
    public partial class VPNManager : IVPNManager, IUAService
    {
        #region UnifiedSDK calls

        /// <summary>
        /// Monitoriza el servicio VPN
        /// </summary>
        private void StartMonitoringService()
        {
            // A watcher that already exists means monitoring is active, so a second call neither
            // creates another WMI subscription nor attaches the event handler twice.
            if (watcherUnifiedSdk != null)
            {
                return;
            }

            // WQL event query: `__InstanceModificationEvent` for the `Win32_Service` instance with
            // this exact name, with WMI polling for changes every 5 seconds (the WITHIN clause).
            string query =
                "SELECT * FROM __InstanceModificationEvent " +
                "WITHIN 5 WHERE TargetInstance ISA 'Win32_Service' AND " +
                "TargetInstance.Name = 'Panda VPN Service'";

            try
            {
                // The handler is attached before `Start`, so events delivered as soon as the
                // subscription is live reach `WatcherUnifiedSdk_EventArrived`.
                watcherUnifiedSdk =
                    new ManagementEventWatcher(new WqlEventQuery(query));
                watcherUnifiedSdk.EventArrived +=
                    new EventArrivedEventHandler(WatcherUnifiedSdk_EventArrived);
                watcherUnifiedSdk.Start();

                // Blocks the caller until the start attempt finishes or the safe token is
                // cancelled. A cancelled wait throws `OperationCanceledException` and a failed
                // task throws `AggregateException`; both land in the catch below.
                Task.Run(async () => { await StartUnifiedServiceIfStopped(); }).Wait(GetSafeToken()); // do not throw exception from start service

            }
            catch (Exception ex)
            {
                // `watcherUnifiedSdk` is assigned before `Start` runs, so if the failure comes
                // after that assignment the field stays set, and the guard at the top makes later
                // calls return without building a new watcher.
                Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "StartMonitoringService() : Exception:  {0}", ex.ToString());
            }
        }

        #endregion UnifiedSDK calls

        /// <summary>
        /// Registers a listener for connection status change notifications; the listener stays in
        /// `ConnectionStatusListeners` until `RemoveStatusConnectionChange` is called with the same
        /// object.
        /// </summary>
        public void AddStatusConnectionChange(INDKListener pListener)
        {
            // When the proxy reports it is not initialized, a fresh proxy bound to this object and
            // the main dispatcher is obtained. Most public methods below repeat this step before
            // they touch `ndk`.
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                // The single string argument is taken by `ArgumentNullException` as the parameter
                // name; the check runs before the lock is taken.
                throw new ArgumentNullException("pListener is NULL");
            }

            // The lock serializes changes to the listener collection across threads. Any exception
            // from `Add` is swallowed, so registration never throws once the null check has
            // passed.
            lock (connectionStatusListenersLock)
            {
                try
                {
                    ConnectionStatusListeners.Add(pListener);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Unlike the other listener-taking methods, a value that is not an `INDKListener` is not
        /// rejected; the `as` cast passes it to `AddTask` as null.
        /// </summary>
        public void RefreshBannedStatus(object vListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // The queued delegate ignores its data argument and calls `RefreshStatusBanned`
            // synchronously inside the async lambda, with the listeners `AddTask` hands it.
            AddTask(async (listeners, data) =>
            {
                RefreshStatusBanned(listeners);
            },
                vListener as INDKListener,
                null,
                TaskType.RefreshBannedStatus);
        }

        public void HasInternetConnection(object vListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // `GetSafeToken` is evaluated when the queued delegate runs, not when the task is
            // queued, so the check uses whatever token is current at execution time.
            AddTask(async (listeners, data) =>
            {
                await HasInternetConnectionAsync(listeners, GetSafeToken());
            },
                vListener as INDKListener,
                null,
                TaskType.InternetConnection);
        }

        /// <summary>
        /// Counterpart of `AddStatusConnectionChange`: the same null check, lock and swallowed
        /// exceptions, so removing a listener that was never added does not throw.
        /// </summary>
        public void RemoveStatusConnectionChange(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            lock (connectionStatusListenersLock)
            {
                try
                {
                    ConnectionStatusListeners.Remove(pListener);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the value unchanged under the VPN autostart key. When the config object cannot be
        /// obtained nothing is written, and the HRESULT from the COM call is not inspected here.
        /// </summary>
        public void SetAutoStart(object vValue)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    configObj.SetConfigValue((uint)GUIConfig.INTERFACECFG_VPN_AUTOSTART, vValue);
                });
            }
        }

        public bool SetCountry(object vCountry)
        {
            // `vCountry` must be non-null, because `ToString` is called on it for this log line
            // before any other check.
            Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "SetCountry() country '{0}'", vCountry.ToString());
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            bool bRet = true;

            // Both sides are cast to string, so a non-string argument throws
            // `InvalidCastException`. For example, with a stored "ES" a request for "ES" skips the
            // update and returns true, while "FR" goes to `UpdateConfigCountry("FR")`.
            if ((string)vCountry != (string)this.GetCurrentCountry())
            {
                if (!UpdateConfigCountry(vCountry as string))
                {
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.INFO_LEVEL, "SetCountry() Error changing country");
                    bRet = false;
                }
                else
                {
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.INFO_LEVEL, "SetCountry() Country change applied");
                }
            }
            else
            {
                Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.INFO_LEVEL, "SetCountry() Country change not applied. Store country is equal to selected country");
            }
            // Returns false only when the update was attempted and failed; an unchanged country
            // counts as success.
            return bRet;
        }

        /// <summary>
        /// Queues a country-list request whose result goes to the given listener; the two boolean
        /// arguments are passed to `GetCountriesAsync` as they stand.
        /// </summary>
        public void GetCountries(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            AddTask(async (listeners, data) =>
            {
                await GetCountriesAsync(GetSafeToken(), listeners, true, false);
            },
                pListener,
                null,
                TaskType.GetCountries);
        }

        /// <summary>
        /// Returns a boxed bool that stays false when the config object is missing or the COM call
        /// fails, because `bRet` is only assigned inside the callback.
        /// </summary>
        public object GetAutoStart()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            bool bRet = false;

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    bRet = Convert.ToBoolean(configObj.GetConfigValue((uint)GUIConfig.INTERFACECFG_VPN_AUTOSTART));
                });
            }

            return bRet;
        }

        /// <summary>
        /// Status precedence is: connecting, then disconnecting, then connected only when the user
        /// is logged in and the VPN is activated. For example, `vpnConnecting` true with
        /// `isLoggedIn` true still yields `CONNECTION_CONNECTING`.
        /// </summary>
        public object GetStatus()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // This default is also the value returned if an exception is raised while the status
            // is being read.
            uint nStatus = (uint)ConnectionStatus.CONNECTION_DISCONNECTED;

            try
            {
                if (vpnConnecting)
                {
                    nStatus = (int)ConnectionStatus.CONNECTION_CONNECTING;
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "GetStatus(): status 'connecting'");
                }
                else if (vpnDisconnecting)
                {
                    nStatus = (int)ConnectionStatus.CONNECTION_DISCONNECTING;
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "GetStatus(): status 'disconnecting'");
                }
                else
                {
                    nStatus = isLoggedIn && VPNActivated ? (uint)ConnectionStatus.CONNECTION_CONNECTED : (uint)ConnectionStatus.CONNECTION_DISCONNECTED;
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "GetStatus(): status '{0}'", (nStatus == (uint)ConnectionStatus.CONNECTION_CONNECTED) ? "Connected" : "Disconnected");
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "GetStatus(): Exception ocurred. Exception info: <{0}>", ex.ToString());
            }

            // The status code is returned boxed as a uint from the `ConnectionStatus` values.
            return nStatus;
        }

        /// <summary>
        /// Queues a traffic information request; the listener must be non-null, and the result
        /// reaches it through `GetTrafficInfoAsync`.
        /// </summary>
        public void GetTrafficInfo(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            AddTask(async (listeners, data) =>
            {
                await GetTrafficInfoAsync(GetSafeToken(), listeners, true, false);
            },
                pListener,
                null,
                TaskType.GetTraffic);
        }

        /// <summary>
        /// Same pattern as the connection listeners, but on `TrafficInfoListeners` under its own
        /// lock, so traffic and connection registrations never block each other.
        /// </summary>
        public void AddTrafficInfoChange(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            lock (trafficInfoListenersLock)
            {
                try
                {
                    TrafficInfoListeners.Add(pListener);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Mirror of `AddTrafficInfoChange`; exceptions from `Remove` are swallowed, so unknown
        /// listeners are ignored.
        /// </summary>
        public void RemoveTrafficInfoChange(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            lock (trafficInfoListenersLock)
            {
                try
                {
                    TrafficInfoListeners.Remove(pListener);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The return type depends on the path. A null wrapper result gives the
        /// short-connection-interval error code; `vOnlyReturnErrorCode` gives the raw `Result`;
        /// otherwise it is a string map with `Result` and `ExtendedResult`.
        /// </summary>
        public object ActivateSync(bool vOnlyReturnErrorCode, object vOptions)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            ResultOperations res = ActivateSyncWrapper(vOptions);

            if (res != null)
            {
                if (vOnlyReturnErrorCode)
                {
                    return res.Result;
                }

                // If the NDK cannot create the string map, null is returned to the caller instead
                // of a map.
                INDKStringMap mapResult = ndk.getObject("Ndk.StringMap") as INDKStringMap;
                if (mapResult != null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        mapResult.SetElement("Result", res.Result);
                        mapResult.SetElement("ExtendedResult", res.ExtendedResult);
                    });
                }

                return mapResult;
            }

            // A null result from `ActivateSyncWrapper` is reported to callers as this specific
            // error code.
            return (uint)PSUAApiLib.Error.PSUAAPIERROR_SHORT_CONN_INTERNVAL;
        }

        public void LoginIsRequired(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            // The wrapper gets the listeners supplied by `AddTask` and a false flag, which is
            // passed through unchanged.
            AddTask(async (listeners, data) =>
            {
                await LoginIsRequiredWrapper(listeners, false);
            },
            pListener,
            null,
            TaskType.LoginIsRequired);
        }

        /// <summary>
        /// A positive answer is cached in `vpnInstalled`. Once it is true, the config is no longer
        /// read and true is returned directly.
        /// </summary>
        public bool IsVPNInstalled()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (!vpnInstalled)
            {
                ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
                if (configObj != null)
                {
                    // Starts as not installed, so a callback that throws before assigning leaves
                    // this value in place.
                    uint status = (uint)VPNInstallStatus.VPN_STATUS_NOT_INSTALLED;
                    int hr = COMUtils.CallMethod(() =>
                    {
                        status = Convert.ToUInt32(configObj.GetConfigValue((uint)GUIConfig.INTERFACECFG_VPN_INSTALL_STATUS));
                    });

                    // A failed COM call leaves `vpnInstalled` unchanged and only logs the HRESULT
                    // in hex.
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        vpnInstalled = status == (uint)VPNInstallStatus.VPN_STATUS_INSTALLED;
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL, "IsVPNInstalled() Error getting config item INTERFACECFG_VPN_INSTALL_STATUS({0:x}). HRESULT {1:x} ", (uint)GUIConfig.INTERFACECFG_VPN_INSTALL_STATUS, hr);
                    }
                }
            }

            Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "IsVPNInstalled() return '{0}'", vpnInstalled);

            return vpnInstalled;
        }

        /// <summary>
        /// Returns true only when the installer process was launched with a zero result, not when
        /// installation has finished. An offline platform service or an already installed VPN both
        /// return false.
        /// </summary>
        public bool InstallVPN()
        {
            bool bRet = false;

            if (!GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
            {
                Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL, "InstallVPN(): Platform service unavailable");
            }
            else
            {
                if (IsVPNInstalled())
                {
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL, "InstallVPN(): VPN is already installed.");
                }
                else
                {
                    // The executable name is appended directly to the product path, with no
                    // separator added here.
                    string sPath = ProductPaths.getProductPath() + @"PSUAMain.exe";
                    string sCmdLine = "/InstallVPN";

                    if (ProcessUtils.LaunchProcess(sPath, sCmdLine, true, true, false) == 0)
                    {
                        bRet = true;
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL,
                            "InstallVPN(): Launched process with commandline: '{0} {1}'", sPath, sCmdLine);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL,
                            "InstallVPN(): Error launched process with commandline: '{0} {1}'", sPath, sCmdLine);
                    }
                }
            }

            return bRet;
        }

        public void HasUnlimitedTraffic(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }

            AddTask(async (listeners, data) =>
            {
                await HasUnlimitedTrafficAsync(GetSafeToken(), listeners, false);
            },
                pListener,
                null,
                TaskType.HasUnlimited);
        }

        /// <summary>
        /// Returns the cached `currentCountry` without touching the NDK proxy;
        /// `GetRealConnectedCountry` asks for the current server's country instead.
        /// </summary>
        public object GetConnectedCountry()
        {
            return currentCountry;
        }

        /// <summary>
        /// Login is reported as banned exactly when STS calls are banned.
        /// </summary>
        public bool IsLoginBanned()
        {
            return IsSTSCallsBanned();
        }

        /// <summary>
        /// Serializes SDK calls behind `hydraAppSDKSemaphoreSlim` and waits up to 5 s when `async`
        /// is false or 60 s when it is true. It returns `default(T)` on timeout, on cancellation or
        /// on a non-SDK exception, and an error-filled `T` when an `SdkException` can be mapped.
        /// `reentrancy` allows one re-run after `NotInitialized`.
        /// </summary>
        private async Task<T> SDKUnifiedCall<T, P>(Func<object, Task<T>> t, string taskName, CancellationToken token, P param = default, bool async = true, bool reentrancy = true)
        {
            Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "SDKUnifiedCall() : Enter. TaskName {0}", taskName);
            T res = default;

            try
            {
                // No token is passed, so a caller waits here for as long as another SDK call holds
                // the semaphore.
                await hydraAppSDKSemaphoreSlim.WaitAsync();
                Logger.GetLogger().TraceMessage(
                ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL,
                "SDKUnifiedCall() : Enter to do task. TaskName {0}", taskName);

                bool errManyRequest = false;
                Logger.GetLogger().TraceMessage(
                        ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL,
                        "SDKUnifiedCall() : Do task. TaskName {0}", taskName);
                // The loop repeats only when the previous attempt returned `erTooManyRequest`.
                do
                {
                    // Cancellation is checked before each attempt; breaking out keeps whatever
                    // `res` the previous attempt produced, which is default on the first pass.
                    if (token.IsCancellationRequested)
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "SDKUnifiedCall() : Task is cancelled by token source");
                        break;
                    }

                    if (errManyRequest)
                    {
                        // The 1.5 s back-off uses the safe token rather than `token`; if that
                        // delay is cancelled, the thrown exception skips the rest of the loop and
                        // goes to the outer catch.
                        await Task.Delay(1500, GetSafeToken());
                    }

                    // The delegate is invoked outside the inner try, so a synchronous throw from
                    // `t` itself goes to the outer catch with `res` left at default.
                    Task<T> _res = t(param);

                    System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                    stopWatch.Start();

                    try
                    {
                        Task timeOutTask = null;
                        if (!async)
                        {
                            // The timeout task shares `token`, so cancelling the token also ends
                            // the wait early.
                            timeOutTask = Task.Delay(5000, token);
                        }
                        else
                        {
                            timeOutTask = Task.Delay(60000, token);
                        }

                        // `WhenAny` does not propagate failures; `_res` may still be running
                        // afterwards, which the status checks below treat as a timeout.
                        await Task.WhenAny(_res, timeOutTask);

                        // Rethrowing the task's `AggregateException` sends SDK failures into the
                        // catch below for mapping.
                        if(_res.IsFaulted && _res.Exception != null)
                        {
                            throw _res.Exception;
                        }
                    }
                    catch(Exception ex)
                    {
                        // Looks for the `SdkException` in this order: among the aggregate's inner
                        // exceptions, then in `InnerException`, then as the exception itself.
                        SdkException sdkEx = null;
                        if (ex is AggregateException aex)
                        {
                            sdkEx = aex.InnerExceptions.OfType<SdkException>().FirstOrDefault();
                        }
                        if (sdkEx == null)
                        {
                            sdkEx = ex.InnerException as SdkException;
                        }
                        if (sdkEx == null)
                        {
                            sdkEx = ex as SdkException;
                        }

                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL, "SDKUnifiedCall() : Error on invoking action. Exception {1}. TaskName {0}", taskName, ex.ToString());
                        if (sdkEx != null)
                        {
                            // `T` is expected to be a `MethodResponse` type with a public
                            // parameterless constructor. For any other `T`, `__res` is null and
                            // `res` is left unchanged.
                            MethodResponse __res = Activator.CreateInstance(typeof(T)) as MethodResponse;

                            if (__res != null)
                            {
                                if (sdkEx?.Response?.Error != null)
                                {
                                    // After copying the SDK error, the first `ResponseResultPairs`
                                    // entry whose key occurs in the message overrides `Result`.
                                    // Otherwise a message containing the authorization-failure
                                    // text maps to `NoRefreshToken`, and any other message keeps
                                    // the copied `Result`.
                                    __res.CopyFrom(sdkEx.Response.Error);

                                    var pair = ResponseResultPairs
                                        .FirstOrDefault(v => __res.Message.Contains(v.Key));
                                    if (!string.IsNullOrWhiteSpace(pair.Key))
                                    {
                                        __res.Result = pair.Value;
                                    }
                                    else if(__res.Message.Contains("failed to perform panda authorization"))
                                    {
                                        __res.Result = ResponseResult.NoRefreshToken;
                                    }

                                    Logger.GetLogger().TraceMessage(
                                        ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL,
                                        "SDKUnifiedCall() : Response error. ResponseResult value: {0}. Sdk Response Message: {1}",
                                        sdkEx.Response.Error.Result, sdkEx.Response.Error.Message);
                                    Logger.GetLogger().TraceMessage(
                                        ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL,
                                        "SDKUnifiedCall() : Retourned error. ResponseResult value: {0}. Response Message: {1}",
                                        __res.Result, __res.Message);
                                }
                                else
                                {
                                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "SDKUnifiedCall() : Cannot extract exception details");
                                }

                                // The cast goes through object because `MethodResponse` cannot be
                                // converted to the type parameter directly; the caller then gets
                                // an error response instead of default.
                                res = (T)(object)__res;
                            }
                        }
                    }

                    stopWatch.Stop();

                    // A faulted task keeps the error response built in the catch; only a task that
                    // completed normally overwrites `res` with its own result.
                    if (_res.IsCanceled)
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.WARNING_LEVEL, "SDKUnifiedCall() : Task is cancelled. TaskName {0}", taskName);
                    }
                    else if (_res.IsFaulted)
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.WARNING_LEVEL, "SDKUnifiedCall() : Task is terminated by exception. TaskName {0}", taskName);
                    }
                    else if (!_res.IsCompleted)
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.WARNING_LEVEL, "SDKUnifiedCall() : Task is cancelled by timeout. TaskName {0}", taskName);
                    }
                    else
                    {
                        // successful path
                        res = _res.Result;
                    }

                    // Elapsed time is logged in seconds with two decimals in invariant culture;
                    // for example, 1234 ms is logged as "1.23".
                    var timeExcuted = stopWatch.ElapsedMilliseconds / 1000.0;
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.INFO_LEVEL, "SDKUnifiedCall() : Time consumed: {0} secs, TaskName '{1}' ", timeExcuted.ToString("0.00", CultureInfo.InvariantCulture), taskName);


                    // This caps the work at two attempts. The first `erTooManyRequest` sets the
                    // flag and loops once; on the second pass the flag is already set, so the loop
                    // breaks whatever that attempt returned.
                    if (errManyRequest || res == null)
                    {
                        break;
                    }

                    MethodResponse methodResponse = res as MethodResponse;
                    if (methodResponse != null && methodResponse.Result == ResponseResult.erTooManyRequest)
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL, "SDKUnifiedCall() : Too many request ocurred. TaskName {0}", taskName);
                        errManyRequest = true;
                    }

                } while (errManyRequest);
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL, "SDKUnifiedCall() : Exception ocurred. Exception info <{1}>. TaskName {0}", taskName, ex.ToString());
            }
            finally
            {
                // The count check plus the swallowed exception keep the finally block from
                // throwing (for example `SemaphoreFullException`), so the computed result is still
                // returned.
                if (hydraAppSDKSemaphoreSlim?.CurrentCount == 0)
                {
                    try
                    {
                        hydraAppSDKSemaphoreSlim.Release();
                    }
                    catch
                    {
                    }
                }
            }

            // The recursive call runs after the finally has released the semaphore, so it can take
            // it again. It passes `reentrancy` false, which limits this re-run to one level.
            if (reentrancy && res is MethodResponse && (res as MethodResponse).Result == ResponseResult.NotInitialized)
            {
                Logger.GetLogger().TraceMessage(
                    ComponentsId.VPN_CLIENT_AREA, LogLevel.INFO_LEVEL,
                    "SDKUnifiedCall() : Serice not initialized!. Retry.");

                UnifiedSdkObject = null;

                if (UnifiedSdkObject == null)
                {
                    return await SDKUnifiedCall(t, taskName, token, param, async, false);
                }
            }

            Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "SDKUnifiedCall() : Exit from doing task. TaskName {0}", taskName);

            return res;
        }

        /// <summary>
        /// Delegates entirely to `VPNRequireSystemRestart` and logs the answer.
        /// </summary>
        public bool RequireRestart()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            bool bRet = VPNRequireSystemRestart();

            Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.INFO_LEVEL, "RequireRestart(): Exit with {0}", bRet.ToString());

            return bRet;
        }

        /// <summary>
        /// Returns false without reading the config once `vpnInstalled` is cached true. Otherwise
        /// it returns true only for the exact installing status, and false on a COM failure.
        /// </summary>
        public bool IsVPNInstalling()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            bool bRet = false;
            if (!vpnInstalled)
            {
                ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
                if (configObj != null)
                {
                    uint status = (uint)VPNInstallStatus.VPN_STATUS_NOT_INSTALLED;
                    int hr = COMUtils.CallMethod(() =>
                    {
                        status = Convert.ToUInt32(configObj.GetConfigValue((uint)GUIConfig.INTERFACECFG_VPN_INSTALL_STATUS));
                    });

                    if (COMUtils.SUCCEEDED(hr))
                    {
                        bRet = (status == (uint)VPNInstallStatus.VPN_STATUS_INSTALLING);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL,
                            "IsVPNInstalling() Error getting config item INTERFACECFG_VPN_INSTALL_STATUS({0:x}). HRESULT {1:x} ",
                        (uint)GUIConfig.INTERFACECFG_VPN_INSTALL_STATUS, hr);
                    }
                }
            }

            Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "IsVPNInstalling() return '{0}'", bRet);
            return bRet;
        }

        /// <summary>
        /// Passes null to `GetCurrentServerCountryName`; a null answer is returned as null.
        /// </summary>
        public object GetRealConnectedCountry()
        {
            object sCountry = GetCurrentServerCountryName(null);
            if (sCountry != null)
            {
                return sCountry;
            }

            return null;
        }

        /// <summary>
        /// Refreshes the cached `killSwithEnabled` from the config. When the config object is
        /// missing or the COM call fails, the last cached value is returned.
        /// </summary>
        public object GetKillSwitchEnabled()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;

            if (configObj != null)
            {
                int hr = COMUtils.CallMethod(() =>
                {
                    killSwithEnabled = Convert.ToBoolean(configObj.GetConfigValue((uint)GUIConfig.INTERFACECFG_VPN_KILLSWITCH_ENABLED));
                });

                if (COMUtils.FAILED(hr))
                {
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL,
                        "GetKillSwitchEnabled() Error getting config item INTERFACECFG_VPN_KILLSWITCH_ENABLED({0:x}). HRESULT {1:x} ",
                        (uint)GUIConfig.INTERFACECFG_VPN_KILLSWITCH_ENABLED, hr);
                }
            }

            Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL, "GetKillSwitchEnabled() return '{0}'", killSwithEnabled);

            return killSwithEnabled;
        }

        /// <summary>
        /// The cache and `UpdateKillSwitchStatus` are updated only after the config write succeeds.
        /// `Convert.ToBoolean` maps nonzero numbers to true and accepts "True"/"False" strings,
        /// while other strings throw `FormatException`.
        /// </summary>
        public void SetKillSwitchEnabled(object vStatus)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;

            if (configObj != null)
            {
                int hr = COMUtils.CallMethod(() =>
                {
                    configObj.SetConfigValue((uint)GUIConfig.INTERFACECFG_VPN_KILLSWITCH_ENABLED, vStatus);
                });

                if (COMUtils.FAILED(hr))
                {
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.ERROR_LEVEL,
                        "SetKillSwitchEnabled() Error setting config item INTERFACECFG_VPN_KILLSWITCH_ENABLED({0:x}). HRESULT {1:x} ",
                        (uint)GUIConfig.INTERFACECFG_VPN_KILLSWITCH_ENABLED, hr);
                }
                else
                {
                    killSwithEnabled = Convert.ToBoolean(vStatus);
                    UpdateKillSwitchStatus();
                    Logger.GetLogger().TraceMessage(ComponentsId.VPN_CLIENT_AREA, LogLevel.DEBUG_LEVEL,
                        "SetKillSwitchEnabled() set value '{0}'", vStatus.ToString());
                }
            }
        }

        /// <summary>
        /// Shutdown here only stops the service monitoring; the `vInfo` argument is not used.
        /// </summary>
        public void NotifyShutdown(object vInfo)
        {
            StopMonitoringService();
        }

    }
}
