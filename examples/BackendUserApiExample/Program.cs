// Runs the backend user API jobs against a backend at the given base address (the stand-in in
// stubs/BackendServer) and prints each result.
using Backend.UserApi;
using Backend.UserApi.Misc;
using Backend.UserApi.Parameters;
using Backend.UserApi.Responses;
using Microsoft.Extensions.Logging.Abstractions;

// Exits with code 2 when no argument is given or the first one is not an absolute URI, such as a
// relative "/api".
if (args.Length < 1 || !Uri.TryCreate(args[0], UriKind.Absolute, out Uri? baseUri))
{
    Console.Error.WriteLine("usage: BackendUserApiExample <backend base address, e.g. http://127.0.0.1:5080/>");
    return 2;
}

// Passes an empty Uri array and the loopback-only resolver, so only localhost and address literals
// resolve; NullLoggerFactory discards the logs.
var service = new BackendService(baseUri, Array.Empty<Uri>(), new LoopbackDnsResolver(), NullLoggerFactory.Instance);

// A null Metadata prints as "status=" with nothing after it, because a null int? interpolates as
// empty; the error part is appended only when Error is non-empty.
static string Show(BaseBackendResponse r) =>
    $"status={(int?)r.Metadata?.StatusCode} result={r.Result} succeeded={r.RequestSucceeded}" +
    (string.IsNullOrEmpty(r.Error) ? "" : $" error=\"{r.Error}\"");

// Each run logs in with a new random GUID string as the second parameter.
LoginResponse login = await service.LoginAsync(new LoginParams("example-carrier", Guid.NewGuid().ToString()));
Console.WriteLine($"login (anonymous): {Show(login)} user={login.UserId} name={login.Name} token={login.AccessToken}");
// The token from this login is passed to every call that follows; the calls run one after another.
string token = login.AccessToken;

CurrentResponse current = await service.CurrentAsync(new CurrentParams(token));
Console.WriteLine($"current user: {Show(current)} user={current.UserId} carrier={current.CarrierId} devices_limit={current.DevicesLimit}");

LocationsResponse locations = await service.LocationsAsync(new LocationsParams(token, ProtocolType.HydraTcp, "1.0", "1.0"));
Console.WriteLine($"locations: {Show(locations)} [{string.Join(", ", locations.VpnCustomLocations.Select(l => l.Location))}]");

// Takes the first returned location, or "us" when the list is empty, since FirstOrDefault then
// gives null.
string country = locations.VpnCustomLocations.FirstOrDefault()?.Location ?? "us";
CredentialsResponse credentials = await service.CredentialsAsync(new CredentialsParams(token, ProtocolType.Wireguard) { Country = country });
Console.WriteLine($"credentials ({country}): {Show(credentials)} server={credentials.Ip}:{credentials.Port} username={credentials.UserName} protocol={credentials.ProtocolType}");

RemainingTrafficResponse traffic = await service.RemainingTrafficAsync(new RemainingTrafficParams(token));
Console.WriteLine($"remaining traffic: {Show(traffic)} unlimited={traffic.IsUnlimited}");

CountersResponse counters = await service.CountersAsync(new CountersParams(token, credentials.UserName));
Console.WriteLine($"counters: {Show(counters)} rx={counters.Rx} tx={counters.Tx}");

// Uses the user name and password from the credentials response; null! only silences the nullable
// warning for the last argument.
WireguardConnectResponse connect = await service.WireguardConnectAsync(new WireguardConnectParams(
    baseUri, token, credentials.UserName, credentials.Password, Convert.ToBase64String(new byte[32]), null!));
Console.WriteLine($"wireguard connect: status={(int?)connect.Metadata?.StatusCode} session={connect.SessionId}");

// Ends the session whose id the connect call returned.
bool disconnected = await service.WireguardDisconnectAsync(new WireguardSessionParams(
    baseUri, token, credentials.UserName, credentials.Password, connect.SessionId));
Console.WriteLine($"wireguard disconnect: {disconnected}");

LogoutResponse logout = await service.LogoutAsync(new LogoutParams(token));
Console.WriteLine($"logout: {Show(logout)}");

// Calls the same endpoint after logout with an empty token, to print how the backend answers that
// request.
CurrentResponse noToken = await service.CurrentAsync(new CurrentParams(string.Empty));
Console.WriteLine($"current user with an empty token: {Show(noToken)}");
// Returns 0 once every call has finished, whatever each response's succeeded flag says.
return 0;
