/*
 * Fetches the current user through HydraSdk.GetCurrentUser for the VPN manager, and declares two
 * internal enums: one for call outcomes and one for kinds of task.
 */
using Hydra.Sdk.Windows;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using BridaRex.Utils;
using CallaVel.Utils;
using System;
using System.Threading.Tasks;
using Hydra.Sdk.Backend;
using Hydra.Sdk.Backend.Misc;
using NdkCoreApiLib;
using Hydra.Sdk.Backend.Response;
using Hydra.Sdk.Common;

namespace CallaVel.COM.Classes
{
    public partial class VPNManager : IVPNManager, IUAService
    {
        private async Task<GetCurrentUserResponse> GetCurrentUserAsync(object _params)
        {
            var response = await HydraSdk.GetCurrentUser();
            return response;
        }
 
        /// <summary>
        /// Does the same as GetCurrentUserAsync: awaits the same SDK call and returns its response
        /// unchanged.
        /// </summary>
        private async Task<GetCurrentUserResponse> GetCurrentUserInfoAsync(object _params)
        {
            var response = await HydraSdk.GetCurrentUser();
            return response;
        }
    }

    /// <summary>
    /// The uint backing type lets Unknown take 0xFFFFFFFF (4294967295), which an int-backed enum
    /// could not hold.
    /// </summary>
    internal enum STSCallStatus : uint
    {
        OK = 0,
        Banned = 1,
        TokenErrors = 2,
        Unknown = 0xFFFFFFFF
    };

    internal enum TaskType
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
