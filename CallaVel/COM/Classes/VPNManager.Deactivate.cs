/*
 * Tears down the VPN connection for VPNManager and reports the outcome. DeactivateAsync decides
 * whether work is needed from the VPNActivated flag plus live checks of the Windows service and
 * the TAP adapter. It then asks the Hydra SDK to stop, clears the VPN_ON setting, stops the
 * service, kills processes left under the recorded service PID, and cycles the adapter. The
 * vpnConnecting and vpnDisconnecting flags and the published VPN state change together along that
 * path, and a finally block publishes a neutral state when it is cut short. The adapter helpers
 * find their adapter by the device instance id that GetAdapterInstanceId reads from the registry,
 * then query WMI Win32_NetworkAdapter.
 */
using System;
using System.Windows;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using NdkCoreApiLib;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using BridaRex.Utils;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.ServiceProcess;
using System.Net.NetworkInformation;
using System.Management;
using Microsoft.Win32;
using System.Threading;
using CallaVel.Utils;
using Hydra.Sdk.Windows;
using Hydra.Sdk.Info;
using System.Security.Cryptography;
using Hydra.Sdk.Common;
using NDKUtils;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// Runs the whole deactivation and returns a ResultOperations holding a result code and
        /// text. Errors are caught and written into that result rather than thrown. The listeners
        /// in qListener are notified with the same result on every path, including cancellation.
        /// The async flag is passed unchanged to SDKHydraCall.
        /// </summary>
        private async Task<ResultOperations> DeactivateAsync(CancellationToken token, ConcurrentQueue<INDKListener> qListener, object vOptions, bool async = true)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, BridaRex.Utils.Logger.LogLevel.LTRACE, "DeactivateAsync() Enter");
            ResultOperations res = new ResultOperations();

            // Names the caller in the tracking action sent at the end. It comes from the
            // OPT_SOURCENAME option when vOptions is an INDKStringMap; otherwise the unknown
            // placeholder is used.
            string sourceName = "";
            if (vOptions != null)
            {
                INDKStringMap mapOptions = vOptions as INDKStringMap;
                if (mapOptions != null)
                {
                    // The return code of the wrapped read is not checked. If the read leaves
                    // sourceName null or empty, the default set below applies.
                    COMUtils.CallMethod(() =>
                    {
                        sourceName = mapOptions.GetElement(ActionHandler.OPT_SOURCENAME) as string;
                    }, false);
                }
            }
            if (string.IsNullOrEmpty(sourceName))
            {
                sourceName = ActionHandler.VALUE_OPT_SOURCENAME_UNKNOWN;
            }
            // Cancellation is checked only here, before any teardown. A cancelled call skips all
            // VPN work but still reaches the listener notification and the tracking event below.
            if (token.IsCancellationRequested)
            {
                res.Result = (UInt32)Results.API_CANCELLED;
                res.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    // Teardown runs if the manager believes the VPN is on, or if the service or
                    // TAP adapter still looks alive. IsStopHydraServiceStopped returns false when
                    // the service cannot be queried, so that case also leads into the full
                    // teardown.
                    if (VPNActivated || !IsStopHydraServiceStopped() || !IsTapDriverStopped())
                    {

                        // The stop request is made only while the result still reads success. A
                        // failure here changes res, which also skips the cleanup block further
                        // down.
                        if (res.Result == (UInt32)Results.API_SUCCESS)
                        {
                            // Setting vpnDisconnecting before the stop call lets the finally block
                            // tell whether the sequence finished. Only the success path clears it
                            // at the end.
                            vpnDisconnecting = true;
                            _connectionService_VpnStateChanged(ActionHandler.IHYDRA_CS_VPNSTATE_CONNECTING);

                            try
                            {
                                // SDKHydraCall receives the manager's own tokenSource token, not
                                // the token parameter. The parameter token is consulted only
                                // afterwards, to classify a false result as a cancellation.
                                bool OK = await SDKHydraCall<bool, object>(async (arg) =>
                                {
                                    await HydraSdk.StopVpn();
                                    return true;
                                }, "StopVpn", tokenSource.Token, null, async);

                                // A false result while the caller's token is cancelled becomes
                                // API_CANCELLED, which skips the rest of the teardown. A false
                                // result without cancellation only drops the SDK reference and
                                // leaves res at success, so service and adapter cleanup still run.
                                if (!OK && token.IsCancellationRequested)
                                {
                                    res.Result = (UInt32)Results.API_CANCELLED;
                                    res.ExtendedResult = "Task is cancelled by token source";
                                }
                                else if (!OK)
                                {
                                    HydraSdk = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                res.Result = (UInt32)Results.API_ERROR_EXCEPTION;
                                res.ExtendedResult = ex.ToString();
                            }
                        }

                        // Cleanup runs only when the stop step left the result at success, whether
                        // the SDK stopped cleanly or its reference was just dropped.
                        if (res.Result == (UInt32)Results.API_SUCCESS)
                        {
                            // VPN_ON is cleared in the PSCCGUIUtils configuration object before
                            // the service is stopped. If that object is not available, this step
                            // is skipped without affecting the result.
                            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;
                            if (configObj != null)
                            {
                                COMUtils.CallMethod(() =>
                                {
                                    configObj.SetConfigValue((UInt32)ConfigurationKeys.VPN_ON, false);
                                }, false);
                            }

                            // kill starts true, so if GetProcessById throws (for example, because
                            // no process has that id any more) the kill-by-PID below still runs.
                            // It becomes false only when a live process with that id has a name
                            // that does not contain the service's process name, so an unrelated
                            // process that reused the id is left alone.
                            bool kill = true;
                            // Check that the pid doesn't belong to a new process
                            try
                            {
                                Process hydraServiceProcess = Process.GetProcessById((Int32)hydraServiceProcessId);
                                if (hydraServiceProcess != null)
                                {
                                    // Check it is hydra service
                                    kill = hydraServiceProcess.ProcessName.Contains("Hydra.Sdk.Windows.Service");
                                }
                            }
                            catch { }

                            // Stops the service before the kill so any child processes the service
                            // spawns while shutting down are caught by the kill below.
                            StopHydraService();

                            if (kill)
                            {
                                // Kill service hydra childs process
                                // This must be done after stop hydra service
                                // When stopping hydra service some child process coul be created like g2vpnclient.exe
                                // This must prevent client hanging when vpn is disabled
                                // Some timeouts are used to wait for hydra service and their child process completly stopped
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, BridaRex.Utils.Logger.LogLevel.LINFO, "DeactivateAsync(): try kill hydra service child process. Process hydra service id: {0}", hydraServiceProcessId);
                                // Kills the process tree rooted at the recorded PID and returns
                                // how many processes were killed.
                                uint cpCount = BridaRex.Utils.ProcessUtils.KillProcessAndChildren(hydraServiceProcessId);
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, BridaRex.Utils.Logger.LogLevel.LINFO, "DeactivateAsync(): Number of hydra service child process killed: {0}", cpCount);
                                // The two-second pause happens only if something was killed. For
                                // example, a count of 0 continues at once, while a count of 2
                                // waits 2000 ms before the adapter is touched.
                                if (cpCount != 0)
                                {
                                    await Task.Delay(2000);
                                }
                            }

                            // The PID is cleared even when kill was false, so a later deactivation
                            // never targets this id again.
                            hydraServiceProcessId = 0;

                            // The adapter is cycled only after the service and its processes are
                            // gone. Both flags are then cleared before DISCONNECTED is published,
                            // which stops the finally block from publishing the neutral state as
                            // well.
                            StopTapDriver();
                            vpnDisconnecting = false;
                            vpnConnecting = false;
                            _connectionService_VpnStateChanged(ActionHandler.IHYDRA_CS_VPNSTATE_DISCONNECTED);
                        }
                    }
                    else
                    {
                        // Nothing is running, so the only work left is to reset the flags and
                        // publish DISCONNECTED.
                        vpnDisconnecting = false;
                        vpnConnecting = false;
                        _connectionService_VpnStateChanged(ActionHandler.IHYDRA_CS_VPNSTATE_DISCONNECTED);
                    }
                }
                catch (Exception ex)
                {
                    res.Result = (UInt32)Results.API_ERROR_EXCEPTION;
                    res.ExtendedResult = ex.ToString();
                }
                finally
                {
                    // vpnDisconnecting is still true only if the sequence left early, through a
                    // cancelled or failed stop or an exception. In that case the neutral state is
                    // published instead of DISCONNECTED.
                    if (vpnDisconnecting)
                    {
                        vpnDisconnecting = false;
                        _connectionService_VpnStateChanged(ActionHandler.IHYDRA_CS_VPNSTATE_NOT_CONNECTING_NOT_DISCONNECTING);
                    }
                }
            }

            // Send result to listeners
            if (qListener != null && qListener.Count > 0)
            {
                // A single event carrying the result code and extended text is built once and
                // shared by every queued listener. If either NDK object cannot be created, no
                // listener is notified and no error is logged.
                INDKEvent evt = ndk.getObject(NDKUtils.ObjectNames.NDK_EVENT) as INDKEvent;
                INDKStringMap mapResult = ndk.getObject(NDKUtils.ObjectNames.NDK_STRINGMAP) as INDKStringMap;
                if (evt != null && mapResult != null)
                {
                    int hr = COMUtils.CallMethod(() =>
                    {
                        mapResult.SetElement(ActionHandler.OPT_RESULT, res.Result);
                        mapResult.SetElement(ActionHandler.OPT_EXTENDEDRESULT, res.ExtendedResult);
                        evt.SetEventData(mapResult);
                    }, false);
                    // If filling the event fails, no listener is notified and the HRESULT is
                    // logged in hex.
                    if (COMUtils.SUCCEEDED(hr))
                    {
                        foreach (INDKListener listener in qListener)
                        {
                            // Each listener is notified on its own wrapped call, so one listener's
                            // failure is logged and does not stop the rest.
                            hr = COMUtils.CallMethod(() =>
                            {
                                listener.Notify(evt);
                            }, false);
                            if (COMUtils.SUCCEEDED(hr))
                            {
                                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, BridaRex.Utils.Logger.LogLevel.LINFO, "DeactivateAsync(): Sended result to listener");
                            }
                            else
                            {
                                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, BridaRex.Utils.Logger.LogLevel.LERROR, "DeactivateAsync(): Error result to listener. HRESULT {0:x}", hr);
                            }
                        }
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, BridaRex.Utils.Logger.LogLevel.LERROR, "DeactivateAsync(): Error result to listener. HRESULT {0:x}", hr);
                    }
                }
            }
            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, BridaRex.Utils.Logger.LogLevel.LINFO, "DeactivateAsync() Result: {0} Extended Result: <{1}>", res.Result, res.ExtendedResult);

            string _ExternalToolsProperty = "";
            // The product property is read through DoActionOnPrincipalDispatchter. The lambda
            // writes into the local, which is then read right after the call.
            DoActionOnPrincipalDispatchter(() =>
            {
                _ExternalToolsProperty = (GlobalDataModel.Instance.ProductInfoData.ProductProperties)[BridaRex.Utils.ProductProperties.EXTERNALTOOLSPROPERTY] as string;
            });
            // The action is built from the deactivate constant, "_FROM_" and the upper-cased
            // source name. For example, a source name of "tray" gives the constant followed by
            // "_FROM_TRAY". The label is the name of the result code cast to VPNReturnCodes.
            GoogleTracker.trackEvent(_ExternalToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_DEACTIVATE + "_FROM_" + sourceName.ToUpper() ,((VPNReturnCodes)res.Result).ToString());

            return res;
        }

        /// <summary>
        /// Called after the SDK stop, so a service that is still running at this point is reported
        /// to the tracker as an error before it is forced down. It returns nothing, and failures
        /// are only logged.
        /// </summary>
        private void StopHydraService()
        {
            try
            {
                using (ServiceController sCont = new ServiceController(SERVICE_VPN_NAME))
                {
                    Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopHydraService()  VPN Service status: {0}", sCont.Status);
                    // A service that is already stopped is left untouched and no tracking event is
                    // sent.
                    if (sCont.Status != ServiceControllerStatus.Stopped)
                    {
                        string _ExternalToolsProperty = "";
                        DoActionOnPrincipalDispatchter(() =>
                        {
                            _ExternalToolsProperty = (GlobalDataModel.Instance.ProductInfoData.ProductProperties)[BridaRex.Utils.ProductProperties.EXTERNALTOOLSPROPERTY] as string;
                        });
                        GoogleTracker.trackEvent(_ExternalToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_ERRORS, "ERROR_STOPPING_VPN_SERVICE_STILL_ALIVE");

                        sCont.Stop();
                        // WaitForStatus throws System.ServiceProcess.TimeoutException if the
                        // service is not stopped within STOP_HYDRA_TIMEOUT seconds. That
                        // exception, like a missing service, ends up in the catch below, so
                        // DeactivateAsync carries on either way.
                        sCont.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds((Double)VPNTimeOuts.STOP_HYDRA_TIMEOUT));
                        Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "Set StopHydraService --> service hydra status after stopping hydra service. {0}", sCont.Status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "StopHydraService()  Error getting VPN Service status. Exception <{0}>", ex.ToString());
            }
        }

        /// <summary>
        /// Returns true only when the service can be queried and reports Stopped. If the query
        /// throws, for example because the service does not exist, it returns false.
        /// </summary>
        private bool IsStopHydraServiceStopped()
        {
            bool ret = false;

            try
            {
                using (ServiceController sCont = new ServiceController(SERVICE_VPN_NAME))
                {
                    Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopHydraService()  VPN Service status: {0}", sCont.Status);
                    ret = (sCont.Status == ServiceControllerStatus.Stopped);
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "isStopHydraServiceStopped()  Error getting VPN Service status. Exception <{0}>", ex.ToString());
            }

            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "isStopHydraServiceStopped(): Exit with '{0}'", ret.ToString());

            return ret;
        }

        /// <summary>
        /// Returns false only when the adapter matching the registry instance id, with the TAP
        /// service name, has any connection status other than disconnected. A missing instance id,
        /// no matching adapter, a disconnected adapter or an outer exception all return true.
        /// </summary>
        private bool IsTapDriverStopped()
        {
            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "IsTapDriverStopped():  Enter");
            try
            {
                string initAdapterInstanceId = GetAdapterInstanceId();
                if (!string.IsNullOrWhiteSpace(initAdapterInstanceId))
                {

                    // All three adapter helpers run this same WMI query and skip adapters whose
                    // Manufacturer is Microsoft.
                    using (ManagementObjectSearcher ms = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_NetworkAdapter WHERE Manufacturer <> 'Microsoft'")))
                    {
                        ManagementObjectCollection pNetworkAdapters = ms.Get();
                        foreach (ManagementObject pNetWorkAdapter in pNetworkAdapters)
                        {
                            // An exception while reading one adapter is logged and the loop moves
                            // to the next adapter. This includes a null service name reaching
                            // ToLower.
                            try
                            {
                                String pnpDeviceId = pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.PNPDEVICEID] as String;
                                String pnpServiceName = pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.SERVICENAME] as String;

                                // A match needs both the PnP device id equal to the registry
                                // instance id and the adapter's service name, lowered, equal to
                                // SERVICE_TAP_NAME.
                                if (!string.IsNullOrWhiteSpace(pnpDeviceId)
                                    && pnpDeviceId == initAdapterInstanceId
                                    && pnpServiceName.ToLower() == SERVICE_TAP_NAME)
                                {
                                    UInt16 connStatus = Convert.ToUInt16(pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.CONNECTIONSTATUS]);
                                    Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "IsTapDriverStopped():  Net connection status of {0}: {1}", initAdapterInstanceId, connStatus);
                                    if (connStatus == (UInt16)ManagementNetConnectionStatus.STATUS_DISCONNECTED)
                                    {
                                        // The loop stops at the first matching adapter, so a
                                        // disconnected match returns true below.
                                        break;
                                    }
                                    else
                                    {
                                        Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "IsTapDriverStopped():  Exit with false");
                                        return false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "IsTapDriverStopped():  Error on management processing data. Exception info: {0}", ex.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "IsTapDriverStopped():  Exception ocurred. Exception info: <{0}>", ex.ToString());
            }
            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "IsTapDriverStopped():  Exit with true");
            return true;
        }

        /// <summary>
        /// Finds the same matching adapter and handles it by its connection status. A connecting
        /// adapter is re-enabled. Any status other than connecting or disconnected is reported to
        /// the tracker and the adapter is disabled, then enabled again. A disconnected adapter is
        /// left as it is. Errors are logged and never thrown.
        /// </summary>
        private void StopTapDriver()
        {
            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "StopTapDriver():  Enter");
            try
            {
                string initAdapterInstanceId = GetAdapterInstanceId();
                if (!string.IsNullOrWhiteSpace(initAdapterInstanceId))
                {

                    using (ManagementObjectSearcher ms = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_NetworkAdapter WHERE Manufacturer <> 'Microsoft'")))
                    {
                        ManagementObjectCollection pNetworkAdapters = ms.Get();
                        foreach (ManagementObject pNetWorkAdapter in pNetworkAdapters)
                        {
                            try
                            {
                                String pnpDeviceId = pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.PNPDEVICEID] as String;
                                String pnpServiceName = pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.SERVICENAME] as String;

                                if (!string.IsNullOrWhiteSpace(pnpDeviceId)
                                    && pnpDeviceId == initAdapterInstanceId
                                    && pnpServiceName.ToLower() == SERVICE_TAP_NAME)
                                {
                                    UInt16 connStatus = Convert.ToUInt16(pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.CONNECTIONSTATUS]);
                                    Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopTapDriver():  Net connection status of {0}: {1}", initAdapterInstanceId, connStatus);
                                    // The break statements inside this switch only leave the
                                    // switch. The loop itself ends at the break after the
                                    // connecting check.
                                    switch (connStatus)
                                    {
                                        case (UInt16)ManagementNetConnectionStatus.STATUS_CONNECTING:
                                        case (UInt16)ManagementNetConnectionStatus.STATUS_DISCONNECTED:
                                        {
                                            break;
                                        }
                                        default:
                                        {
                                            try
                                            {
                                                string _ExternalToolsProperty = "";
                                                DoActionOnPrincipalDispatchter(() =>
                                                {
                                                    _ExternalToolsProperty = (GlobalDataModel.Instance.ProductInfoData.ProductProperties)[BridaRex.Utils.ProductProperties.EXTERNALTOOLSPROPERTY] as string;
                                                });
                                                GoogleTracker.trackEvent(_ExternalToolsProperty, GoogleTracker.EVENT_CATEGORY_VPN, GoogleTracker.EVENT_ACTIONS_EVENT_CATEGORY_VPN_ERRORS, "ERROR_STOPPING_VPN_DRIVER_STILL_ALIVE");
                                                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopTapDriver():  Disabling tap driver");
                                                // Enable is tried only after Disable returns
                                                // success, so a failed Disable leaves the adapter in
                                                // whatever state Disable left it.
                                                UInt32 resCode = Convert.ToUInt32(pNetWorkAdapter.InvokeMethod(BridaRex.Utils.Consts.ManagementObjectMethods.DISABLE, null));
                                                if (resCode == (UInt32)ManagementCallResult.Success)
                                                {
                                                    Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopTapDriver():  Enabling tap driver");
                                                    resCode = Convert.ToUInt32(pNetWorkAdapter.InvokeMethod(BridaRex.Utils.Consts.ManagementObjectMethods.ENABLE, null));
                                                    if (resCode != (UInt32)ManagementCallResult.Success)
                                                    {
                                                        Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopTapDriver():  Error enabling network interface. Result <{0}>", resCode);
                                                    }
                                                }
                                                else
                                                {
                                                    Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopTapDriver():  Error disabling network interface. Result <{0}>", resCode);
                                                }
                                            }
                                            catch(Exception ex)
                                            {
                                                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "StopTapDriver():  Error doing management operation. Exception info: {0}", ex.ToString());
                                            }
                                            break;
                                        }
                                    }
                                    // This step runs after the switch, which skipped the
                                    // connecting status, so a connecting adapter only gets an
                                    // Enable call.
                                    if (connStatus == (UInt16)ManagementNetConnectionStatus.STATUS_CONNECTING)
                                    {
                                        UInt32 resCode = Convert.ToUInt32(pNetWorkAdapter.InvokeMethod(BridaRex.Utils.Consts.ManagementObjectMethods.ENABLE, null));
                                        if (resCode != (UInt32)ManagementCallResult.Success)
                                        {
                                            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "StopTapDriver():  Error enabling network interface. Result <{0}>", resCode);
                                        }
                                    }
                                    // Only the first matching adapter is handled; the rest of the
                                    // collection is not examined.
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "StopTapDriver():  Error on management processing data. Exception info: {0}", ex.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "StopTapDriver():  Exception ocurred. Exception info: <{0}>", ex.ToString());
            }

            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "StopTapDriver():  Exit");
        }

        /// <summary>
        /// Returns false only when the matching adapter is connecting and its Enable call does not
        /// return success. Any other status, no match, a missing instance id or an exception all
        /// leave the result true.
        /// </summary>
        private bool EnableTapDriver()
        {
            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "EnableTapDriver():  Enter");
            bool bRet = true;
            try
            {
                string initAdapterInstanceId = GetAdapterInstanceId();
                if (!string.IsNullOrWhiteSpace(initAdapterInstanceId))
                {

                    using (ManagementObjectSearcher ms = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_NetworkAdapter WHERE Manufacturer <> 'Microsoft'")))
                    {
                        ManagementObjectCollection pNetworkAdapters = ms.Get();
                        foreach (ManagementObject pNetWorkAdapter in pNetworkAdapters)
                        {
                            try
                            {
                                String pnpDeviceId = pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.PNPDEVICEID] as String;
                                String pnpServiceName = pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.SERVICENAME] as String;

                                if (!string.IsNullOrWhiteSpace(pnpDeviceId)
                                    && pnpDeviceId == initAdapterInstanceId
                                    && pnpServiceName.ToLower() == SERVICE_TAP_NAME)
                                {
                                    UInt16 connStatus = Convert.ToUInt16(pNetWorkAdapter[BridaRex.Utils.Consts.ManagementObjectAttributes.CONNECTIONSTATUS]);
                                    Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "EnableTapDriver():  Net connection status of {0}: {1}", initAdapterInstanceId, connStatus);
                                    // Only the connecting status triggers Enable. The loop stops
                                    // at the first matching adapter whatever its status.
                                    if (connStatus == (UInt16)ManagementNetConnectionStatus.STATUS_CONNECTING)
                                    {
                                        UInt32 resCode = Convert.ToUInt32(pNetWorkAdapter.InvokeMethod(BridaRex.Utils.Consts.ManagementObjectMethods.ENABLE, null));
                                        bRet = (resCode == (UInt32)ManagementCallResult.Success);
                                        Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LINFO, "EnableTapDriver():  Enable method calling result <{0}>", resCode);
                                    }
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "EnableTapDriver():  Error on management processing data. Exception info: {0}", ex.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LERROR, "EnableTapDriver():  Exception ocurred. Exception info: <{0}>", ex.ToString());
            }

            Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "EnableTapDriver():  Exit with {0}", bRet);
            return bRet;
        }
        /// <summary>
        /// The registry path depends on whether the OS is 64-bit. Returns an empty string when the
        /// key cannot be opened, and null when the value is missing or not a string. Callers test
        /// the result with IsNullOrWhiteSpace, so both cases mean no adapter is known.
        /// </summary>
        private string GetAdapterInstanceId()
        {
            Microsoft.Win32.RegistryKey key = null;
            string sAdapterInstanceId = "";
            if (Environment.Is64BitOperatingSystem)
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.UninstalationPath64);
            }
            else
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeys.UninstalationPath32);
            }

            if (key != null)
            {
                sAdapterInstanceId = key.GetValue(RegistryKeys.VpnDeviceInstanceId) as string;
                key.Close();
            }

            if (sAdapterInstanceId != null)
            {
                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "GetAdapterInstanceId():  Exit with {0}", sAdapterInstanceId);
            }
            else
            {
                Logger.GetLogger().TraceMessage(BridaRex.Utils.AreasConstants.VPN_CLIENT_AREA, Logger.LogLevel.LTRACE, "GetAdapterInstanceId():  Exit with NULL");
            }
            return sAdapterInstanceId;
        }
    }
}
