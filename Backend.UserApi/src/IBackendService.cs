/*
 * Defines the backend client: one asynchronous call per endpoint, plus control over the backend
 * address. Each call takes an optional CancellationToken. Most calls return a response type, while
 * WireguardDisconnectAsync and SendReportingEvent return only a bool. The WireGuard calls make up
 * a session: connect, then update, watch or disconnect using the session parameters. The last four
 * members read or change the backend base and reserve addresses that requests are sent to.
 */
using Backend.UserApi.Parameters;
using Backend.UserApi.Responses;

namespace Backend.UserApi;

public interface IBackendService
{
    /// <summary>
    /// UseProxy and UseCustomHttpClientHandler are read-write switches on the service instance.
    /// </summary>
    bool UseProxy { get; set; }

    bool UseCustomHttpClientHandler { get; set; }

    Task<LoginResponse> LoginAsync(LoginParams parameters,
        CancellationToken? token);

    Task<LogoutResponse> LogoutAsync(LogoutParams parameters,
        CancellationToken? token);

    Task<VerifyResponse> VerifyAsync(VerifyParams parameters,
        CancellationToken? token);

    Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters,
        CancellationToken? token);

    Task<CountersResponse> CountersAsync(CountersParams parameters,
        CancellationToken? token);

    /// <summary>
    /// IsVpnAsync and ConfigAsync take no parameter object, only the token.
    /// </summary>
    Task<IsVpnResponse> IsVpnAsync(
        CancellationToken? token);

    Task<ConfigResponse> ConfigAsync(
        CancellationToken? token);

    Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters,
        CancellationToken? token);
        
    [Obsolete("This method is no longer supported and will be removed in one of the future releases.")]
    Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters,
        CancellationToken? token);

    Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters,
        CancellationToken? token);

    Task<CurrentResponse> CurrentAsync(CurrentParams parameters,
        CancellationToken? token);

    Task<ProvideResponse> ProvideAsync(ProvideParams parameters,
           CancellationToken? token);

    Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters,
        CancellationToken? token);

    Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters,
        CancellationToken? token);

    Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters,
        CancellationToken? token);

    Task<LocationsResponse> LocationsAsync(LocationsParams parameters,
        CancellationToken? token);

    Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters,
        CancellationToken? token);

    /// <summary>
    /// WireguardUpdateAsync and WireguardDisconnectAsync share the WireguardSessionParams type.
    /// </summary>
    Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters,
        CancellationToken? token);

    Task<WireguardWatchResponse> WireguardWatchAsync(WireguardWatchParams parameters,
        CancellationToken? token);

    Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters,
        CancellationToken? token);

    Task<bool> SendReportingEvent(ReportingParams parameters,
        CancellationToken? token);

    /// <summary>
    /// Returns the backend address currently in use, which UpdateBaseAddress can replace.
    /// </summary>
    Uri GetCurrentBackendAddress();

    public void ResolveAllStoredAddresses();

    void UpdateBaseAddress(Uri baseUri);

    /// <summary>
    /// Reserve addresses are passed as a set, separately from the single base address.
    /// </summary>
    void UpdateReserveBackendAddresses(IEnumerable<Uri> reserveUris);
}
