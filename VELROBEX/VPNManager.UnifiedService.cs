/*
 * Keeps the VPN backend Windows service running and wraps the SDK's connection-state and
 * kill-switch calls. A WMI event handler queues work through AddTask. When the service reports
 * Running, the handler drops the cached SDK object so the next call reconnects. When it reports
 * Stopped, the handler tries to restart it, counting attempts in attemtpsToRetryToStartService
 * within a window that starts at timeStartedUnifiedService. Before each start, leftover processes
 * running from the service's directory are killed; that directory is found through WMI once and
 * cached in pathUnifiedService.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using PSUAApiLib;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.RPC;
using Client = UnifiedSDK.SDK;
using static System.Net.Mime.MediaTypeNames;
using UnifiedSDK.Core.RPC.Vpn;
using System.Net.Http;
using BridaRex.Utils;
using System.IO;
using PSUAConsole.Common.Environment;
using System.Security.Authentication;
using System.Net.Http.Headers;
using UnifiedSDK.Core.Errors;
using System.Diagnostics;
using System.Management;
using UnifiedSDK.Core.Model.Database.Vpn;
using System.ServiceProcess;
using UnifiedSDK.Core.Model.Database;
using ServiceController = System.ServiceProcess.ServiceController;
using Newtonsoft.Json;

namespace VELROBEX
{
    public partial class VPNManager : PSCCGUIUtilsLib.IVPNManager, IUAService
    {
        private void WatcherUnifiedSdk_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // The event args are passed to AddTask as the task parameter and read back as _params,
            // so the WMI callback only queues the work.
            AddTask(async (ConcurrentQueue<NdkCoreApiLib.INDKListener> listeners, object _params) =>
            {
                try
                {
                    EventArrivedEventArgs evt = _params as EventArrivedEventArgs;
                    // TargetInstance holds the service object in its changed form. A missing State
                    // gives null, which matches neither branch, so nothing happens.
                    string state = ((ManagementBaseObject)evt.NewEvent["TargetInstance"])["State"]?.ToString();
                    if (state == "Running")
                    {
                        UnifiedSdkObject = null; // Force a reconnection to the pipe
                        // The attempt counter resets only when Running arrives at least 120 s
                        // after the window start. For example, with the window starting at 0 s, a
                        // Running event at 50 s keeps the count, while one at 130 s zeroes it and
                        // moves the window start to 130 s.
                        if ((DateTime.UtcNow - timeStartedUnifiedService).TotalSeconds >= 120)
                        {
                            timeStartedUnifiedService = DateTime.UtcNow;
                            attemtpsToRetryToStartService = 0;
                        }
                    }
                    else if (state == "Stopped" && attemtpsToRetryToStartService != 4)
                    {
                        // The counter grows by one per start in StartUnifiedServiceIfStopped, so
                        // once it reaches 4 within a window, further Stopped events no longer
                        // restart the service.
                        await StartUnifiedServiceIfStopped();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed so that a queued task never throws.
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA",
                                Logger.LogLevel.ERROR, "WatcherUnifiedSdk_EventArrived() : Exception:  {0}",
                                ex.ToString());
                }
            }, null, e, TaskType.Custom);
        }

        /// <summary>
        /// Unsubscribing the handler stops further events from queuing work. Because the field is
        /// set to null afterwards, a second call does nothing.
        /// </summary>
        private void StopMonitoringService()
        {
            try
            {
                watcherUnifiedSdk?.Stop();
                if (watcherUnifiedSdk != null)
                    watcherUnifiedSdk.EventArrived -= WatcherUnifiedSdk_EventArrived;
                watcherUnifiedSdk = null;
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA",
                               Logger.LogLevel.ERROR, "StopMonitoringService() : Exception:  {0}",
                               ex.ToString());
            }
        }

        /// <summary>
        /// We need to kill the hydra process in case Windows hasn't terminated it before restarting the service.
        /// </summary>
        private void KillHydraProcessIfExist()
        {
            Process[] pList = null;
            try
            {
                // If the process list cannot be read, nothing is killed and the caller still goes
                // on to start the service.
                pList = Process.GetProcessesByName("hydra");
            }
            catch (Exception ex)
            {
                Console.WriteLine("KillHydraProcessIfExist: Error getting hydra process: " + ex.ToString());
                return;
            }

            foreach (Process p in pList)
            {
                try
                {
                    // Only processes whose executable directory contains the service directory are
                    // killed, and none are killed when the lookup failed. Reading MainModule can
                    // throw for a process this one cannot inspect; the catch skips just that
                    // process.
                    if (GetUnifiedServiceDirectory() != string.Empty && 
                        Path.GetDirectoryName(p.MainModule.FileName).Contains(GetUnifiedServiceDirectory()))
                    {
                        Logger.GetLogger().TraceMessage(
                            "VPN_CLIENT_AREA",
                            Logger.LogLevel.ERROR,
                            $"KillHydraProcessIfExist(): Terminating process PID: {p.Id}, Name: {p.ProcessName}");

                        p.Kill();
                        // Waiting here makes the old process gone before the caller runs
                        // sc.Start().
                        p.WaitForExit();
                    }
                }
                catch (Exception ed)
                {
                    Console.WriteLine("KillHydraProcessIfExist: Error terminating process: " + ed.ToString());
                }
            }
        }


        /// <summary>
        /// Returns the cached directory if there is one; otherwise the first service row with a
        /// non-empty PathName sets the cache.
        /// </summary>
        private string GetUnifiedServiceDirectory()
        {
            if (!string.IsNullOrWhiteSpace(pathUnifiedService))
            {
                return pathUnifiedService;
            }

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    "SELECT PathName FROM Win32_Service WHERE Name = 'Panda VPN Service'"))
                {
                    using (var results = searcher.Get())
                    {
                        foreach (ManagementObject service in results)
                        {
                            string rawPath = service["PathName"]?.ToString();
                            if (!string.IsNullOrWhiteSpace(rawPath))
                            {
                                // Example: a PathName of "C:\Dir\svc.exe" -arg (with the quotes)
                                // becomes C:\Dir\svc.exe after trimming the leading quote and
                                // splitting on quotes, giving the directory C:\Dir.
                                string exePath = rawPath.TrimStart('\"').Split('\"')[0];
                                pathUnifiedService = Path.GetDirectoryName(exePath);
                                return pathUnifiedService;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error al obtener ruta del servicio: " + ex.Message);
            }

            // A failed lookup is not cached, so the next call queries WMI again.
            return string.Empty;
        }

        private async Task StartUnifiedServiceIfStopped()
        {
            try
            {
                ServiceController sc = new ServiceController(UNIFIED_SDK_SERVICE_NAME);
                // A service that is already running or starting is left alone and counts as no
                // attempt.
                if (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.StartPending)
                {
                    KillHydraProcessIfExist();
                    sc.Start();
                    attemtpsToRetryToStartService++;

                    DateTime timeout = DateTime.UtcNow.AddSeconds(30); // max 30 seconds to start the service
                    // Polls once a second until the service reports Running or StartPending, 30 s
                    // pass, or the token is cancelled. A cancelled delay throws and is logged by
                    // the catch below.
                    while (sc.Status != ServiceControllerStatus.Running &&
                        sc.Status != ServiceControllerStatus.StartPending &&
                        !GetSafeToken().IsCancellationRequested)
                    {
                        if (DateTime.UtcNow > timeout)
                            break;
                        await Task.Delay(1000, GetSafeToken());
                        // Status keeps its cached value until Refresh, so without this line the
                        // loop would never see a change.
                        sc.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA",
                               Logger.LogLevel.ERROR, "StartUnifiedServiceIfStopped() : Exception:  {0}",
                               ex.ToString());
            }
        }

        private async Task<UnifiedSDK.Core.RPC.Vpn.GetConnectionStateResponse> GetConnectionStateInternal()
        {
            // The call goes through SDKUnifiedCall with the "ConnectionVPN" tag and the current
            // safe token rather than hitting the SDK object directly.
            return await SDKUnifiedCall<GetConnectionStateResponse, object>(async (_params) =>
            {
                return await UnifiedSdkObject.GetConnectionStateAsync().ConfigureAwait(false);
            }, "ConnectionVPN", GetSafeToken(), null, true, true);
        }

        private async Task<bool> GetKillSwitchStateInternal(object __params)
        {
            // The argument is ignored. The kill-switch calls go straight to the current
            // UnifiedSdkObject, without the wrapper used for the connection state.
            return await UnifiedSdkObject.GetKillSwitchStateAsync().ConfigureAwait(false);
        }

        private async Task<UnifiedSDK.Core.RPC.MethodResponse> EnableKillSwitchInternal(object __params)
        {
            return await UnifiedSdkObject.EnableKillSwitchAsync().ConfigureAwait(false);
        }

        private async Task<UnifiedSDK.Core.RPC.MethodResponse> DisableKillSwitchInternal(object __params)
        {
            return await UnifiedSdkObject.DisableKillSwitchAsync().ConfigureAwait(false);
        }

    }
}
