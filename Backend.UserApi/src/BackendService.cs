using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Network;
using Backend.UserApi.Parameters;
using Backend.UserApi.Proxies;
using Backend.UserApi.Responses;
using LoginParams = Backend.UserApi.Parameters.LoginParams;
using Microsoft.Extensions.Logging;

namespace Backend.UserApi
{
    /// <summary>
    /// This is the main API that the user of the library should use. It provides functions to call each backend method.
    /// </summary>
    public class BackendService : IBackendService
    {
        /// <summary>
        /// Creates an instance of BackendService 
        /// </summary>
        /// <param name="baseUri">URL of main backend server</param>
        /// <param name="resolver">Dns resolver to resolve backend/reserve urls</param>
        /// <param name="loggerFactory">logger factory</param>
        public BackendService(Uri baseUri, IDnsResolver resolver, ILoggerFactory loggerFactory)
        {
            // Forces TLS 1.2 process-wide through the static ServicePointManager, so this affects
            // every client in the process, not just this instance.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Loggers are registered on the static helpers before initialization so that address
            // resolution during initialization can already log.
            HttpClientManager.RegisterLogger(loggerFactory);
            BackendServiceProxy.RegisterLogger(loggerFactory);
            // HttpClientManager is static, so creating a second BackendService re-initializes the
            // shared base address for all instances.
            HttpClientManager.InitializeWithBaseAddress(baseUri, resolver);
            // Set through the property so the shared HttpClientManager receives the same value as
            // the backing field.
            UseProxy = true;
        }

        /// <summary>
        /// Creates an instance of BackendService 
        /// </summary>
        /// <param name="baseUri">URL of main backend server</param>
        /// <param name="reserveUris">List of reserve/failover backend URLs</param>
        /// <param name="resolver">Dns resolver to resolve backend/reserve urls</param>
        /// <param name="loggerFactory">logger factory</param>
        public BackendService(Uri baseUri, IEnumerable<Uri> reserveUris, IDnsResolver resolver, ILoggerFactory loggerFactory)
        {
            // Same process-wide TLS setting as the single-address constructor.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpClientManager.RegisterLogger(loggerFactory);
            BackendServiceProxy.RegisterLogger(loggerFactory);
            // The reserve list is handed over with the main address; switching between them is
            // left to HttpClientManager.
            HttpClientManager.InitializeWithReserveAddresses(baseUri, reserveUris, resolver);
            
            // Proxy use is on by default; callers turn it off after construction.
            UseProxy = true;
        }

        /// <summary>
        /// Specifies whether a user should be connected to a system proxy
        /// </summary>
        public bool UseProxy
        {
            get => useProxy;
            // The setter mirrors the value into the static HttpClientManager, so the last instance
            // to set it wins for every instance.
            set
            {
                useProxy = value;
                HttpClientManager.UseProxy = value;
            }
        }

        /// <summary>
        /// Specifies whether a user should be connected to a rest server using the encrypted HttpClientHandler
        /// </summary>
        public bool UseCustomHttpClientHandler
        {
            get => useCustomHttpClientHandler;
            // Like UseProxy, this writes through to shared static state rather than per-instance
            // state.
            set
            {
                useCustomHttpClientHandler = value;
                HttpClientManager.UseCustomHttpClientHandler = value;
            }
        }

        /// <summary>
        /// login function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for login</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<LoginResponse> LoginAsync(LoginParams parameters, CancellationToken? token = null)
        {
            // A null argument throws ArgumentNullException synchronously, before any request
            // starts; it does not produce an error response.
            Check.NotNull(parameters, nameof(parameters));
            // A null token becomes CancellationToken.None, so the request can then only end by
            // completing or failing.
            return BackendRequestAsync(() => BackendServiceProxy.LoginAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// logout function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for logout</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<LogoutResponse> LogoutAsync(LogoutParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.LogoutAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// verify function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for account confirmation</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<VerifyResponse> VerifyAsync(VerifyParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.VerifyAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// credentials function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for obtaining service credentials</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.CredentialsAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// counters function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for obtaining counters of current connection</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<CountersResponse> CountersAsync(CountersParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.CountersAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// param-less is_vpn function
        /// </summary>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<IsVpnResponse> IsVpnAsync(CancellationToken? token = null)
        {
            // Takes no parameters, so there is no null check; failures still come back inside the
            // response object.
            return BackendRequestAsync(() => BackendServiceProxy.IsVpnAsync(token ?? CancellationToken.None));
        }

        /// <summary>
        /// param-less config function
        /// </summary>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<ConfigResponse> ConfigAsync(CancellationToken? token = null)
        {
            // Failures are reported through the returned ConfigResponse rather than thrown.
            return BackendRequestAsync(() => BackendServiceProxy.ConfigAsync(token ?? CancellationToken.None));
        }

        /// <summary>
        /// remaining_traffic function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for obtaining user remaining amount of traffic</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.RemainingTrafficAsync(parameters, token ?? CancellationToken.None));
        }

        /// <inheritdoc />
        [Obsolete("This method is no longer supported and will be removed in one of the future releases.")]
        public Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters, CancellationToken? token = null)
        {
            // Kept for compatibility; it behaves like the other wrapped calls while it exists.
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.RemoteConfigAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// purchase function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for user account purchase opration</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.PurchaseAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// current function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for obtaining user information</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<CurrentResponse> CurrentAsync(CurrentParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.CurrentAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// provide function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for requesting provide operation</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<ProvideResponse> ProvideAsync(ProvideParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.ProvideAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// bypass_domains function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for obtaining and list the bypass domains</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.BypassDomainsAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// network_rules function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for obtaining NFTables rule entitites</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.NetworkRulesAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// feedback function
        /// </summary>
        /// <param name="parameters">arguments to be sent to backend for sending user feedback</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.FeedbackAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// locations function
        /// </summary>
        /// <param name="parameters">arguments to be passed to backend for obtaining available backend connection locations</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<LocationsResponse> LocationsAsync(LocationsParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.LocationsAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// wg/connect function
        /// </summary>
        /// <param name="parameters">arguments to be sent to backend and to be used for requesting a new wireguard session</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.WireguardConnectAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// wg/update function
        /// </summary>
        /// <param name="parameters">arguments to be sent to backend for requesting an update operation on a wireguard session</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.WireguardUpdateAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// wg/watch function
        /// </summary>
        /// <param name="parameters">arguments to be sent to backend for requesting a watch operation on a wireguard session</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing backend response</returns>
        public Task<WireguardWatchResponse> WireguardWatchAsync(WireguardWatchParams parameters, CancellationToken? token = null)
        {
            Check.NotNull(parameters, nameof(parameters));
            return BackendRequestAsync(() => BackendServiceProxy.WireguardWatchAsync(parameters, token ?? CancellationToken.None));
        }

        /// <summary>
        /// wg/disconnect function
        /// </summary>
        /// <param name="parameters">arguments to be sent to backend for requesting a disconnect operation from a wireguard session</param>
        /// <param name="token">Cancel the ongoing http request</param>
        /// <returns>Instance of Response containing a boolean indicating the success state of the request</returns>
        public async Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters, CancellationToken? token = null)
        {
            // Unlike the other calls, this returns a bare bool, so the caller gets no error
            // details.
            Check.NotNull(parameters, nameof(parameters));
            try
            {
                // Any exception, including cancellation, is swallowed and reported as false.
                return await BackendServiceProxy.WireguardDisconnectAsync(parameters, token ?? CancellationToken.None).ConfigureAwait(false);
            }
            catch
            {
                // false covers both a refused disconnect and a request that failed or was
                // cancelled.
                return false;
            }
        }

        /// <inheritdoc />
        public async Task<bool> SendReportingEvent(ReportingParams parameters, CancellationToken? token = null)
        {
            // There is no try/catch here, so exceptions from the proxy reach the caller, unlike
            // WireguardDisconnectAsync.
            Check.NotNull(parameters, nameof(parameters));
            
            return await BackendServiceProxy.SendReportingEvent(parameters, token ?? CancellationToken.None).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public Uri GetCurrentBackendAddress()
        {
            // Reports the address HttpClientManager is using now, which can be a reserve address
            // after a switch.
            return HttpClientManager.CurrentBaseUri;
        }
        
        /// <inheritdoc />
        public void ResolveAllStoredAddresses()
        {
            HttpClientManager.ResolveAllStoredAddresses();            
        }

        /// <inheritdoc />
        public void UpdateBaseAddress(Uri baseUri)
        {
            HttpClientManager.UpdateBaseAddress(baseUri);
        }

        /// <inheritdoc />
        public void UpdateReserveBackendAddresses(IEnumerable<Uri> reserveUris)
        {
            HttpClientManager.UpdateReserveBackendAddresses(reserveUris);
        }
        
        /// <summary>
        /// Turns every failure into a populated response object, so the wrapped calls never throw
        /// once the request has started. createResponseInstance lets a caller supply the object
        /// that receives the error; without it a new T() is used.
        /// </summary>
        private static async Task<T> BackendRequestAsync<T>(Func<Task<T>> requestFunc, Func<T> createResponseInstance = null) where T : BaseResponse, new()
        {
            // Pre-created so that an error has an object to land on if requestFunc throws before
            // returning one.
            T response = createResponseInstance?.Invoke() ?? new T();
            try
            {
                // On success the proxy's own response replaces the placeholder, including any
                // error fields the proxy set itself.
                response = await requestFunc().ConfigureAwait(false);
            }
            catch (AggregateException ae)
            {
                // Prefers a BackendApiRequestException among the inner exceptions and otherwise
                // takes the first one. For example, with inner exceptions [IOException,
                // BackendApiRequestException] the second is used.
                var innerException = ae.InnerExceptions.FirstOrDefault(p => p is Model.Exceptions.BackendApiRequestException) ?? ae.InnerExceptions.FirstOrDefault();
                // An AggregateException with no inner exceptions is recorded as itself.
                if (innerException != null)
                    response.PopulateErrorResponse(innerException);
                else
                    response.PopulateErrorResponse(ae);
            }
            catch (Exception generalException)
            {
                // Cancellation also lands here, so a cancelled request returns an error response
                // instead of throwing.
                response.PopulateErrorResponse(generalException);
            }

            return response;
        }

        private bool useProxy;

        private bool useCustomHttpClientHandler;
    }
}
