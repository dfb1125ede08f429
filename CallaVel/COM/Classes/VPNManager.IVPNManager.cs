using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Threading;
using Hydra.Sdk.Backend;
using Hydra.Sdk.Backend.Misc;
using Hydra.Sdk.Backend.Response;
using Hydra.Sdk.Common.Client;
using Hydra.Sdk.Windows;
using Hydra.Sdk.Windows.Client;
using Hydra.Sdk.Windows.Concurrency;
using Newtonsoft.Json;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Utils;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// Get the current country of VPN.
        /// </summary>
        /// <returns>Returns OLE2Var string of INDKStringMap when operation success and NULL as OLE2Var when operation failed</returns>
        public object GetCurrentCountry()
        {
            // Stays empty when the config object is missing or the read fails, so callers get an
            // empty string, not null.
            var retCountry = "";
            // Every public entry point gets the NDK proxy again if it is not initialized, because
            // COM callers may call any method first.
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            var configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;

            if (configObj != null)
            {
                // COMUtils.CallMethod wraps the COM call. A failed read leaves the default value
                // in place.
                COMUtils.CallMethod(() =>
                {
                    retCountry = configObj.GetConfigValue(67148170) as string;
                });
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn,
                "GetCurrentCountry() country '{0}'", retCountry);
            return retCountry;
        }

        /// <summary>
        /// Select the country to use when vpn is activated.
        /// </summary>
        /// <param name="vCountry">The name of country. Country list can be obtain by GetCountries method.</param>
        /// <returns>Returns TRUE when operation success and FALSE when operation failed</returns>
        public bool SetCountry(object vCountry)
        {
            // vCountry.ToString() throws on a null argument before any work is done.
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn,
                "SetCountry() country '{0}'", vCountry.ToString());

            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            var result = true;

            // Writes config only when the value differs from the stored one. Equal values still
            // return true. vCountry is cast to string, so a non-string argument throws here.
            if ((string)vCountry != (string)GetCurrentCountry())
            {
                // A false result from UpdateConfigCountry is the only failure path. A matching
                // country counts as success.
                if (!UpdateConfigCountry(vCountry as string))
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "SetCountry() Error changing country");
                    result = false;
                }
                else
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "SetCountry() Country change applied");
                }
            }
            else
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "SetCountry() Country change not applied. Store country is equal to selected country");
            }

            return result;
        }

        /// <summary>
        ///  Obtain the list of Country available for VPN
        /// </summary>
        /// <param name="pListener">Result's listener</param>      
        /// <remarks>Result.Result of Ndk.StringMap is set to 0 when operation success and different from 0 when operation failed</remarks>
        /// <remarks>Result.ExtendedResult of Ndk.StringMap is set to 0 when operation success and different from 0 when operation failed</remarks>
        /// <remarks>Result.Coutries of Ndk.StringMap return  obtained country's list when returns code of Result.Result is 0. Country's list are separated by comma. Empty String when returns code of Result.Result is different from 0 </remarks> 
        public void GetCountries(INDKListener pListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // The listener is checked here, before queuing, so the error reaches the COM caller
            // and not a pool thread.
            if (pListener == null)
            {
                throw new ArgumentNullException("pListener is NULL");
            }
            AddTask(async (listeners, _params) =>
            {
                await GetCountriesAsync(tokenSource.Token, listeners, true, false);
            }, pListener, null, TaskType.GetCountries);
        }

        /// <summary>
        /// Get the statut of auto start. Use by VPN UI in order to start vpn process at machine's power on.
        /// </summary>
        /// <returns>Returns TRUE when auto start is enabled and FALSE when auto start is disabled</returns>
        public object GetAutoStart()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            var ret = false;

            var configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;

            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    // Defaults to false when the config object is unavailable or the call fails.
                    ret = Convert.ToBoolean(configObj.GetConfigValue(67148171));
                });
            }

            return ret;
        }

        /// <summary>
        /// Set the auto start value in order to start or not the vpn process at machine's power on
        /// </summary>
        /// <param name="vValue">TRUE when auto-start is requiered. FALSE when auto-start is not requiered</param>
        public void SetAutoStart(object vValue)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            var configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;

            // When the config object is unavailable, the value is dropped without any error.
            if (configObj != null)
            {
                COMUtils.CallMethod(() =>
                {
                    configObj.SetConfigValue(67148171, vValue);
                });
            }
        }

        /// <summary>
        /// Get the traffic information from datacenter.
        /// </summary>
        /// <param name="pListener">Result's listener</param>
        /// <remarks>Result of Ndk.StringMap of pListener </remarks> 
        /// <remarks>Result.Supplied of Ndk.StringMap is a string that identify a value of supplied traffic</remarks> 
        /// <remarks>Result.Available of Ndk.StringMap is a string that identify a value of available traffic</remarks> 
        /// <remarks>Result.Supplied of Ndk.StringMap is set to available traffic when returns Result.Available is empty</remarks>
        /// <remarks>Result.Unit of Ndk.StringMap returns a string that identifies a traffic unit</remarks> 
        /// <remarks>Result.Unlimitred of Ndk.StringMap returns a string that identifies if user has unlimited traffic</remarks> 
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
            AddTask(async (listeners, _params) =>
            {
                await GetTrafficInfoAsync(tokenSource.Token, listeners, true, false);
            }, pListener, null, TaskType.GetTraffic);
        }

        /// <summary>
        /// Add the listener to notify when traffic change
        /// </summary>
        /// <param name="pListener">NDK generated listener</param>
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

            // The lock guards the listener collection against changes from other threads. Errors
            // from Add and Remove are ignored, so a duplicate or missing listener never throws to
            // the caller.
            lock (trafficInfoListenersLock)
            {
                try
                {
                    TrafficInfoListeners.Add(pListener);
                }
                catch
                {
                    //Do nothing
                }
            }
        }

        /// <summary>
        /// Remove the listener when traffic change
        /// </summary>
        /// <param name="pListener">NDK generated listener</param>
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
                    //Do nothing
                }
            }
        }

        /// <summary>
        /// Connect the VPN as synchronous way.
        /// </summary>
        /// <param name="vOnlyReturnErrorCode">When value is TRUE return Error code of operation, FALSE return result map.</param>
        /// <param name="vOptions"> 
        ///     VPN's options.
        ///         IF option parameter not is supplied by COM caller:
        ///         - Result. Result of Ndk.StringMap has error codes when vOnlyReturnErrorCode is FALSE. 
        ///         Result.Result = PSCCGUIUtilsLib.NetworkProtectionErrorCodes.VPNSTARTREQUIREDPARAMMISSING or value returned by connection process.
        ///         Result.ExtendedResult = 0
        ///         
        ///         IF option parameter is supplied by COM caller. Is an object mixing type: int and string. 
        ///         First int value  means action:
        ///         - SET_OPTIONS = 0, 
        ///         - GET_STATE = 1, 
        ///         - SET_AND_CONNECT=2. 
        ///         
        ///         Remaining values are pairs of type and value. Where type is string and value depends of first value.
        ///         
        ///         If first value is 0 , following pair id represents a configured option for VPN, like host port number etc., and second value is value of option
        ///         
        ///         If first value is 1 each value is the id representing a value of the vpn status.
        ///         - Result. Result of Ndk.StringMap are error codes when vOnlyReturnErrorCode is FALSE. 
        ///         Result.Result = result of VPN operation.
        ///         Result.ExtendedResult = extended result
        ///         
        ///         If first value is 2 all options are given for configuring and them connect the VPN.
        ///         - Result. Result of Ndk.StringMap are error codes when vOnlyReturnErrorCode is FALSE. 
        ///         Result.Result = result of VPN operation.
        ///         Result.ExtendedResult = extended result
        /// </param>
        /// <returns>Returns value of Result.Result  (see above vOptions' Remarks) when vOnlyReturnErrorCode is TRUE. Returns the full result of connection process when vOnlyReturnErrorCode is FALSE</returns>
        public object ActivateSync(bool vOnlyReturnErrorCode, object vOptions)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // Returned when ActivateSyncWrapper gives no response, whatever vOnlyReturnErrorCode
            // says.
            uint resultNonSucces = 8;
            var responseInfo = ActivateSyncWrapper(vOptions);

            if (responseInfo != null)
            {
                if (vOnlyReturnErrorCode)
                {
                    return responseInfo.Result;
                }
                else
                {
                    // When the map object can't be created, null is returned instead of a map.
                    var mapResult = ndk.getObject("Ndk.StringMap") as INDKStringMap;

                    if (mapResult != null)
                    {
                        COMUtils.CallMethod(() =>
                        {
                            mapResult.SetElement("Result", responseInfo.Result);
                            mapResult.SetElement("ExtendedResult", responseInfo.ExtendedResult);
                        });
                    }
                    return mapResult;
                }
            }

            return resultNonSucces;
        }

        /// <summary>
        /// Know if login on VPN is requiered
        /// </summary>
        /// <param name="pListener">Result's listener</param>
        /// <remarks>Result.Result of Ndk.StringMap is set to 0 when user at 
        /// least have loged in operation success and different 
        /// from 0 when operation failed or user has never logged in</remarks>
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
            AddTask(async (listeners, _params) =>
            {
                await LoginIsRequiredWrapper(listeners, false);
            }, pListener, null, TaskType.LoginIsRequired);
        }

        /// <summary>
        /// Know if VPN is installed
        /// </summary>
        /// <returns>Returns TRUE when VPN is installed and returns FALSE when is not installed</returns>
        public bool IsVPNInstalled()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }
            // Once installed is seen, the result is cached in vpnInstalled and config is not read
            // again for the life of this object.
            if (!vpnInstalled)
            {
                var configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;

                if (configObj != null)
                {
                    // Status starts at 2 but is only used when the config call succeeds, so a
                    // failed read leaves vpnInstalled unchanged.
                    uint status = 2;

                    int resp = COMUtils.CallMethod(() =>
                    {
                        status = Convert.ToUInt32(configObj.GetConfigValue(67148174));
                    });

                    if (COMUtils.SUCCEEDED(resp))
                    {
                        // Install status 2 means installed here. IsVPNInstalling treats 1 as
                        // installing. Any other value means neither.
                        vpnInstalled = (status == 2);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Critical, "IsVPNInstalled() Error getting config item INTERFACECFG_VPN_INSTALL_STATUS({0:x}). HRESULT {1:x} ", 67148174, resp);
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "IsVPNInstalled() return '{0}'", vpnInstalled);
            return vpnInstalled;
        }

        /// <summary>
        /// Install the VPN software if required.
        /// </summary>
        /// <returns>Returns TRUE when installation of VPN is correctly launched and FALSE when installation can't be launched</returns>
        public bool InstallVPN()
        {
            var retVal = false;
            // Without the platform service online, nothing is launched and false is returned.
            if (!GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Critical, "InstallVPN(): Platform service unavailable");
                return retVal;
            }
            // Already installed also returns false, so false does not always mean an error.
            if (IsVPNInstalled())
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Critical, "InstallVPN(): VPN is already installed.");
                return retVal;
            }

            string strPath = ProductPaths.getProductPath() + "PSUAMain.exe";
            string strArgs = "/InstallVPN";

            // A return of 0 from LaunchProcess counts as a successful launch. True only means the
            // installer process started, not that it finished. Use IsVPNInstalling and
            // IsVPNInstalled to follow it.
            if (ProcessUtils.LaunchProcess(strPath, strArgs, true, true, false) == 0)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "InstallVPN(): Launched process with commandline: '{0} {1}'", "" + strPath, "" + strArgs);
                retVal = true;
            }
            else
            {
                //Error launching the installation process
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Critical, "InstallVPN(): Error launched process with commandline: '{0} {1}'", "" + strPath, "" + strArgs);
            }

            return retVal;
        }

        /// <summary>
        /// Know if Customer as unlimited traffic.
        /// </summary>
        /// <param name="pListener">Result's listener</param>
        /// <remarks>Result.Result of Ndk.StringMap return 1 when customer has unlimited traffic and 0 when is not unlimited</remarks>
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
            AddTask(async (listeners, _params) =>
            {
                await HasUnlimitedTrafficAsync(tokenSource.Token, listeners, false);

            }, pListener, null, TaskType.HasUnlimited);
        }

        /// <summary>
        /// Return the name of country currently connected
        /// </summary>
        /// <returns>The name of country currently connected</returns>
        public object GetConnectedCountry()
        {
            // Returns the cached currentCountry field. No connection state is checked.
            return currentCountry;
        }

        /// <summary>
        /// Know if sts call ar banned.
        /// </summary>
        /// <returns>TRUE when STS calls are banned and FALSE otherwise.</returns>
        /// <remarks>To obtain the last status of STS ban it's necesary was called "RefreshBannedStatus" method be called</remarks>
        public bool IsLoginBanned()
        {
            // Returns the ban state last stored. RefreshBannedStatus must run first for a current
            // value.
            return IsSTSCallsBanned();
        }

        /// <summary>
        /// Update the ban sts call status.
        /// </summary>
        /// <param name="vListener">Result's listener</param>
        /// <remarks>Result.Result of Ndk.StringMap return 1 when STS calls are banned and 0 when STS calls are not banned</remarks>
        public void RefreshBannedStatus(object vListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            // No null check on the listener here. A null listener still queues the refresh.
            AddTask(async (listeners, _params) =>
            {
                RefreshStatusBanned(listeners);
            }, vListener as INDKListener, null, TaskType.RefreshBannedStatus);
        }

        /// <summary>
        /// Know if machine currently has internet connection.
        /// </summary>
        /// <param name="vListener">Result's listener</param>
        /// <remarks>Result.Result of Ndk.StringMap return MACHINE_STATUS_ONLINE when machine has internet connection or MACHINE_STATUS_OFFLINE when machine has not internet connection</remarks>
        public void HasInternetConnection(object vListener)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            AddTask(async (listeners, _params) =>
            {
                await HasInternetConnectionAsync(listeners, tokenSource.Token);
            }, vListener as INDKListener, null, TaskType.InternetConnection);
        }

        /// <summary>
        /// Know if system require restart after a VPN software upgrade.
        /// </summary>
        /// <returns>TRUE when system require restart and FALSE when not require restart</returns>
        public bool RequireRestart()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            var requireRestart = VPNRequireSystemRestart();

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "RequireRestart(): Exit with {0}", requireRestart.ToString());
            return requireRestart;
        }

        /// <summary>
        /// Know if VPN is currently installing.
        /// </summary>
        /// <returns>Returns TRUE when VPN is currently installing and FALSE when is not installing</returns>        
        /// <remarks>This method is only usefull when previous call to InstallVPN returns TRUE</remarks>
        public bool IsVPNInstalling()
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            var isVPNInstalling = false;
            // Once vpnInstalled is true, this returns false without reading config.
            if (!vpnInstalled)
            {
                var configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;

                if (configObj != null)
                {
                    uint status = 2;

                    int resp = COMUtils.CallMethod(() =>
                    {
                        status = Convert.ToUInt32(configObj.GetConfigValue(67148174));
                    });

                    if (COMUtils.SUCCEEDED(resp))
                    {
                        isVPNInstalling = (status == 1);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Critical, "IsVPNInstalling() Error getting config item INTERFACECFG_VPN_INSTALL_STATUS({0:x}). HRESULT {1:x} ", 67148174, resp);
                    }
                }
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "IsVPNInstalling() return '{0}'", isVPNInstalling);
            return isVPNInstalling;
        }

        /// <summary>
        /// Get the country of the server used by a specific product call.
        /// </summary>
        /// <returns></returns>
        /// <remarks>To obtain the country for the application call this method after "ActivateSync" is called</remarks>
        public object GetRealConnectedCountry()
        {
            // Empty string when not connected or no server is known.
            return HydraSdk.IsConnected && HydraSdk.CurrentServer != null ? HydraSdk.CurrentServer.Country : string.Empty;
        }

        /// <summary>
        /// The work is wrapped in a Task started on the thread pool, so each public call returns at
        /// once. Results reach the caller only through the listeners. The task, listener,
        /// parameters and type travel as one list in that fixed order, which the cast below relies
        /// on.
        /// </summary>
        private void AddTask(Func<ConcurrentQueue<INDKListener>, object, Task> task, INDKListener listener, object parameters, TaskType type)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "AddTask() Enter to add task type {0}", "" + type);

            var threadParam = new List<object>();
            threadParam.Add(task);
            threadParam.Add(listener);
            threadParam.Add(parameters);
            threadParam.Add(type);

            var t = new Task((p) =>
              {
                  var lista = p as List<object>;
                  if ((lista != null))
                  {
                      AddTaskImpl(lista[0] as Func<ConcurrentQueue<INDKListener>, object, Task>, lista[1] as INDKListener, lista[2], (TaskType)lista[3]);
                  }
              }, threadParam);
            t.Start();

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "AddTask() Exit of add task type {0}", "" + type);
        }

        /// <summary>
        /// This method adds a task in a queue and then processes the queue if it is not already being processed
        /// If the type is different from Custom, following tasks of same type will cancel it and process only latest
        /// </summary>
        private void AddTaskImpl(Func<ConcurrentQueue<INDKListener>, object, Task> task, INDKListener listener, object parameters, TaskType type)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "AddTaskImpl(): Enqueue task. Type {0}", "" + type);

            // Starts empty. For non-Custom types it may be replaced by the listener queue of the
            // newest queued task of the same type.
            var listenersList = new ConcurrentQueue<INDKListener>();

            lock (taskLock)
            {
                try
                {
                    var hasEvent = true;

                    // Custom tasks skip the merge: each one runs, and its listener queue holds
                    // only its own listener.
                    if (type != TaskType.Custom)
                    {
                        var tasks = queueTaskAsync.ToArray();
                        foreach (var task1 in tasks)
                        {
                            // Only waiting tasks of the same type are marked cancelled. A task
                            // already taken by ProcessQueue keeps running. Marked tasks stay in
                            // the queue and are skipped when dequeued, so only the newest request
                            // of each type does the work.
                            if (!task1.isProcessingByQueueTask && !task1.isCancelled && task1.type == type)
                            {
                                task1.isCancelled = true;
                            }
                        }
                        if (Logger.GetLogger().LogsEnabled)
                        {
                            try
                            {
                                if (tasks.Length != 0)
                                {
                                    // Counting is only for the log and is guarded, so a logging
                                    // error never blocks the enqueue.
                                    var numTasksCancelled = tasks.Count((qtask) => qtask.type == type && qtask.isCancelled);
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "AddTaskImpl(): Task cancelled in queue of type {0}: {1}", "" + type, numTasksCancelled);
                                }
                            }
                            catch
                            {
                            }
                        }

                        try
                        {
                            if (tasks.Length != 0)
                            {
                                // The newest queued task of this type hands its listener queue to
                                // the new task, so listeners of the requests just cancelled are
                                // still notified once, by the task that runs. Last throws when no
                                // task of this type is queued; the catch keeps the fresh empty
                                // queue in that case.
                                var lastTask = tasks.Last((qtask) => qtask.type == type);
                                if (lastTask != null)
                                {
                                    listenersList = lastTask.qListener;
                                }
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                        // A listener already in the inherited queue is not added again, so one
                        // listener gets one result even after repeated calls.
                        foreach (var list in listenersList)
                        {
                            if (list == listener)
                            {
                                hasEvent = false;
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "AddTaskImpl(): listener of task exist in listeners queue. Type {0}", "" + type);
                                break;
                            }
                        }
                    }
                    // A null listener is never enqueued. RefreshBannedStatus and
                    // HasInternetConnection can pass null when the COM argument is not an
                    // INDKListener, and the task still runs with no one to notify.
                    if (hasEvent && listener != null) listenersList.Enqueue(listener);
                    // Once the token source is cancelled, no new work is queued. The request is
                    // dropped and its listeners get nothing.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        queueTaskAsync.Enqueue(new QueueTask(task, listenersList, parameters, type));
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "AddTaskImpl(): token source has cancelled task addition");
                    }
                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "AddTaskImpl(): Exception processing task addition to queue. Exception info <{0}>", "" + e.ToString());
                }
            }

            // It's time for real COM call processing
            if (!processingTask && !tokenSource.IsCancellationRequested)
            {
                ProcessQueue();
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "AddTaskImpl(): Exit");
        }

        /// <summary>
        /// This method will process the queue of tasks sequentially and will be executed by a separate thread (!=UI)
        /// </summary>
        private void ProcessQueue()
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ProcessQueue(): Enter");
            lock (taskLock)
            {
                // Only one thread drains the queue at a time. Later callers return here, and the
                // running loop picks up what they enqueued because it keeps going until the queue
                // is empty.
                if (processingTask)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "ProcessQueue(): Already task processing");
                    return;
                }
                processingTask = true;
            }

            try
            {
                // The loop stops when the queue is empty or the token source is cancelled. Tasks
                // still queued then are not run.
                while (!queueTaskAsync.IsEmpty)
                {
                    if (tokenSource.IsCancellationRequested)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "ProcessQueue(): token source has cancelled pending task operations");
                        break;
                    }

                    QueueTask task = null;

                    // Count is read outside the lock and is only a hint for the log.
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "ProcessQueue(): Task remaining for process {0}", "" + queueTaskAsync.Count);

                    lock (taskLock)
                    {
                        try
                        {
                            if (queueTaskAsync.TryDequeue(out task))
                            {
                                // This flag is set under taskLock, the lock AddTaskImpl uses, so
                                // once a task is dequeued a newer request can no longer mark it
                                // cancelled.
                                task.isProcessingByQueueTask = true;
                            }
                        }
                        catch
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "ProcessQueue(): Error dequeue task.");
                        }
                    }

                    if (task != null)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "ProcessQueue(): Task processing. Task type {0}", "" + task.type);

                        // Cancelled tasks are dropped here without running. Their listeners were
                        // already moved to the newer task of the same type.
                        if (task != null && !task.isCancelled)
                        {
                            var sw = new Stopwatch();
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "ProcessQueue(): Task init. Task type {0}", "" + task.type);
                            sw.Start();

                            Task resp = null;

                            try
                            {
                                // The task takes its listener queue and parameters from
                                // QueueTask.Run.
                                resp = task?.Run();
                                // I prefer wait synchronously inside this thread (!= UI) until the async process end
                                resp.Wait(120000, tokenSource.Token);
                            }
                            catch (Exception e)
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Critical, "ProcessQueue(): Exception ocurred running task type {1}. Exception info: <{0}>", e.ToString(), "" + task.type);
                            }

                            sw.Stop();

                            // Status order matters: a canceled or faulted task also counts as
                            // completed, so those are checked first. A task still running after
                            // the wait is reported as a timeout.
                            if (resp != null)
                            {
                                // Milliseconds are turned into seconds with two decimals, for
                                // example 1534 ms logs as 1.53.
                                var seconds = sw.ElapsedMilliseconds / 1000.00;
                                if ((resp.IsCanceled))
                                {
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "ProcessQueue(): Task is cancelled. Task type {0}. Time consumed {1} secs", "" + task.type, seconds.ToString("0.00", CultureInfo.InvariantCulture));
                                }
                                else if ((resp.IsFaulted))
                                {
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "ProcessQueue(): Task terminated by exception. Task type {0}. Time consumed {1} secs", "" + task.type, seconds.ToString("0.00", CultureInfo.InvariantCulture));
                                }
                                else if ((resp.IsCompleted))
                                {
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Warn, "ProcessQueue(): Task completed. Task type {0}. Time consumed {1} secs", "" + task.type, seconds.ToString("0.00", CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "ProcessQueue(): Task ended by timeout. Task type {0}. Time consumed {1} secs", "" + task.type, seconds.ToString("0.00", CultureInfo.InvariantCulture));
                                }
                            }
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Error, "ProcessQueue(): Task is cancelled. Task type {0}.", "" + task.type);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Critical, "ProcessQueue(): Exception ocurred. Exception info: <{0}>", e.ToString());
            }

            // This is reset after the loop, even after an exception, so a later AddTaskImpl can
            // start a new drain.
            lock (taskLock)
            {
                processingTask = false;
            }

            // A task enqueued after the loop saw an empty queue, but before the reset above, is
            // drained here.
            if (!queueTaskAsync.IsEmpty && !tokenSource.IsCancellationRequested)
            {
                ProcessQueue();
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.Info, "ProcessQueue(): Exit");
        }
    }
}
