/*
 * Runs the service's VPN requests through one background queue and reports their results to COM
 * listeners. Activate and Deactivate pass work to AddTask, which starts a separate Task that calls
 * AddTaskImpl. Under taskLock, AddTaskImpl replaces a still-waiting task of the same type, carries
 * its listeners over and enqueues the new QueueTask; if no consumer is running, it then drains the
 * queue itself through ProcessQueue. ProcessQueue runs one task at a time, guarded by the
 * processingTask flag, and stops when stopping is set or the token is cancelled. The query helpers
 * put one result into an Ndk.Event and hand it to each queued listener, while the SDK event
 * handlers turn state changes and errors into numeric state codes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Utils;
using UnifiedSDK.Core.Model.EventArgs;
using UnifiedSDK.SDKs.VPN;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Core.RPC.SDKUpdate;
using UnifiedSDK.Core.Model;
using System.ServiceProcess;
using System.Runtime.InteropServices.ComTypes;

namespace VELROBEX
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        #region VPN SDK methods

        /// <summary>
        /// Reports the isTrafficUnlimited field to the queued listeners. Traffic info is fetched
        /// first only when nothing is cached yet, so a cached state is reported without a new
        /// request.
        /// </summary>
        private async Task HasUnlimitedTrafficAsync(CancellationToken token, ConcurrentQueue<INDKListener> qListener, bool cancelled = false)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "HasUnlimitedTrafficAsync() Enter");

            if (cacheTrafInfo == null)
            {
                await GetTrafficInfoAsync(token, null, true);
            }

            // With no listeners nothing is reported, but the fetch above has still run.
            if (qListener != null && qListener.Count > 0)
            {
                INDKEvent evt = null;
                // One event object is created and filled once, and that same object is passed to
                // every listener. If getObject yields null or something that is not an INDKEvent,
                // no listener hears anything and nothing is logged.
                evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null)
                {
                    // CallMethod gives back a status code that is tested with SUCCEEDED and logged
                    // as hex. Failures here are handled through that code and not through
                    // exceptions.
                    int ret = COMUtils.CallMethod(() =>
                    {
                        evt.SetEventData(isTrafficUnlimited);
                    });
                    if (COMUtils.SUCCEEDED(ret))
                    {
                        // A listener whose Notify fails is logged, and the loop moves on to the
                        // remaining listeners.
                        foreach (var listener in qListener)
                        {
                            ret = COMUtils.CallMethod(() =>
                            {
                                listener.Notify(evt);
                            });
                            if (COMUtils.SUCCEEDED(ret))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "HasUnlimitedTrafficAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "HasUnlimitedTrafficAsync(): Error result to listener. HRESULT {0:x}", ret);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "HasUnlimitedTrafficAsync(): Error result to listener. HRESULT {0:x}", ret);
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "HasUnlimitedTrafficAsync() Exit");
        }

        /// <summary>
        /// Synchronous counterpart of the helpers above. It may refresh the tokens, then tells the
        /// listeners whether STS calls are still banned and returns the refresh status.
        /// </summary>
        private STSCallStatus RefreshStatusBanned(ConcurrentQueue<INDKListener> qListener)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "RefreshStatusBanned(): Enter");

            // A refresh is attempted only while calls are banned; otherwise the status is the zero
            // value. For example, when not banned, RefreshTokens is never called and
            // (STSCallStatus)0 is returned.
            var ststatus = (STSCallStatus)(uint)(IsSTSCallsBanned() ? RefreshTokens(true) : 0);
            // The ban state is read again after the refresh, so listeners get the state as it
            // stands after the refresh attempt, not the state that triggered it.
            bool banned = IsSTSCallsBanned();

            // Same notification pattern as HasUnlimitedTrafficAsync, carrying the banned flag
            // instead.
            if (qListener != null && qListener.Count > 0)
            {
                INDKEvent evt = null;
                evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null)
                {
                    int ret = COMUtils.CallMethod(() =>
                    {
                        evt.SetEventData(banned);
                    });
                    if (COMUtils.SUCCEEDED(ret))
                    {
                        foreach (var listener in qListener)
                        {
                            ret = COMUtils.CallMethod(() =>
                            {
                                listener.Notify(evt);
                            });
                            if (COMUtils.SUCCEEDED(ret))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "RefreshStatusBannedAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "RefreshStatusBannedAsync(): Error result to listener. HRESULT {0:x}", ret);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "RefreshStatusBannedAsync(): Error result to listener. HRESULT {0:x}", ret);
                    }
                }
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "RefreshStatusBanned(): Exit");

            return ststatus;
        }

        /// <summary>
        /// Judges connectivity from the outcome of a traffic request rather than by probing the
        /// network. It tries the REST call first and falls back to cached traffic info. The same
        /// bool it returns is sent to every queued listener. The fallback fetch uses
        /// GetSafeToken(); the token argument is only checked to log a cancellation.
        /// </summary>
        public async Task<bool> HasInternetConnectionAsync(ConcurrentQueue<INDKListener> qListener, CancellationToken token)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "HasInternetConnectionAsync() Enter");

            // Starts as true, so every path that yields no response ends up reporting a
            // connection. For example, the REST call returns null and the fallback leaves the
            // cache empty: resp stays null and true is returned.
            bool result = true;
            try
            {
                MethodResponse resp = null;
                try
                {
                    UnifiedSDK.Core.RPC.Vpn.GetRemainingTrafficResponse traf = null;
                    traf = await GetTrafficByRestAPI(this.sdkAccessToken);
                    if (traf == null)
                    {
                        // The cache is filled only when empty; if that fetch leaves it null, traf
                        // stays null and the check below is skipped.
                        if (cacheTrafInfo == null)
                            await GetTrafficInfoAsync(GetSafeToken(), null, true);
                        traf = cacheTrafInfo;
                    }
                    // A GetRemainingTrafficResponse is used here as a plain MethodResponse, since
                    // only Result and Message are read below.
                    resp = traf;
                }
                catch (Exception e)
                {
                    // A failed fetch is only logged; resp stays null and the result stays true.
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "HasInternetConnectionAsync(): ocurred an error. Exception info: {0}", e.ToString());
                }

                if (resp != null)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "HasInternetConnectionAsync(): IsConnectedAsync Result: <{0}>, Error: <{1}>", resp.Result.ToString(), resp.Message);

                    // Only these two results mean no connection. For example, ErrorService gives
                    // false, while any other result, including other failures, gives true.
                    result = resp.Result != UnifiedSDK.Core.Model.Enums.ResponseResult.ErrorService &&
                        resp.Result != UnifiedSDK.Core.Model.Enums.ResponseResult.Banned;
                }
                else
                {
                    if (token.IsCancellationRequested)
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "HasInternetConnectionAsync(): Task is cancelled by token source.");
                }
            }
            catch { }

            // Listeners are notified whatever the outcome, including after a cancellation.
            if (qListener != null && qListener.Count > 0)
            {
                INDKEvent evt = null;
                evt = ndk.getObject("Ndk.Event") as INDKEvent;
                if (evt != null)
                {
                    int ret = COMUtils.CallMethod(() =>
                    {
                        evt.SetEventData(result);
                    });
                    if (COMUtils.SUCCEEDED(ret))
                    {
                        foreach (var listener in qListener)
                        {
                            ret = COMUtils.CallMethod(() =>
                            {
                                listener.Notify(evt);
                            });
                            if (COMUtils.SUCCEEDED(ret))
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "HasInternetConnectionAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "HasInternetConnectionAsync(): Error result to listener. HRESULT {0:x}", ret);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "HasInternetConnectionAsync(): Error result to listener. HRESULT {0:x}", ret);
                    }
                }
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "HasInternetConnectionAsync() Exit with {0}", result);

            return result;
        }

        /// <summary>
        /// Returns the backend URL from the platform configuration. The built-in default is kept
        /// only when no config object is obtained; otherwise the lookup's value replaces it, and a
        /// non-string value becomes null through the as cast.
        /// </summary>
        private string GetServiceBackendUrl()
        {
            string urlServiceBackend = "https://vpn-backend.example"; // Production URL
            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                int ret = COMUtils.CallMethod(() =>
                {
                    urlServiceBackend = configObj.GetConfigValue(PSCCGuiUtilsDefs.PlatformConfigItems.VPN_BACKEND_SERVICE_URL) as string;
                });
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "GetServiceBackendUrl() return '{0}'", urlServiceBackend);
            return urlServiceBackend;
        }

        /// <summary>
        /// Returns the configured URL exclusions as a new list. It is empty when no config object
        /// exists or when the value is not a string array, so callers get an empty list instead of
        /// null.
        /// </summary>
        private List<string> GetVPNURLExclusionsList()
        {
            List<string> listExclusionUrl = new List<string>();
            ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if (configObj != null)
            {
                int ret = COMUtils.CallMethod(() =>
                {
                    string[] listUrltConfig = configObj.GetConfigValue(PSCCGuiUtilsDefs.PlatformConfigItems.VPN_LIST_URL_EXCLUSIONS) as string[];
                    if (listUrltConfig != null)
                    {
                        // ToList copies the configured array, so changes to the returned list do
                        // not touch the config value.
                        listExclusionUrl = listUrltConfig.ToList();
                    }
                });
            }
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "GetVPNURLExclusionsList(): Exclusion list count: {0}", listExclusionUrl.Count);
            return listExclusionUrl;
        }
        #endregion

        private void VpnSDK_StateChanged(object sender, UnifiedSDK.Core.Model.EventArgs.StateChangedEventArgs e)
        {
            // SDK states are mapped onto this class's state codes: Connected to 2, Disconnected to
            // 0, Disconnecting to 1. Any other state is ignored.
            if (e.State == OperationalState.Connected)
            {
                _connectionService_VpnStateChanged(2);
            }
            else if (e.State == OperationalState.Disconnected)
            {
                _connectionService_VpnStateChanged(0);
            }
            else if (e.State == OperationalState.Disconnecting)
            {
                _connectionService_VpnStateChanged(1);
            }
        }

        /// <summary>
        /// An exit of the SDK process is treated as a disconnect (state 0), but only while
        /// VPNActivated is true. Otherwise the exit is only logged.
        /// </summary>
        private void VpnSDK_ProcessExited(object sender, ProcessExitedEventArgs e)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "VpnSDK_ProcessExited() Exit code {0}", e.ExitCode);
            if (VPNActivated)
            {
                _connectionService_VpnStateChanged(0);
            }
        }

        /// <summary>
        /// The listed errors drop the state to disconnected (0) before logging. Any other
        /// OperationalError is only logged and leaves the state unchanged.
        /// </summary>
        private void VpnSDK_ErrorOccurred(object sender, ErrorOccurredEventArgs e)
        {
            switch (e.Error)
            {
                case OperationalError.Unknown:
                case OperationalError.ProcessCrashed:
                case OperationalError.ReadWriteError:
                case OperationalError.ConnectionTimeout:
                case OperationalError.ClosedByPeer:
                case OperationalError.ServerBusy:
                    _connectionService_VpnStateChanged(0);
                    break;
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "VpnSDK_ErrorOccurred() OperationError {0}, Message {1}", e.Error.ToString(), e.Message);
        }

        /// <summary>
        /// Copies the VPN and WifiMon product flags, the VPN version type and the external tools
        /// property into fields. The reads run on the principal dispatcher, and the writes are
        /// grouped under the syncDispatcherValues lock so that they stay together relative to other
        /// code holding that lock.
        /// </summary>
        private void updateSyncDispatcherProperties()
        {
            DoActionOnPrincipalDispatchter(() =>
            {
                lock (syncDispatcherValues)
                {
                    vpnEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].Enabled;
                    toolsProperty = ((DictionaryEx<string, object>)GlobalDataModel.Instance.ProductInfoData.ProductProperties)["ExternalToolsProperty"] as string;
                    // VersionType is stored as a uint, so later comparisons use its numeric value.
                    vpnType = (uint)GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["VPN"].VersionType;
                    wifiMonEnabled = GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["WifiMon"].Enabled;
                }
            });
        }

        /// <summary>
        /// Maps the app's logger levels onto the SDK's levels. DEBUG_LEVEL becomes Verbose and
        /// POWER_USER_LEVEL becomes Debug. Any level not listed turns SDK logging Off instead of
        /// picking a nearby level.
        /// </summary>
        private UnifiedSDK.Core.Model.Enums.LogLevel GetVPNLogLevel(Logger.LogLevel level)
        {
            switch (level)
            {
                case Logger.LogLevel.DEBUG_LEVEL:
                    return UnifiedSDK.Core.Model.Enums.LogLevel.Verbose;
                case Logger.LogLevel.POWER_USER_LEVEL:
                    return UnifiedSDK.Core.Model.Enums.LogLevel.Debug;
                case Logger.LogLevel.INFO_LEVEL:
                    return UnifiedSDK.Core.Model.Enums.LogLevel.Info;
                case Logger.LogLevel.WARNING_LEVEL:
                    return UnifiedSDK.Core.Model.Enums.LogLevel.Warn;
                case Logger.LogLevel.ERROR_LEVEL:
                    return UnifiedSDK.Core.Model.Enums.LogLevel.Error;
                case Logger.LogLevel.CRITICAL_LEVEL:
                    return UnifiedSDK.Core.Model.Enums.LogLevel.Fatal;
                default:
                    return UnifiedSDK.Core.Model.Enums.LogLevel.Off;
            }
        }

        /// <summary>
        /// Entry point for queueing work. It rejects requests during shutdown, then returns at
        /// once, leaving the enqueue and any queue draining to a separately started Task. Because
        /// each call starts its own Task, two calls in a row may reach AddTaskImpl in either order.
        /// </summary>
        private void AddTask(Func<ConcurrentQueue<INDKListener>, object, Task> task, INDKListener listener, object parameters, TaskType type)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "AddTask() Enter to add task type {0}", type.ToString());

            // this mechanism is needed to not block the GUI thread on queue processing
            if (stopping || tokenSource == null || tokenSource.IsCancellationRequested)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "AddTask(): Task omitted because stop is in progress or token source is cancelled. Type {0}", type.ToString());
                return;
            }

            // The arguments travel as the Task's state object, and the lambda reads them back by
            // position. The order here (task, listener, parameters, type) must match the indexes
            // used below.
            List<object> paramsCenter = new List<object>();
            paramsCenter.Add(task);
            paramsCenter.Add(listener);
            paramsCenter.Add(parameters);
            paramsCenter.Add(type);

            Task returnTask = new Task(new Action<object>((object p) =>
            {
                List<object> l = p as List<object>;
                if (l != null)
                {
                    // The type is unboxed from the list; each of the other items falls to null
                    // through as if its type does not match.
                    AddTaskImpl(l[0] as Func<ConcurrentQueue<INDKListener>, object, Task>, l[1] as INDKListener, l[2], (TaskType)l[3]);
                }
            }), paramsCenter);

            returnTask.Start();

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "AddTask() Exit of add task type {0}", type.ToString());
            return;
        }

        /// <summary>
        /// Enqueues a QueueTask and starts draining if no consumer is running. For every type
        /// except Custom, a waiting task of the same type is cancelled and the new one inherits its
        /// listener queue. For example, with Activate from listener A still waiting, Activate from
        /// B cancels it and queues a new Activate with listeners [A, B]; a repeat from A queues a
        /// new Activate whose listeners stay [A].
        /// </summary>
        private void AddTaskImpl(Func<ConcurrentQueue<INDKListener>, object, Task> task, INDKListener listener, object parameters, TaskType type)
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "AddTaskImpl(): Enqueue task. Type {0}", type.ToString());

            // Checked again because stopping or the token source may have changed since AddTask
            // started this Task.
            if (stopping || tokenSource == null)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "AddTaskImpl(): Skip enqueue because stop is in progress or token source is null. Type {0}", type.ToString());
                return;
            }

            ConcurrentQueue<INDKListener> qListener = null;

            lock (taskLock)
            {
                try
                {
                    bool addNewTask = true;
                    if (type != TaskType.Custom)
                    {
                        // Only tasks not yet picked up by ProcessQueue are replaced; a task
                        // already running of the same type is left alone and the new task queues
                        // behind it.
                        var queueCopy = queueTaskAsync.ToArray(); // copy queue to avoid changes while we iterating at it
                        foreach (var task_element in queueCopy)
                        {
                            // empty queue to next work with only 1 active instance of each task type, excep for custom tasks

                            if (!task_element.isProcessingByQueueTask && task_element.type == type) // not yet in process
                            {
                                task_element.isCancelled = true; // Tell the task will be cancelled ASAP
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "AddTaskImpl(): Task cancelled in queue of type {0}", type.ToString());
                                // The listeners of the cancelled task move to the replacement, so
                                // callers who asked earlier still get the result.
                                qListener = task_element.qListener; //To Notify pending tasks, when cancelled task is terminated

                                // Construct a new queue to refresh it
                                ConcurrentQueue<QueueTask> freshQueue = new ConcurrentQueue<QueueTask>(queueTaskAsync.Where(x => !x.isCancelled));
                                Interlocked.Exchange(ref queueTaskAsync, freshQueue);
                                // This method leaves at most one waiting task per non-Custom type
                                // in the queue, so stopping at the first match is enough.
                                break;
                            }
                        }

                        if (qListener != null)
                        {
                            foreach (var l in qListener)
                            {
                                // Listeners are compared by reference; a listener that is already
                                // present is not queued twice. The new task itself is still
                                // enqueued below.
                                if (l == listener) // if already exist, I don't need to add again
                                {
                                    addNewTask = false;
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "AddTaskImpl(): listener of task exist in listeners queue. Type {0}", type.ToString());
                                    break;
                                }
                            }
                        }
                    }

                    if (addNewTask)
                    {
                        // Custom tasks, and tasks with no waiting predecessor, get a fresh
                        // listener queue.
                        if (qListener == null)
                        {
                            qListener = new ConcurrentQueue<INDKListener>();
                        }

                        // A null listener still queues the task, with an empty or inherited
                        // listener queue.
                        if (listener != null)
                        {
                            qListener.Enqueue(listener);
                        }
                    }

                    // Last gate under the lock: once the token is cancelled nothing more enters
                    // the queue, even if an older task was already cancelled above.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        queueTaskAsync.Enqueue(new QueueTask(task, qListener, parameters, type));
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "AddTaskImpl(): Task enqueued. Size queue {0}", type.ToString(), queueTaskAsync.Count);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "AddTaskImpl(): token source has cancelled task addition");
                    }
                }
                catch (Exception e)
                {
                    // Failures while enqueueing are logged at info level, and the method still
                    // goes on to try draining the queue.
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "AddTaskImpl(): Exception processing task addition to queue. Exception info <{0}>", e.ToString());
                }
            }

            // processingTask is read here without the lock; ProcessQueue checks it again under
            // taskLock. The thread that enqueued then becomes the consumer and drains the whole
            // queue synchronously.
            if (!stopping && !processingTask && (tokenSource != null && !tokenSource.IsCancellationRequested))
            {
                ProcessQueue();
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "AddTaskImpl(): Exit");
            return;
        }

        /// <summary>
        /// Single consumer of the queue. It claims the processingTask flag under taskLock, then
        /// dequeues and runs tasks one after another, blocking on each one. It stops when the queue
        /// is empty, when stopping is set, or when the token is cancelled.
        /// </summary>
        private void ProcessQueue()
        {
            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "ProcessQueue(): Enter");

            // this assures only one queue process thread.
            lock (taskLock)
            {
                if (processingTask)
                {
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "ProcessQueue(): Already task processing");
                    return;
                }

                processingTask = true; // this avoid start another instance of ProcessQueue
            }

            try
            {
                while (!queueTaskAsync.IsEmpty)
                {
                    // The token is fetched again on each pass, so a cancellation between tasks
                    // stops the loop before the next dequeue.
                    var tokenToUse = GetSafeToken();
                    if (stopping || tokenToUse.IsCancellationRequested)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "ProcessQueue(): token source has cancelled pending task operations");
                        break;
                    }

                    QueueTask t = null;

                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "ProcessQueue(): Task remaining for process {0}", queueTaskAsync.Count);

                    lock (taskLock)
                    {
                        try
                        {
                            // Dequeueing and flagging happen together under taskLock, so
                            // AddTaskImpl's scan, which also holds that lock, cannot interleave
                            // with them.
                            if (queueTaskAsync.TryDequeue(out t))
                            {
                                t.isProcessingByQueueTask = true;
                            }
                        }
                        catch
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "ProcessQueue(): Error dequeue task.");
                        }
                    }

                    if (t != null)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "ProcessQueue(): Task processing. Task type {0}", t.type.ToString());
                        // A task marked cancelled is dropped without running; its listeners were
                        // already handed to the task that replaced it.
                        if (!t.isCancelled)
                        {
                            Stopwatch stopWatch = new Stopwatch();
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "ProcessQueue(): Task init. Task type {0}", t.type.ToString());
                            stopWatch.Start();
                            Task r = null;
                            try
                            {
                                r = t?.Run();
                                lock (taskLock)
                                {
                                    // The running Task is published under the lock, so other code
                                    // holding taskLock can see which task is running.
                                    currentProcessingTask = r;
                                }
                                // Waits at most 120000 ms. On timeout Wait returns false and the
                                // task is not stopped: the loop moves on while it may still be
                                // running. A cancelled token makes Wait throw
                                // OperationCanceledException, which lands in the catch below.
                                r?.Wait(120000, tokenToUse); // wait 2 minutes to complete
                            }
                            catch (Exception e)
                            {
                                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "ProcessQueue(): Exception ocurred running task type {1}. Exception info: <{0}>", e.ToString(), t.type.ToString());
                            }
                            finally
                            {
                                lock (taskLock)
                                {
                                    // The field is cleared only if it still holds this task, so a
                                    // value stored by other code in the meantime is not wiped out.
                                    if (currentProcessingTask == r)
                                        currentProcessingTask = null; //No task currently processing
                                }
                            }
                            stopWatch.Stop();
                            if (r != null)
                            {
                                // Milliseconds are turned into seconds for the log. For example,
                                // 1534 ms becomes 1.534 and is printed as "1.53".
                                double timeConsume = stopWatch.ElapsedMilliseconds / 1000.0;
                                // Status checks go from most to least specific. A task that is
                                // still running, after a timeout or after Wait was cancelled by
                                // the token, is none of these and is logged as ended by timeout.
                                if (r.IsCanceled)
                                {
                                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "ProcessQueue(): Task is cancelled. Task type {0}. Time consumed {1} secs", t.type.ToString(), timeConsume.ToString("0.00", CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    if (r.IsFaulted)
                                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "ProcessQueue(): Task terminated by exception. Task type {0}. Time consumed {1} secs", t.type.ToString(), timeConsume.ToString("0.00", CultureInfo.InvariantCulture));
                                    else if (r.IsCompleted)
                                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.INFO_LEVEL, "ProcessQueue(): Task completed. Task type {0}. Time consumed {1} secs", t.type.ToString(), timeConsume.ToString("0.00", CultureInfo.InvariantCulture));
                                    else
                                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "ProcessQueue(): Task ended by timeout. Task type {0}. Time consumed {1} secs", t.type.ToString(), timeConsume.ToString("0.00", CultureInfo.InvariantCulture));
                                }
                            }
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.WARNING_LEVEL, "ProcessQueue(): Task is cancelled. Task type {0}.", t.type.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An unexpected exception ends the loop early; the flag is still cleared below,
                // and the restart check below can start draining again.
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR_LEVEL, "ProcessQueue(): Exception ocurred. Exception info: <{0}>", e.ToString());
            }

            lock (taskLock)
            {
                processingTask = false;
            }

            // A task enqueued after the loop saw an empty queue, but before the flag was cleared,
            // was skipped by AddTaskImpl, so it is drained here.
            if (!stopping && !queueTaskAsync.IsEmpty && (tokenSource != null && !tokenSource.IsCancellationRequested))
            {
                // The restart is a recursive call on the same thread, so each restart adds a stack
                // frame until the queue stays empty.
                ProcessQueue();
            }

            Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG_LEVEL, "ProcessQueue(): Exit");
            return;
        }

        #region IUAService
        /// <summary>
        /// Shows state 3 right away unless a connection is already in progress, then queues the
        /// real work. A waiting Activate is replaced by this one, but a waiting Deactivate is not,
        /// because the two types differ. GetSafeToken runs when the task executes, not when it is
        /// queued.
        /// </summary>
        public void Activate(INDKListener pListener, object vOptions)
        {
            // Recreates the NDK proxy if it is not initialized, because the queued work and the
            // listener notifications use ndk.
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (!vpnConnecting)
            {
                _connectionService_VpnStateChanged(3);
            }

            AddTask(async (ConcurrentQueue<INDKListener> listeners, object lParams) =>
            {
                await ActivateAsync(GetSafeToken(), listeners, lParams, true);
            }, pListener, vOptions, TaskType.Activate);
        }

        /// <summary>
        /// Mirror of Activate: shows state 1 right away unless a disconnect is already in progress,
        /// then queues the Deactivate work. That work replaces a waiting Deactivate but leaves a
        /// waiting Activate in place.
        /// </summary>
        public void Deactivate(INDKListener pListener, object vOptions)
        {
            if (!ndk.Initialized)
            {
                ndk = NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            }

            if (!vpnDisconnecting)
            {
                _connectionService_VpnStateChanged(1);
            }

            AddTask(async (ConcurrentQueue<INDKListener> listener, object _params) =>
            {
                await DeactivateAsync(GetSafeToken(), listener, _params, true);
            }, pListener, vOptions, TaskType.Deactivate);
        }
        #endregion
    }
}
