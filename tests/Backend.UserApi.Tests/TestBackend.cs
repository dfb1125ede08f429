using System.Net;
using TcpListener = System.Net.Sockets.TcpListener;
using Backend.UserApi;
using Backend.UserApi.Misc;
using Backend.UserApi.Parameters;
using BackendServer;
using Microsoft.Extensions.Logging.Abstractions;

// BackendService keeps its addresses in static state, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.UserApi.Tests;

/// <summary>A backend stand-in on a free loopback port, with a BackendService pointed at it.</summary>
internal sealed class TestBackend : IDisposable
{
    /// <param name="hostsBefore">Hosts tried before the stand-in's, on its port.</param>
    internal TestBackend(params string[] hostsBefore)
    {
        Server = new StandInServer(FreePort());
        Server.Start();
        Uri[] addresses = hostsBefore.Select(h => new Uri($"http://{h}:{Server.Port}/")).Append(Server.BaseUri).ToArray();
        Service = new BackendService(addresses[0], addresses.Skip(1), new LoopbackDnsResolver(), NullLoggerFactory.Instance);
    }

    internal StandInServer Server { get; }

    internal BackendService Service { get; }

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    internal async Task<string> LoginAsync()
    {
        var login = await Service.LoginAsync(new LoginParams("carrier-1", Guid.NewGuid().ToString()));
        return login.AccessToken;
    }

    /// <summary>Logs in and fetches VPN credentials; returns the token, user name and password.</summary>
    internal async Task<(string Token, string User, string Password)> CredentialsAsync()
    {
        string token = await LoginAsync();
        var credentials = await Service.CredentialsAsync(new CredentialsParams(token, ProtocolType.Wireguard));
        return (token, credentials.UserName, credentials.Password);
    }

    public void Dispose() => Server.Dispose();
}
