/*
 * Checks the rules shared by all BackendService jobs: how queries are built, how result strings
 * and bodies map onto responses, and which Authorization header is sent. It also checks how
 * failover, refused connections, hosts that do not resolve and cancellation turn into results.
 * Mapping tests skip the network and feed a hand-built HttpResponseMessage to a mapper through
 * Map. The rest run against a StandInServer, mostly through TestBackend.
 */
using System.Net;
using System.Text;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Parameters;
using Backend.UserApi.Responses;
using BackendServer;
using Xunit;

namespace Backend.UserApi.Tests;

/// <summary>The rules the jobs rest on: query, result mapping, authorization, failover, errors.</summary>
public class BackendRulesTests
{
    /// <summary>
    /// Builds a response with the given status and body and a GET request attached. It then runs
    /// the mapper synchronously, passing a zero TimeSpan.
    /// </summary>
    private static T Map<T>(RawResponseMapper<T> mapper, HttpStatusCode status, string body) where T : BaseResponse, new()
    {
        var message = new HttpResponseMessage(status)
        {
            Content = new StringContent(body),
            RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/user/x")
        };
        return mapper.FromResponse(message, TimeSpan.Zero).GetAwaiter().GetResult();
    }

    [Fact]
    public async Task QueryFollowsParamOrderDropsEmptyValuesAndTheToken()
    {
        using var backend = new TestBackend();
        string token = await backend.LoginAsync();
        await backend.Service.CredentialsAsync(new CredentialsParams(token, ProtocolType.Hydra) { Country = "de", WithCertificate = true });
        await backend.Service.CredentialsAsync(new CredentialsParams(token, ProtocolType.Hydra));
        await backend.Service.FeedbackAsync(new FeedbackParams(token, "a b", ""));

        // Skip(1) drops the login request, so log[0], log[1] and log[2] are the three calls above,
        // in order.
        string[] log = backend.Server.RequestLog.Skip(1).ToArray();
        // Query keys follow the params' order: country and cert, then type, then a numeric
        // nocache. The bool is written the way .NET prints it, as True.
        Assert.Matches(@"^GET /user/credentials\?country=de&cert=True&type=hydra&nocache=\d+$", log[0]);
        // Without a country, the country key is left out instead of being sent empty.
        Assert.Matches(@"^GET /user/credentials\?cert=False&type=hydra&nocache=\d+$", log[1]);
        // The empty email is dropped and the space is encoded as +. Feedback carries no nocache
        // key.
        Assert.Equal("POST /user/feedback?feedback=a+b", log[2]);
        // No request line contains the token, so the token is not sent in the query.
        Assert.DoesNotContain(log, l => l.Contains(token));
    }

    [Fact]
    public void EachResultStringMapsIgnoringCase()
    {
        foreach (var pair in ResponseResultRelation.ResponseResultPairs)
        {
            // Each result string is lowercased before mapping, and each key in ResponseResultPairs
            // must still give its ResponseResult.
            var response = Map(new CountersResponseMapper(), HttpStatusCode.OK, $"{{\"result\":\"{pair.Key.ToLowerInvariant()}\"}}");

            Assert.Equal(pair.Value, response.Result);
            // With the counters mapper, only Ok counts as success.
            Assert.Equal(pair.Value == ResponseResult.Ok, response.RequestSucceeded);
        }
    }

    [Fact]
    public void UnlimitedTrafficIsFlaggedAndSucceeds()
    {
        // With the remaining-traffic mapper, UNLIMITED is a success with no error.
        var response = Map(new RemainingTrafficResponseMapper(), HttpStatusCode.OK, "{\"result\":\"UNLIMITED\"}");

        Assert.True(response.IsUnlimited);
        Assert.Equal(ResponseResult.Unlimited, response.Result);
        Assert.Null(response.Error);
        Assert.True(response.RequestSucceeded);
    }

    [Fact]
    public void MissingResultIsNoneAndKeepsTheFields()
    {
        // A body without a result field maps to None and marks deserializing as failed, yet rx is
        // still read as 7.
        var response = Map(new CountersResponseMapper(), HttpStatusCode.OK, "{\"rx\":7}");

        Assert.Equal(ResponseResult.None, response.Result);
        Assert.False(response.DeserializingSucceeded);
        Assert.Equal(7, response.Rx);
    }

    [Fact]
    public void ErrorTextFailsAnOkResult()
    {
        // An error text next to OK keeps the Ok result but makes the request fail.
        var response = Map(new CountersResponseMapper(), HttpStatusCode.OK, "{\"result\":\"OK\",\"error\":\"late\"}");

        Assert.Equal(ResponseResult.Ok, response.Result);
        Assert.False(response.RequestSucceeded);
    }

    [Theory]
    [InlineData("")]
    [InlineData("<html>gateway</html>")]
    public void EmptyOrNonJsonBodyGivesAnEmptyResponse(string body)
    {
        // For an empty body and for HTML alike, the status and the raw body are kept in Metadata,
        // while every parsed field stays at its default.
        var response = Map(new CountersResponseMapper(), HttpStatusCode.BadGateway, body);

        Assert.Equal(ResponseResult.None, response.Result);
        Assert.Equal(HttpStatusCode.BadGateway, response.Metadata.StatusCode);
        Assert.Equal(body, response.Metadata.RawError);
        Assert.Equal(0, response.Rx);
        // A mapper for another response type behaves the same way.
        Assert.Null(Map(new ProvideResponseMapper(), HttpStatusCode.BadGateway, body).HydraRoutesJson);
    }

    [Fact]
    public void ConfigPairsQuotedStringsAndSkipsATrailingOne()
    {
        // The numeric retries value, which is also the last pair, is not kept, so only the quoted
        // backend_url entry remains.
        var response = Map(new ConfigResponseMapper(), HttpStatusCode.OK, "{\"backend_url\":\"x\",\"retries\":3}");

        Assert.Equal("\"x\"", response.Config["\"backend_url\""]);
        Assert.Single(response.Config);
    }

    [Fact]
    public async Task TokenGoesAsBearerAndUserInfoAsBasic()
    {
        // A bare StandInServer is used so the service can be built with user info in its URI.
        int port = TestBackend.FreePort();
        using var server = new StandInServer(port);
        server.Start();
        var seen = new List<string?>();
        foreach (string route in new[] { "POST /user/login", "GET /user/current" })
        {
            var inner = server.Routes[route];
            // Wraps both routes so that each call records its Authorization header before the
            // original handler runs.
            server.Routes[route] = r => { seen.Add(r.Headers["Authorization"]); return inner(r); };
        }

        var service = new BackendService(new Uri($"http://user%40x:p@127.0.0.1:{port}/"), Array.Empty<Uri>(),
            new LoopbackDnsResolver(), Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance);
        var login = await service.LoginAsync(new LoginParams("c", "d"));
        // A call that carries both a token and user info fails with NotSupportedException, which
        // maps to TransportError.
        var both = await service.CurrentAsync(new CurrentParams(login.AccessToken));
        await new BackendService(server.BaseUri, Array.Empty<Uri>(), new LoopbackDnsResolver(),
            Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance).CurrentAsync(new CurrentParams(login.AccessToken));

        // The user info is unescaped before it is encoded, so %40 is sent as @ in Latin-1 Basic
        // credentials.
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.Latin1.GetBytes("user@x:p")), seen[0]);
        Assert.IsType<NotSupportedException>(both.Exception);
        Assert.Equal(ResponseResult.TransportError, both.Result);
        Assert.Equal("Bearer " + login.AccessToken, seen[1]);
    }

    [Fact]
    public async Task FailsOverToTheNextAddressThatAnswers()
    {
        using var backend = new TestBackend("127.0.0.2");

        var login = await backend.Service.LoginAsync(new LoginParams("c", "d"));

        Assert.True(login.RequestSucceeded);
        Assert.Equal(backend.Server.BaseUri, backend.Service.GetCurrentBackendAddress());
    }

    [Fact]
    public async Task PinnedHandlerConnectsToTheCachedAddress()
    {
        using var backend = new TestBackend("127.0.0.2");
        backend.Service.UseCustomHttpClientHandler = true;
        try
        {
            var login = await backend.Service.LoginAsync(new LoginParams("c", "d"));

            Assert.True(login.RequestSucceeded);
            Assert.Equal(backend.Server.BaseUri, backend.Service.GetCurrentBackendAddress());
        }
        finally
        {
            backend.Service.UseCustomHttpClientHandler = false;
        }
    }

    [Fact]
    public async Task RefusedConnectionIsServerNotAnsweringAndResetsToTheFirstAddress()
    {
        // Both addresses use a port nothing listens on, so each connection is refused.
        int port = TestBackend.FreePort();
        var service = new BackendService(new Uri($"http://127.0.0.1:{port}/"), new[] { new Uri($"http://127.0.0.2:{port}/") },
            new LoopbackDnsResolver(), Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance);

        var current = await service.CurrentAsync(new CurrentParams("t"));

        // A refused connection maps to ServerNotAnswering, and the socket error leads the error
        // text. After every address fails, the current address is the first one again.
        Assert.Equal(ResponseResult.ServerNotAnswering, current.Result);
        Assert.StartsWith("SocketError(ConnectionRefused", current.Error);
        Assert.Equal(new Uri($"http://127.0.0.1:{port}/"), service.GetCurrentBackendAddress());
    }

    [Fact]
    public async Task UnresolvableBackendIsNoInternetConnection()
    {
        // A host under the reserved .invalid name is expected not to resolve, and that failure
        // must map to NoInternetConnection.
        var service = new BackendService(new Uri("http://backend.invalid/"), Array.Empty<Uri>(),
            new LoopbackDnsResolver(), Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance);

        var current = await service.CurrentAsync(new CurrentParams("t"));

        Assert.Equal(ResponseResult.NoInternetConnection, current.Result);
    }

    [Fact]
    public async Task CancelledWaitIsRequestTimeout()
    {
        using var backend = new TestBackend();
        // The route sleeps 2 s while the token cancels after 300 ms, so the caller stops waiting
        // first.
        backend.Server.Routes["GET /user/current"] = r => { Thread.Sleep(2000); return Reply.Json(new { result = "OK" }); };
        using var cancel = new CancellationTokenSource(TimeSpan.FromMilliseconds(300));

        var current = await backend.Service.CurrentAsync(new CurrentParams("t"), cancel.Token);

        // Cancellation through the caller's token maps to RequestTimeout and counts as a failure.
        Assert.Equal(ResponseResult.RequestTimeout, current.Result);
        Assert.False(current.RequestSucceeded);
    }
}
