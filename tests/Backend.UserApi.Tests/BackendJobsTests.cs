using System.Net;
using System.Text;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Model.Nodes;
using Backend.UserApi.Parameters;
using BackendServer;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Backend.UserApi.Tests;

/// <summary>One call of each job through BackendService against the stand-in.</summary>
public class BackendJobsTests
{
    [Fact]
    public async Task LoginAnonymousGivesTokenAndSubscriber()
    {
        // Login needs no earlier state. It must give a token, return the carrier it was sent and
        // carry a positive user id.
        using var backend = new TestBackend();
        var login = await backend.Service.LoginAsync(new LoginParams("carrier-1", "device-1"));

        Assert.True(login.RequestSucceeded);
        Assert.False(string.IsNullOrEmpty(login.AccessToken));
        Assert.Equal("carrier-1", login.CarrierId);
        Assert.True(login.UserId > 0);
    }

    [Fact]
    public async Task LogoutEndsTheToken()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();

        // A successful logout is not enough: the same token must then be refused by Current with
        // NotAuthorized.
        Assert.True((await backend.Service.LogoutAsync(new LogoutParams(token))).RequestSucceeded);
        Assert.Equal(ResponseResult.NotAuthorized, (await backend.Service.CurrentAsync(new CurrentParams(token))).Result);
    }

    [Fact]
    public async Task VerifyChecksTheIssuedCredentials()
    {
        using var backend = new TestBackend();
        var (_, user, password) = await backend.CredentialsAsync();

        // The user name and password come from the credentials job. The correct pair gives Ok and
        // a wrong password gives NotAuthorized.
        Assert.Equal(ResponseResult.Ok, (await backend.Service.VerifyAsync(new VerifyParams(user, password))).Result);
        Assert.Equal(ResponseResult.NotAuthorized, (await backend.Service.VerifyAsync(new VerifyParams(user, "wrong"))).Result);
        // The text form of the params shows only the user name and leaves the password out.
        Assert.Equal($"UserName={user}", new VerifyParams(user, password).ToString());
    }

    [Fact]
    public async Task CredentialsParseTheProtocol()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();
        // Country is set as an init property beside the token and protocol passed to the
        // constructor.
        var credentials = await backend.Service.CredentialsAsync(new CredentialsParams(token, ProtocolType.OpenVpnTcp) { Country = "de" });

        Assert.True(credentials.RequestSucceeded);
        Assert.Equal("de", credentials.Country);
        // Assert.Same checks reference identity, so the parsed protocol must be the very
        // OpenVpnTcp instance and not an equal copy.
        Assert.Same(ProtocolType.OpenVpnTcp, credentials.ProtocolType);
        Assert.Equal(backend.Server.Port.ToString(), credentials.Port);
    }

    [Fact]
    public async Task CountersGrowWithTraffic()
    {
        using var backend = new TestBackend();
        var (token, user, _) = await backend.CredentialsAsync();
        // Counters are asked for with the user name from the issued credentials, and both rx and
        // tx must be above zero.
        var counters = await backend.Service.CountersAsync(new CountersParams(token, user));

        Assert.True(counters.RequestSucceeded);
        Assert.True(counters.Rx > 0 && counters.Tx > 0);
    }

    [Fact]
    public async Task IsVpnIsOkOnlyWithAWireguardSession()
    {
        using var backend = new TestBackend();
        var (token, user, password) = await backend.CredentialsAsync();
        // IsVpn is asked before any Wireguard session exists, which must give NotFound.
        var before = await backend.Service.IsVpnAsync();
        // Connecting a Wireguard session with the issued credentials and the client key "key" is
        // what makes IsVpn succeed.
        await backend.Service.WireguardConnectAsync(new WireguardConnectParams(backend.Server.BaseUri, token, user, password, "key", null));

        Assert.Equal(ResponseResult.NotFound, before.Result);
        Assert.True((await backend.Service.IsVpnAsync()).RequestSucceeded);
    }

    [Fact]
    public async Task ConfigKeepsTheQuotes()
    {
        using var backend = new TestBackend();
        var config = await backend.Service.ConfigAsync();

        Assert.True(config.RequestSucceeded);
        // Config keys and values keep their JSON quotes, so the key is looked up with its quotes
        // and the value is the base URI in quotes.
        Assert.Equal($"\"{backend.Server.BaseUri}\"", config.Config["\"backend_url\""]);
    }

    [Fact]
    public async Task RemainingTrafficWithALimitIsNotUnlimited()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();
        var traffic = await backend.Service.RemainingTrafficAsync(new RemainingTrafficParams(token));

        Assert.True(traffic.RequestSucceeded);
        // The request succeeds, yet a limited quota must leave IsUnlimited false.
        Assert.False(traffic.IsUnlimited);
    }

    [Fact]
    public async Task RemoteConfigListsBackendAndFileHashes()
    {
        using var backend = new TestBackend();
        // Seeds a remote file for carrier-1 with hash h1. The config must then report h1 as its
        // hash and a null hash for the client networks list, which was not seeded.
        backend.Server.PutRemoteFile("carrier-1", "bpl", "h1", "{\"result\":\"OK\"}");
        string token = await backend.LoginAsync();
        var config = await backend.Service.RemoteConfigAsync(new RemoteConfigParams(token, "carrier-1"));

        Assert.True(config.RequestSucceeded);
        Assert.Equal(new[] { backend.Server.BaseUri.ToString() }, config.BackendAddresses);
        Assert.Equal("h1", config.ByPassHash);
        Assert.Null(config.ClientNetworksListHash);
    }

    [Fact]
    public async Task PurchaseIsGrantedOnlyByAnOkResult()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();
        // The first purchase hits the default route and maps to Invalid. The route is then
        // replaced so the same call returns result OK.
        var refused = await backend.Service.PurchaseAsync(new PurchaseParams(token, "subscription", "receipt-1"));
        backend.Server.Routes["POST /user/purchase"] = r => Reply.Json(new { result = "OK" });
        var granted = await backend.Service.PurchaseAsync(new PurchaseParams(token, "subscription", "receipt-1"));

        // IsPurchased follows the result field, not just whether an HTTP answer came back.
        Assert.False(refused.IsPurchased);
        Assert.Equal(ResponseResult.Invalid, refused.Result);
        Assert.True(granted.IsPurchased);
    }

    [Fact]
    public async Task CurrentGivesTheLoggedInUser()
    {
        using var backend = new TestBackend();
        var login = await backend.Service.LoginAsync(new LoginParams("carrier-1", "device-1"));
        // Current uses the token from this login, so its user id must match the login's.
        var current = await backend.Service.CurrentAsync(new CurrentParams(login.AccessToken));

        Assert.True(current.RequestSucceeded);
        Assert.Equal(login.UserId, current.UserId);
    }

    [Fact]
    public async Task UpdatedBaseAddressIsUsedAndReservesGoLast()
    {
        using var backend = new TestBackend();
        // dead points at a port that was free a moment ago, so nothing listens there. reserve uses
        // port 1 on 127.0.0.2.
        var dead = new Uri($"http://127.0.0.1:{TestBackend.FreePort()}/");
        var reserve = new Uri("http://127.0.0.2:1/");
        // This service is built directly, not through TestBackend, and starts on the dead address
        // with no reserves.
        var service = new BackendService(dead, Array.Empty<Uri>(), new LoopbackDnsResolver(), NullLoggerFactory.Instance);

        service.UpdateBaseAddress(backend.Server.BaseUri);
        var login = await service.LoginAsync(new LoginParams("c", "d"));
        // Reserves are set only after the login has succeeded.
        service.UpdateReserveBackendAddresses(new[] { reserve });

        Assert.True(login.RequestSucceeded);
        Assert.Equal(backend.Server.BaseUri, service.GetCurrentBackendAddress());
        // The static list holds the new base, then the replaced dead address, then the reserve,
        // which shows that a reserve is placed after the addresses already held.
        Assert.Equal(new[] { backend.Server.BaseUri, dead, reserve }, HttpClientManager.BackendAddresses);
    }

    [Fact]
    public async Task ProvideForALocationReturnsHydraRoutes()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();
        // The custom location carries jp as its location and de as its proxy location. Both must
        // appear in the request query, and the routes JSON must name jp.
        var provide = await backend.Service.ProvideAsync(new ProvideParams(new VpnCustomLocation("jp", "de", false), token,
            false, ProtocolType.HydraTcp, "1", "1", "1", false, null, null, null, true));

        Assert.True(provide.RequestSucceeded);
        Assert.Contains("\"location\":\"jp\"", provide.HydraRoutesJson);
        Assert.Contains(backend.Server.RequestLog, l => l.Contains("location=jp") && l.Contains("proxy_location=de"));
    }

    [Fact]
    public async Task BypassDomainsGivesTheLinesOfAPlainTextListAndAMissingListItsError()
    {
        using var backend = new TestBackend();
        // The list has an empty line between b and c, and the parsed domains leave it out.
        backend.Server.PutRemoteFile("carrier-1", "bpl", "h1", "a.corp.test\nb.corp.test\n\nc.corp.test\n");
        var domains = await backend.Service.BypassDomainsAsync(new BypassDomainsParams("carrier-1", backend.Server.BaseUri.ToString(), "h1"));
        // A hash with no seeded file gives NotFound and a null domain list rather than an empty
        // one.
        var missing = await backend.Service.BypassDomainsAsync(new BypassDomainsParams("carrier-1", backend.Server.BaseUri.ToString(), "nope"));

        Assert.True(domains.RequestSucceeded);
        Assert.Equal(new[] { "a.corp.test", "b.corp.test", "c.corp.test" }, domains.Domains);
        Assert.Equal(ResponseResult.NotFound, missing.Result);
        Assert.Null(missing.Domains);
    }

    [Fact]
    public async Task NetworkRulesOfAMissingFileFail()
    {
        using var backend = new TestBackend();
        var rules = await backend.Service.NetworkRulesAsync(new NetworkRulesParams("carrier-1", backend.Server.BaseUri.ToString(), "nope"));

        // The 404 status is kept in Metadata beside the mapped NotFound result.
        Assert.Equal(HttpStatusCode.NotFound, rules.Metadata.StatusCode);
        Assert.Equal(ResponseResult.NotFound, rules.Result);
        Assert.Null(rules.Rules);
    }

    [Fact]
    public async Task FeedbackReachesTheServer()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();

        Assert.True((await backend.Service.FeedbackAsync(new FeedbackParams(token, "all good", "a@b.example"))).RequestSucceeded);
        Assert.Equal(new[] { "all good" }, backend.Server.Feedback);
    }

    [Fact]
    public async Task LocationsBecomeCustomLocations()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();
        var locations = await backend.Service.LocationsAsync(new LocationsParams(token, ProtocolType.HydraTcp, false));

        Assert.True(locations.RequestSucceeded);
        // Assert.Equal compares the sequences element by element, so each served location must
        // become one VpnCustomLocation in the same order.
        Assert.Equal(backend.Server.Locations, locations.VpnCustomLocations.Select(l => l.Location));
    }

    [Fact]
    public async Task WireguardSessionLivesFromConnectToDisconnect()
    {
        using var backend = new TestBackend();
        var (token, user, password) = await backend.CredentialsAsync();
        Uri server = backend.Server.BaseUri;

        // The session id from connect drives update, watch and disconnect. A second watch after
        // disconnect checks that the session is gone.
        var connect = await backend.Service.WireguardConnectAsync(new WireguardConnectParams(server, token, user, password, "key", null));
        var session = new WireguardSessionParams(server, token, user, password, connect.SessionId);
        var update = await backend.Service.WireguardUpdateAsync(session);
        var watch = await backend.Service.WireguardWatchAsync(new WireguardWatchParams(server, connect.SessionId));
        bool disconnected = await backend.Service.WireguardDisconnectAsync(session);
        var watchAfter = await backend.Service.WireguardWatchAsync(new WireguardWatchParams(server, connect.SessionId));

        // Update is checked by its HTTP status only.
        Assert.Equal(HttpStatusCode.OK, update.Metadata.StatusCode);
        Assert.True(watch.RequestSucceeded);
        Assert.True(disconnected);
        // After disconnect, the same session id maps to SessionNotFound.
        Assert.Equal(ResponseResult.SessionNotFound, watchAfter.Result);
    }

    [Fact]
    public async Task ReportingEventTellsTheStatus()
    {
        using var backend = new TestBackend();
        string? received = null;
        // The replacement route keeps the posted body and answers 204 with an empty body, which
        // still counts as success.
        backend.Server.Routes["POST /report"] = r => { received = r.Body; return new Reply(204, ""); };
        var content = new StringContent("event=start", Encoding.UTF8);

        // The URL joins the base URI with report. The second call targets none, which has no
        // route, so it must return false.
        Assert.True(await backend.Service.SendReportingEvent(new ReportingParams("e1", new Uri(backend.Server.BaseUri, "report"), content)));
        Assert.Equal("event=start", received);
        Assert.False(await backend.Service.SendReportingEvent(new ReportingParams("e2", new Uri(backend.Server.BaseUri, "none"), content)));
    }
}
