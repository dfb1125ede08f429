/*
 * Keeps the SDK kill switch consistent with whether the VPN is on and whether the kill switch
 * setting is turned on, and passes login requests through to the SDK. Every SDK call goes through
 * SDKUnifiedCall with an operation name and the token from GetSafeToken. The kill switch update
 * first reads the current switch state and then enables it, disables it or does nothing. It
 * records in RequireUpdatekillSwitchStatus whether another attempt is still needed. A lock on
 * syncReqUpdateKillSwitchStatus keeps two updates from running at the same time.
 */
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using PSUAConsole.UALogUploader.VPN;
using BridaRex.Utils;
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Threading.Tasks;
using UnifiedSDK;
using UnifiedSDK.Core;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.RPC.SDKControl;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Core.Shared.Model.MenuServices;
using UnifiedSDK.Core.SDKLogger;
using UnifiedSDK.Core.SDKNetwork;
using UnifiedSDK.Core.SDKNetwork.CORSConfig.Model.Enums;
using UnifiedSDK.Core.SDKNetwork.PSTun2Socks.Model.Enums;
using UnifiedSDK.Core.Service.Auth.Model.Request;



namespace VELROBEX
{
    /// <summary>
    /// interface implementation of COM class VPNManager
    /// </summary>
    public partial class VPNManager : IVPNManager, IUAService
    {

        /// <summary>
        /// Runs synchronously from start to finish, because the body contains no await and the lock
        /// cannot enclose one. Callers therefore get an already-completed task.
        /// </summary>
        private async Task UpdateKillSwitchStatus()
        {
            lock (syncReqUpdateKillSwitchStatus)
            {
                try
                {
                    MethodResponse response = null;

                    var ks = SDKUnifiedCall<bool, Object>(GetKillSwitchStateInternal, "KillSwitchStatus", GetSafeToken());
                    // If the token is cancelled during this wait, Wait throws
                    // OperationCanceledException. The catch block below then sets the retry flag.
                    ks?.Wait(GetSafeToken());

                    if (tokenSource.IsCancellationRequested)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "UpdateKillSwitchStatus(): Operation cancelled.");
                        return;
                    }

                    bool killSwitchStatus = (bool)ks?.Result;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "UpdateKillSwitchStatus(): KillSwitch status {0}", killSwitchStatus ? "Enabled" : "Disabled");

                    // Enable the switch only when the VPN is on, the setting asks for the switch
                    // and the switch is currently off. For example, VPN on, setting on and status
                    // off leads to the enable call.
                    if (VPNEnabled && killSwithEnabled && !killSwitchStatus)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "UpdateKillSwitchStatus(): Enabling KillSwitch");
                        var ke = SDKUnifiedCall<MethodResponse, Object>(EnableKillSwitchInternal, "KillSwitchEnable", GetSafeToken());
                        ke.Wait(GetSafeToken());
                        response = ke?.Result;
                    }
                    else if ((!VPNEnabled || (!killSwithEnabled && killSwitchStatus)))
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.DEBUG, "UpdateKillSwitchStatus(): Disabling KillSwitch");
                        var kd = SDKUnifiedCall<MethodResponse, Object>(DisableKillSwitchInternal, "KillSwitchDisable", GetSafeToken());
                        kd.Wait(GetSafeToken());
                        response = kd?.Result;
                    }
                    else
                    {
                        // Nothing needs to change, so no retry is requested.
                        RequireUpdatekillSwitchStatus = false;
                        return;
                    }
                    if (response != null)
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "UpdateKillSwitchStatus() : Result of applying kill switch action. Error <{0}>, Message:  {1}", response.Result.ToString(), response.Message);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "UpdateKillSwitchStatus() : Result NULL");
                    }

                    // if response is NULL, probably a connection change is in progress, anyway we assume that the action hasn't been completed succesfully.
                    RequireUpdatekillSwitchStatus = !(response != null && response.Result == UnifiedSDK.Core.Model.Enums.ResponseResult.SUCCESS);

                }
                catch (Exception e)
                {
                    // Any failure, including cancellation during a wait, marks the update as still
                    // pending.
                    RequireUpdatekillSwitchStatus = true;
                    Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.ERROR, "UpdateKillSwitchStatus() : Exception:  {0}", e.ToString());
                }
            }
        }

        public async Task<UnifiedSDK.Core.RPC.Vpn.LoginResponse> Login(UnifiedSDK.Core.RPC.Vpn.LoginRequest loginRequest)
        {
            // The lambda ignores its parameter and uses the captured loginRequest.
            // ConfigureAwait(false) lets the continuation after the SDK call run on any thread.
            return await SDKUnifiedCall<UnifiedSDK.Core.RPC.Vpn.LoginResponse, UnifiedSDK.Core.RPC.Vpn.LoginRequest>
                (async (_vpnParams) => await UnifiedSdkObject.LoginAsync(loginRequest).ConfigureAwait(false), "Login", GetSafeToken(), loginRequest);
        }
    }

    /// <summary>
    /// The values follow declaration order, from Activate at 0 to Custom at 8, so reordering the
    /// members changes their numeric values.
    /// </summary>
    enum TaskType
    {
        Activate,
        Deactivate,
        GetTraffic,
        GetCountries,
        HasUnlimited,
        LoginIsRequired,
        RefreshBannedStatus,
        InternetConnection,
        Custom
    };
}
