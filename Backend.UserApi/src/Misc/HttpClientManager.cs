/*
 * Keeps an ordered list of backend base addresses with a shared current index, warms a DNS
 * resolver's cache for those hosts and a set of public probe hosts, and sends GET and POST
 * requests through a new HttpClient and handler for each call. Initialization must run before
 * anything else, because it stores the resolver that most methods dereference with the
 * null-forgiving operator. Request failures are wrapped in BackendApiRequestException, which
 * carries the elapsed time, the socket error code and any HTTP status. When the custom handler
 * flag is set, each resolved IP is pinned in turn. Reachability is probed by DNS for public hosts
 * and by ICMP ping with a TCP-connect fallback for backends.
 */
using Backend.UserApi.Model;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Model.Network;
using Backend.UserApi.Responses;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;

namespace Backend.UserApi.Misc;

public static partial class HttpClientManager
{
    /// <summary>
    /// Internal property for unit testing usage
    /// </summary>
    internal static readonly List<Uri> BaseAddressesCollection = new();
    /// <summary>
    /// When true, PostWithAddressAsync sends to each resolved IP in turn, CheckInternetConnection
    /// skips the public DNS probe, and TakeNextAddress reads from the resolver cache instead of
    /// resolving.
    /// </summary>
    internal static bool UseCustomHttpClientHandler { get; set; }
    internal static bool UseProxy { get; set; }
    internal static int CurrentBaseUriIndex
    {
        // Comparing with 0 and writing 0 never changes the value, so this is an atomic read that
        // returns the current index.
        get => Interlocked.CompareExchange(ref currentBaseUriIndex, 0, 0);
        set => Interlocked.Exchange(ref currentBaseUriIndex, value);
    }
    /// <summary>
    /// Throws if the collection is empty or the index is past its end, for example after Clear
    /// without a reset.
    /// </summary>
    internal static Uri CurrentBaseUri => BaseAddressesCollection[CurrentBaseUriIndex];

    private const int PingTimeout = 1000;
    private const int TcpConnectionTimeout = 1000;
    /// <summary>
    /// Basic credentials are turned into bytes with this single-byte encoding, so characters beyond
    /// Latin-1 cannot be represented as themselves.
    /// </summary>
    private static readonly System.Text.Encoding BasicAuthEncoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
    /// <summary>
    /// Set as the Timeout of every client built in CreateHttpClient.
    /// </summary>
    private static readonly TimeSpan WaitingTimeBeforeCancelRequest = TimeSpan.FromSeconds(25);
    /// <summary>
    /// Used only as reachability probes by CheckInternetConnection and for cache warming, never as
    /// request targets.
    /// </summary>
    private static readonly List<Uri> InternetCheckAddressesPreset = new()
    {
        new Uri("https://www.google.com/"),
        new Uri("https://www.microsoft.com/"),
        new Uri("https://www.baidu.com/"),
        new Uri("https://www.wikipedia.org/"),
        new Uri("https://geoip.service.example/")
    };
    /// <summary>
    /// Default reserves that InitializeWithBaseAddress places after the base URI.
    /// </summary>
    private static readonly List<Uri> PresetBackendUriCollection = new()
    {
        new Uri("https://d1.cdn.example/"),
        new Uri("https://d2.cdn.example/"),
        new Uri("https://d3.cdn.example/"),
        new Uri("https://api.service.example/")
    };
    private static ILogger? logger;
    private static int currentBaseUriIndex;
    private static IDnsResolver? dnsResolver;

    public static IReadOnlyCollection<Uri> InternetCheckAddresses => InternetCheckAddressesPreset.AsReadOnly();
    public static IReadOnlyCollection<Uri> BackendAddresses
    {
        get
        {
            // Copies the Rotator's sequence, which starts at CurrentBaseUriIndex, into a new list,
            // so callers get a snapshot that later changes to the collection do not affect.
            List<Uri> uris = new();

            using IEnumerator<Uri> enumerator = new Rotator<Uri>(BaseAddressesCollection, CurrentBaseUriIndex).GetEnumerator();
            while (enumerator.MoveNext())
            {
                Uri uri = enumerator.Current;
                uris.Add(uri);
            }

            return uris.AsReadOnly();
        }
    }

    /// <summary>
    /// Important! DNS should be registered first.
    /// </summary>
    /// <param name="baseUri">Should be absolute.</param>
    /// <param name="resolver">DNS resolver.</param>
    internal static void InitializeWithBaseAddress(Uri baseUri, IDnsResolver resolver)
    {
        InitializeWithReserveAddresses(baseUri, PresetBackendUriCollection, resolver);
    }
    /// <summary>
    /// Important! DNS should be registered first.
    /// </summary>
    /// <param name="baseUri">Should be absolute.</param>
    /// <param name="resolver">DNS resolver.</param>
    internal static void InitializeWithReserveAddresses(Uri baseUri, IEnumerable<Uri> reserveUris, IDnsResolver resolver)
    {
        // The base URI comes first and Distinct removes reserves equal to it, so it always ends up
        // at index 0.
        IEnumerable<Uri> uri = new Uri[] { baseUri }.Concat(reserveUris).Distinct();
        // Validation runs before any state changes, so an invalid URI throws
        // AggregateUriValidationException and leaves the previous resolver and addresses in place.
        ValidateUris(uri);

        dnsResolver = resolver;

        BaseAddressesCollection.Clear();
        // The index is reset before refilling so that it points at the new base URI rather than
        // past the end.
        CurrentBaseUriIndex = 0;
        BaseAddressesCollection.AddRange(uri);

        // Best effort: resolver failures are only logged, so initialization succeeds even while
        // offline.
        ResolveAllStoredAddresses();
    }

    internal static void ResolveAllStoredAddresses()
    {
        // Union removes duplicate URIs before projecting to hosts, but two URIs on the same host
        // with different ports or paths still yield that host twice.
        List<string> hosts = BaseAddressesCollection
            .Union(InternetCheckAddressesPreset)
            .Select(x => x.Host).ToList();

        ResolveHostCollection(hosts);
    }

    internal static void UpdateBaseAddress(Uri baseUri)
    {
        ValidateUri(baseUri);

        // A URI already in the list is neither moved nor made current. With [A, B] and index 0,
        // UpdateBaseAddress(B) leaves A current.
        if (BaseAddressesCollection.IndexOf(baseUri) < 0)
        {
            // A new URI goes to the front with the index at 0 and becomes current. Existing
            // entries shift up by one.
            CurrentBaseUriIndex = 0;
            BaseAddressesCollection.Insert(CurrentBaseUriIndex, baseUri);
        }

        ResolveHost(baseUri.Host);
    }

    internal static void UpdateReserveBackendAddresses(IEnumerable<Uri> reserveUris)
    {
        // All-or-nothing: one invalid URI rejects the whole batch before the cache or the list is
        // touched.
        ValidateUris(reserveUris);

        // Update cache first.
        ResolveHostCollection(reserveUris.Select(x => x.Host).ToList());

        // New reserves are appended in order, duplicates are skipped, and CurrentBaseUriIndex is
        // left unchanged.
        foreach (Uri uri in reserveUris)
        {
            if (BaseAddressesCollection.IndexOf(uri) < 0)
            {
                BaseAddressesCollection.Add(uri);
            }
        }
    }

    public static Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content, CancellationToken token)
    {
        return PostAsync(uri, null, content, token);
    }

    public static Task<HttpResponseMessage> PostAsync(Uri uri, string? accessToken, CancellationToken token)
    {
        return PostAsync(uri, accessToken, null, token);
    }

    public static Task<HttpResponseMessage> PostAsync(Uri uri, string? accessToken, HttpContent? content, CancellationToken token)
    {
        return PostAsyncInternal(uri, accessToken, content, null, null, token);
    }

    public static Task<HttpResponseMessage> GetAsync(Uri uri, string? accessToken, CancellationToken token)
    {
        return GetAsyncInternal(uri, accessToken, null, null, token);
    }

    public static async Task<HttpResponseMessage> GetAsync(Uri uri, CancellationToken token)
    {
        // Unlike the other overloads, this calls GetAsyncCore directly, with no access token and
        // no pinned address.
        return await GetAsyncCore(uri, null, null, token).ConfigureAwait(false);
    }

    internal static async Task<HttpResponseMessage> PostWithAddressAsync(Uri uri, HttpContent content, CancellationToken token)
    {
        if (UseCustomHttpClientHandler)
        {
            HostEntry entry = await dnsResolver!
                .ResolveAsync(uri.Host, false, null, null)
                .ConfigureAwait(false);

            Exception? exception = null;
            // Tries each resolved IP in order and returns the first response. Any exception,
            // including cancellation, moves on to the next address, and only the last failure is
            // kept.
            foreach (IPAddress item in entry.AllResolvedAddressList)
            {
                try
                {
                    return await PostAsyncCore(uri, null, item, content, token)
                        .ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }

            // An empty address list and exhausted addresses get different messages, and only the
            // latter carries an inner exception.
            if (exception == null) throw new BackendAddressBlockedException($"The host {uri.Host} has no resolved IP addresses.", uri);
            else throw new BackendAddressBlockedException($"The host {uri.Host} has no available IP addresses.", uri, exception);

        }

        // A fire-and-forget refresh of the cache. ResolveHost swallows every exception, so the
        // background task never faults, and the request itself uses the default handler's own
        // resolution.
        _ = Task.Run(() => ResolveHost(uri.Host));

        return await PostAsyncCore(uri, null, null, content, token)
                  .ConfigureAwait(false);
    }

    public static void CheckInternetConnection()
    {
        Exception? exception = null;

        if (!UseCustomHttpClientHandler)
        {
            foreach (Uri item in InternetCheckAddressesPreset)
            {
                try
                {
                    // One public host resolving is enough to consider the internet reachable.
                    // Failures here never set exception, so they alone cannot make the method
                    // throw.
                    dnsResolver!.Resolve(item.Host, true, null);
                    return;
                }
                catch (OperationCanceledException)
                {
                    continue;
                }
                catch (Exception e)
                {
                    logger?.LogDebug(e, $"Dns resolving issue for preset host: {item.Host}");
                }
            }
        }

        using IEnumerator<Uri> enumerator = new Rotator<Uri>(BaseAddressesCollection, CurrentBaseUriIndex).GetEnumerator();
        // Walks the backends from the current index and pings every resolved IP of each host. The
        // first reachable address returns.
        while (enumerator.MoveNext())
        {
            Uri uri = enumerator.Current;
            try
            {
                foreach (IPAddress address in dnsResolver!.Resolve(uri.Host, false, null)
                                                          .AllResolvedAddressList)
                {
                    try
                    {
                        Ping(uri, address);
                        return;
                    }
                    catch (Exception e)
                    {
                        logger?.LogDebug(e, $"Ping to address '{address}' failed");
                        exception = e;
                    }
                }
            }
            catch (Exception e)
            {
                logger?.LogDebug(e, "Failed to get cached resolved addresses for domain '" + uri.Host);
                exception = e;
            }
        }

        // Rethrows the last failure with its original stack trace. With an empty backend list
        // nothing has failed, so the method returns normally.
        if (exception != null) ExceptionDispatchInfo.Capture(exception).Throw();
    }

    /// <summary>
    /// Collects every failure instead of stopping at the first. A non-validation exception is
    /// wrapped at the inner catch, and that throw lands in the outer catch, so it ends up in the
    /// list too.
    /// </summary>
    public static void ValidateUris(IEnumerable<Uri> uris)
    {
        List<Exception> exceptions = new();

        foreach (Uri item in uris)
        {
            try
            {
                try
                {
                    ValidateUri(item);
                }
                catch (UriValidationException e)
                {
                    exceptions.Add(e);
                }
                catch (Exception e)
                {
                    throw new UriValidationException(item.ToString(), e.Message, e);
                }
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }
        }

        if(exceptions.Count > 0)
        {
            throw new AggregateUriValidationException("Uris validation failed", exceptions);
        }
    }

    public static void ValidateUri(Uri uri)
    {
        // Checked first because reading Scheme on a relative Uri throws InvalidOperationException.
        if (uri.IsAbsoluteUri == false)
        {
            throw new UriValidationException(uri.ToString(), "It's not absolute uri.");
        }

        switch (uri.Scheme)
        {
            case "http":
            case "https":
                break;
            default:
                throw new UriValidationException(uri.ToString(), "Unsupported uri scheme '" + uri.Scheme + "'");
        }
    }

    /// <summary>
    /// Nothing escapes this method. Even a null resolver causes a NullReferenceException that is
    /// caught and logged, and cancellation is dropped silently.
    /// </summary>
    private static void ResolveHost(string host)
    {
        try
        {
            dnsResolver!.Resolve(host, false, null);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            logger?.LogDebug(e, "Dns resolving issue for host: " + host);
        }
    }

    private static void ResolveHostCollection(List<string> hosts)
    {
        try
        {
            dnsResolver!.Resolve(hosts, false, null );
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            logger?.LogDebug(e, "Dns resolving issue for hosts: " + String.Join(", ", hosts));
        }
    }

    public static void RegisterLogger(ILoggerFactory? factory)
    {
        // A null factory sets the logger to null, which silences all debug logging here.
        logger = factory?.CreateLogger(typeof(HttpClientManager).FullName ?? nameof(HttpClientManager));
    }

    private static void Ping(Uri uri, IPAddress address)
    {
        IPStatus? result;

        int GetPort(string protocol)
        {
            return protocol switch
            {
                "https" => 443,
                "http" => 80,
                _ => throw new InvalidOperationException("Unexpected protocol: " + protocol),
            };
        }

        try
        {
            using Ping pingSender = new();

            // A null reply leaves the status null, which is treated the same as a failed ping.
            result = pingSender.Send(address, PingTimeout)?.Status;
        }
        catch (Exception ex)
        {
            logger?.LogDebug(ex, $"Ping to address {address} failed");
            result = null;
        }

        // The TCP fallback runs when ICMP failed, threw or returned no reply.
        if (result is null or not IPStatus.Success)
        {
            try
            {
                // An unsupported scheme throws here, is logged below, and leaves the result
                // failed.
                int port = GetPort(uri.Scheme);

                using TcpClient tcpClient = new();

                IAsyncResult asyncResult = tcpClient.BeginConnect(address, port, null, null);
                // The wait is bounded by TcpConnectionTimeout, so a silent host costs about one
                // second per address.
                bool isConnected = asyncResult.AsyncWaitHandle.WaitOne(TcpConnectionTimeout, true);

                if (isConnected)
                {
                    result = IPStatus.Success;
                    tcpClient.EndConnect(asyncResult);
                }
            }
            catch (Exception ex)
            {
                logger?.LogDebug(ex, $"TcpPing to address {address} failed");
            }
        }

        if (result is null or not IPStatus.Success)
        {
            // When both probes gave no status, the reason in the message is empty.
            throw new PingException($"Ping to address {address} failed with reason '{result}'");
        }
    }

    /// <summary>
    /// Advances the rotator until a backend host resolves and returns its entry. The list is passed
    /// by ref and created lazily, so failures accumulate across calls. When the rotator is
    /// exhausted, the index is reset to 0 and an AggregateException is thrown if any failures were
    /// gathered, otherwise BackendAddressBlockedException.
    /// </summary>
    private static HostEntry? TakeNextAddress(Uri uri, Rotator<Uri> backendAddressRotator, ref List<Exception>? aggregateExceptions, bool useCustomHttpClientHandler)
    {
        HostEntry? domain = null;

        do
        {
            if (backendAddressRotator.MoveNext() == false)
            {
                CurrentBaseUriIndex = 0;

                if(aggregateExceptions != null)
                {
                    throw new AggregateException($"All available backend addresses ({string.Join(", ", BaseAddressesCollection)}) are blocked. CustomHttpClientHandler state: {useCustomHttpClientHandler}.", aggregateExceptions);
                }

                throw new BackendAddressBlockedException($"All available backend addresses ({string.Join(", ", BaseAddressesCollection)}) are blocked. CustomHttpClientHandler state: {useCustomHttpClientHandler}.", uri);
            }

            try
            {
                domain = UseCustomHttpClientHandler
                ? dnsResolver!.FromCache(backendAddressRotator.Current.Host)
                : dnsResolver!.Resolve(backendAddressRotator.Current.Host, false, null);
            }
            catch (Exception ex)
            {
                HttpMetadata metadata = new()
                {
                    Duration = TimeSpan.Zero,
                    RequestUri = backendAddressRotator.CurrentOrDefault() ?? uri,
                    SocketCode = ex is SocketException ? ((SocketException)ex).SocketErrorCode : (ex.InnerException as SocketException)?.SocketErrorCode
                };

                // HostNotFound triggers a connectivity check. If that check fails, its exception
                // leaves this method at once instead of going on to the next backend.
                if (metadata.SocketCode == System.Net.Sockets.SocketError.HostNotFound)
                {
                    CheckInternetConnection(metadata);
                }

                try
                {
                    // Throwing and catching gives the exception a stack trace before it is stored.
                    throw new BackendApiRequestException(metadata, ex);
                }
                catch (BackendApiRequestException e)
                {
                    if (aggregateExceptions == null)
                    {
                        aggregateExceptions = new() { e };
                    }
                    else
                    {
                        aggregateExceptions.Add(e);
                    }
                }
                catch
                {
                    throw;
                }
            }

        } while (domain == null);
        return domain;
    }

    private static void CheckInternetConnection(HttpMetadata metadata)
    {
        try
        {
            CheckInternetConnection();
        }
        catch (Exception ex)
        {
            // The socket code is replaced by the check's own code, or set to null when the check
            // failed for a non-socket reason.
            metadata.SocketCode = ex is SocketException ? ((SocketException)ex).SocketErrorCode : null;
            throw new BackendApiRequestException(metadata, ex);
        }
    }

    /// <summary>
    /// A new handler and client are disposed after each call. The default completion option buffers
    /// the response body, so it remains readable after disposal.
    /// </summary>
    private static async Task<HttpResponseMessage> PostAsyncCore(Uri uri, string? accessToken, IPAddress? address, HttpContent? content, CancellationToken token)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();

        try
        {
            using HttpClientHandler handler = CreateHandler(address);

            using HttpClient httpClient = CreateHttpClient(handler, uri, accessToken);

            return await httpClient.PostAsync(uri, content, token)
                                   .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            stopwatch.Stop();

            // Every exception is wrapped, timeouts and cancellation included. Non-success
            // responses are returned rather than thrown, because EnsureSuccessStatusCode is never
            // called.
            HttpRequestException? httpRequestException = ex as HttpRequestException;

            var metadata = new HttpMetadata
            {
                Duration = stopwatch.Elapsed,
                RequestUri = uri,
                SocketCode = ex is SocketException ? ((SocketException)ex).SocketErrorCode : (ex.InnerException as SocketException)?.SocketErrorCode
            };

            if (httpRequestException != null)
            {
                if (httpRequestException.StatusCode is not null)
                {
                    metadata.StatusCode = httpRequestException.StatusCode;
                }
            }

            throw new BackendApiRequestException(metadata, ex);
        }
    }

    /// <summary>
    /// Same wrapping as PostAsyncCore, for GET.
    /// </summary>
    private static async Task<HttpResponseMessage> GetAsyncCore(Uri uri, string? accessToken, IPAddress? address, CancellationToken token)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();

        try
        {
            using HttpClientHandler handler = CreateHandler(address);

            using HttpClient httpClient = CreateHttpClient(handler, uri, accessToken);

            return await httpClient.GetAsync(uri, token)
                                   .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            stopwatch.Stop();

            HttpRequestException? httpRequestException = ex as HttpRequestException;

            var metadata = new HttpMetadata
            {
                Duration = stopwatch.Elapsed,
                RequestUri = uri,
                SocketCode = ex is SocketException ? ((SocketException)ex).SocketErrorCode : (ex.InnerException as SocketException)?.SocketErrorCode
            };

            if (httpRequestException != null)
            {
                if (httpRequestException.StatusCode is not null)
                {
                    metadata.StatusCode = httpRequestException.StatusCode;
                }
            }

            throw new BackendApiRequestException(metadata, ex);
        }
    }

    private static HttpClientHandler CreateHandler(IPAddress? address)
    {
        // With an address, the callback returns that same IP for any host, which pins the
        // connection to it. The proxy setting applies to both kinds of handler.
        var handler = address == null
                    ? new HttpClientHandler()
                    : new CustomHttpClientHandler(host => address);

        handler.UseProxy = UseProxy;

        return handler;
    }

    private static HttpClient CreateHttpClient(HttpClientHandler handler, Uri uri, string? accessToken)
    {
        HttpClient httpClient = new(handler);

        // An access token and URI user info together are rejected, so only one Authorization
        // header can be added.
        if (!string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(uri.UserInfo))
        {
            throw new NotSupportedException("Backend request should not use Bearer and Basic authorizations together.");
        }

        if (!string.IsNullOrEmpty(accessToken))
        {
            httpClient.AddBearerAuthHeader(accessToken);
        }

        if (!string.IsNullOrEmpty(uri.UserInfo))
        {
            httpClient.AddBasicAuthHeader(uri.UserInfo);
        }

        httpClient.Timeout = WaitingTimeBeforeCancelRequest;

        return httpClient;
    }

    private static void AddBearerAuthHeader(this HttpClient httpClient, string accessToken)
    {
        if (string.IsNullOrEmpty(accessToken))
        {
            return;
        }

        httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
    }

    private static void AddBasicAuthHeader(this HttpClient httpClient, string userInfo)
    {
        if (string.IsNullOrEmpty(userInfo))
        {
            return;
        }

        // User info "user:p%40ss" is unescaped to "user:p@ss", encoded as ISO-8859-1 and then
        // Base64-encoded.
        httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + Convert.ToBase64String(BasicAuthEncoding.GetBytes(Uri.UnescapeDataString(userInfo))));
    }

    private static Uri PatchAddress(Uri oldUri, HostEntry domain)
    {
        UriBuilder builder = new(oldUri)
        {
            Host = domain.HostName
        };

        return builder.Uri;
    }
}
