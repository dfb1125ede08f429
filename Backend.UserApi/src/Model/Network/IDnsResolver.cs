/*
 * Resolves host names to HostEntry values, asynchronously or synchronously, for one host or many.
 * Only the single-host overloads accept custom DNS servers. noCache and timeout are optional
 * everywhere.
 */
using System.Net;

namespace Backend.UserApi.Model.Network;

public interface IDnsResolver
{
    Task<HostEntry> ResolveAsync(
        string hostNameOrAddress,
        bool noCache = false,
        int? timeout = default,
        IEnumerable<IPAddress>? dnsServers = null);

    Task<IEnumerable<HostEntry>> ResolveAsync(
        IEnumerable<string> hostNamesOrAddresses,
        bool noCache = false,
        int? timeout = default);

    HostEntry Resolve(
        string hostNameOrAddress,
        bool noCache = false,
        int? timeout = default,
        IEnumerable<IPAddress>? dnsServers = null);

    IEnumerable<HostEntry> Resolve(
        IEnumerable<string> hostNamesOrAddresses,
        bool noCache = false,
        int? timeout = default);

    /// <summary>
    /// Looks up a host in the cache only; the return type allows null.
    /// </summary>
    HostEntry? FromCache(string hostNameOrAddress);

    void UpdateCache();
}
