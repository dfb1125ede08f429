// The example's DNS resolver: the library takes its resolver from its caller, and the example hands
// in this one. It answers address literals and "localhost" only, so no lookup leaves this machine;
// any other name fails as not found.
using System.Net;
using System.Net.Sockets;
using Backend.UserApi.Model.Network;

public sealed class LoopbackDnsResolver : IDnsResolver
{
    private readonly Dictionary<string, HostEntry> cache = new(StringComparer.OrdinalIgnoreCase);

    public Task<HostEntry> ResolveAsync(string hostNameOrAddress, bool noCache = false, int? timeout = default, IEnumerable<IPAddress>? dnsServers = null)
        => Task.FromResult(Resolve(hostNameOrAddress, noCache, timeout, dnsServers));

    public Task<IEnumerable<HostEntry>> ResolveAsync(IEnumerable<string> hostNamesOrAddresses, bool noCache = false, int? timeout = default)
        => Task.FromResult(Resolve(hostNamesOrAddresses, noCache, timeout));

    public HostEntry Resolve(string hostNameOrAddress, bool noCache = false, int? timeout = default, IEnumerable<IPAddress>? dnsServers = null)
    {
        IPAddress? address = hostNameOrAddress.Equals("localhost", StringComparison.OrdinalIgnoreCase)
            ? IPAddress.Loopback
            : IPAddress.TryParse(hostNameOrAddress.Trim('[', ']'), out IPAddress? parsed) ? parsed : null;

        if (address == null)
        {
            throw new SocketException((int)SocketError.HostNotFound);
        }

        var entry = new HostEntry(hostNameOrAddress, address);
        lock (cache) cache[hostNameOrAddress] = entry;
        return entry;
    }

    /// <summary>Resolves what it can; names it cannot resolve are left out.</summary>
    public IEnumerable<HostEntry> Resolve(IEnumerable<string> hostNamesOrAddresses, bool noCache = false, int? timeout = default)
    {
        var entries = new List<HostEntry>();
        foreach (string host in hostNamesOrAddresses)
        {
            try { entries.Add(Resolve(host, noCache, timeout)); }
            catch (SocketException) { }
        }
        return entries;
    }

    public HostEntry? FromCache(string hostNameOrAddress)
    {
        lock (cache) return cache.TryGetValue(hostNameOrAddress, out HostEntry? entry) ? entry : null;
    }

    public void UpdateCache()
    {
        string[] hosts;
        lock (cache) hosts = cache.Keys.ToArray();
        Resolve(hosts);
    }
}
