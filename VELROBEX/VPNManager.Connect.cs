/*
 * Connects the VPN asynchronously and reports the outcome as a ResultOperations value instead of
 * throwing from inside the try block. It first checks the token and waits three seconds. It
 * returns early with success if the shared operation result is not pending and the manager is
 * already connected. Otherwise it fetches locations, starts the VPN through the unified SDK,
 * stores the node's country, city and hostname in shared fields, and sends a success event to each
 * queued listener. A finally block clears the panic flag and, when a UI name is set, pushes status
 * to the listeners and reconnects UI operations, retrying on failure.
 */
namespace VELROBEX
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;

    using NdkCoreApiLib;
    using PSCCGUIUtilsLib;
    using PSUAApiLib;
    using UnifiedSDK.Core.BusinessLogic;
    using UnifiedSDK.Core.Constants;
    using UnifiedSDK.Core.Enums;
    using UnifiedSDK.Core.Interfaces;
    using UnifiedSDK.Core.Model;
    using UnifiedSDK.Core.PF;
    using UnifiedSDK.Core.RPC;
    using UnifiedSDK.Core.RPC.Vpn;

    public partial class VPNManager : IVPNManager, IUAService
    {
        /// <summary>
        /// On success, Result holds ConnectionStatus.Connected for a single-hop node, or
        /// OperationResult.Success when IsTwoHopRequested is set. Cancellation inside the try
        /// becomes UserCancelled carrying the exception's HResult.
        /// </summary>
        public async Task<ResultOperations>
            connectInternalAsync(
              ConcurrentQueue<INDKListener> qListener,
              object vOptions,
              bool reentrancy,
              CancellationToken token)
        {
            async Task<GetCredentialsResponse> PerformGetCredential(object _params)
            {
                return await UnifiedSdkObject.GetCredentialsAsync(
                    _params as GetCredentialsRequest).ConfigureAwait(true);
            }

            // vOptions is converted with as, so anything that is not a StartVpnRequest reaches
            // StartVpnAsync as null.
            async Task<StartVpnResponse> PerformStartVpn(object _params)
            {
                return await UnifiedSdkObject.StartVpnAsync(
                    _params as StartVpnRequest);
            }

            // If the token is already cancelled, the awaited task throws before the try block, so
            // no catch or finally handler runs and the exception reaches the caller.
            await Task.Run(
                () =>
                {
                    token.ThrowIfCancellationRequested();
                }, token);

            // The delay takes no token, so a cancellation during these three seconds is only
            // noticed at the next check inside the try.
            await Task.Delay(TimeSpan.FromSeconds(3));

            try
            {
                // When the shared result is not pending and a connection already exists, the
                // method returns without starting the VPN. Otherwise the shared result is set to
                // Success and the connect continues.
                if (result.Result != OperationResult.Pending)
                {
                    if (CheckForConnectedState())
                    {
                        return new ResultOperations
                        {
                            Status = OperationResult.Success,
                            Result = IsTwoHopRequested
                                ? (uint) OperationResult.Success
                                : (uint) ConnectionStatus.Connected
                        };
                    }

                    result.Result = OperationResult.Success;
                }

                token.ThrowIfCancellationRequested();

                var responseObject =
                    await UnifiedSdkObject.GetLocationsAsync(new GetLocationsRequest());

                token.ThrowIfCancellationRequested();

                token.ThrowIfCancellationRequested();

                var startVpnResponse = await PerformStartVpn(vOptions);

                token.ThrowIfCancellationRequested();

                // A non-success SDK result comes back as OperationFailed with the SDK result code
                // cast to uint. The finally block still runs on this path.
                if (startVpnResponse.ResponseObject.Result != ResultType.Success)
                {
                    return new ResultOperations
                    {
                        Status = OperationResult.OperationFailed,
                        Result = (uint) startVpnResponse.ResponseObject.Result
                    };
                }

                VpnNode node = startVpnResponse.ResponseObject.Data.VpnNode;

                // Adds a row to the location response from the started node. Country defaults to
                // "US" and City to empty when node.Iso or either field is null.
                var currentServerCountry = responseObject
                    .Row().SetElement(
                        "Iso", (node.Iso?.Country ?? "US")).SetElement(
                        "City", (node.Iso?.City ?? ""));

                configObj.SetConfigValue(
                    67148164,
                    true);

                // The as string conversion leaves these fields null if the stored element is not a
                // string.
                connectedCountryCode =
                    currentServerCountry.GetElement("Iso") as string;
                connectedCity =
                    currentServerCountry.GetElement("City") as string;

                // If vOptions is not an INDKStringMap, the null map throws here; that exception,
                // like any other in this block, is swallowed so the connect continues.
                try
                {
                    var _mapOptions = vOptions as INDKStringMap;
                    _mapOptions.SetElement("SourceName", "PSUAService");
                }
                catch (Exception)
                {
                }

                lastLocation = currentServerCountry;

                var vpnResponseInfo = new NDKVariantMap();


                // The hostname is stored only when both res and the start response report Success.
                if (res.ResponseObject.Result == ResultType.Success)
                {
                    if (startVpnResponse.ResponseObject.Result ==
                        ResultType.Success)
                        connectingServerAddress =
                            startVpnResponse.ResponseObject.Data.Hostname;


                    vpnResponseInfo.SetElement(
                        "VPNResponseResult",
                        (uint) res.ResponseObject
                                  .Result);
                    vpnResponseInfo.SetElement(
                        "VPNResponseResult",
                        res.ResponseObject
                           .Message);
                }

                // This value is read by every success return to choose the Result code.
                IsTwoHopRequested = node.IsDoubleHop();

                token.ThrowIfCancellationRequested();

                var mapResult = new NDKStringMap();
                mapResult.SetElement(
                    "Result",
                    OperationResult.Success);

                var request_event = new NDKEvent();


                request_event.SetEventType(
                    NDkEventType.NDK_EV_BIZLOGIC_NOTIFICATION);
                request_event.SetEventData(mapResult);

                // Every queued listener gets the same event. An exception from Notify lands in the
                // general catch and turns the call into OperationFailed.
                foreach (var listener in qListener)
                    listener.Notify(
                        request_event);

                return new ResultOperations
                {
                    Status = OperationResult.Success,
                    Result = IsTwoHopRequested
                        ? (uint) OperationResult.Success
                        : (uint) ConnectionStatus.Connected
                };
            }
            catch (OperationCanceledException exOperationCanceled)
            {
                return new ResultOperations()
                {
                    Status = OperationResult.UserCancelled,
                    Result = (uint) exOperationCanceled.HResult
                };
            }
            catch (FallbackException)
            {
                return new ResultOperations
                {
                    Status = OperationResult.SuggestFallback
                };
            }
            catch (StartFailureException ex)
            {
                return new ResultOperations
                {
                    Status = OperationResult.OperationFailed,
                    Result = (uint) ex.ErrorCode,
                    ExtendedResult = ex.Message
                };
            }
            catch (SystemHealthException ex)
            {
                return new ResultOperations
                {
                    Status = OperationResult.OperationFailed,
                    Result = (uint) ex.HResult,
                    ExtendedResult = ex.Message
                };
            }
            catch (ExitException ex)
            {
                // For this exception the extended result is MessageCode, not Message.
                return new ResultOperations
                {
                    Status = OperationResult.OperationFailed,
                    Result = (uint) ex.ErrorCode,
                    ExtendedResult = ex.MessageCode
                };
            }
            catch (Exception ex)
            {
                return new ResultOperations
                {
                    Status = OperationResult.OperationFailed,
                    Result = (uint) ex.HResult,
                    ExtendedResult = ex.Message
                };
            }
            finally
            {
                // This runs on every path that entered the try, whether it returned a value or hit
                // a catch.
                panicRequested = false;

                if (hostService.GetUIName() != "UI_NAME_NONE")
                {
                    var request_event = new NDKEvent();
                    request_event.SetEventType(
                        NDkEventType.NDK_EV_BIZLOGIC_NOTIFICATION);

                    // retries counts failures across both steps. For example, a failing report
                    // raises it to 1 and restarts the loop. A second failure raises it to 2 and
                    // falls through to the reconnect step. A reconnect failure at 3 then reaches
                    // break.
                    int retries = 0;
                    while (true)
                    {
                        try
                        {
                            ReportStatusWithoutErrors();

                            var mapResult = new NDKStringMap();

                            // The event carries the shared res fields, not the ResultOperations
                            // value this method returns.
                            mapResult.SetElement(
                                "Result",
                                res.Result);
                            mapResult.SetElement(
                                "ExtendedResult",
                                res.ExtendedResult);

                            request_event.SetEventData(
                                mapResult);

                            foreach (var listener in qListener)
                                listener.Notify(
                                    request_event);
                        }
                        catch (Exception)
                        {
                            if (++retries < 2)
                                continue;
                        }

                        try
                        {
                            ReconnectCczUiOps();
                        }
                        catch (Exception)
                        {
                            if (++retries < 2)
                                continue;
                        }

                        break;
                    }
                }
            }
        }
    }
}
