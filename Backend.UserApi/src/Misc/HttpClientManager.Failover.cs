using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Model.Network;
using Microsoft.Extensions.Logging;
using System.Net;

namespace Backend.UserApi.Misc;

public static partial class HttpClientManager
{
    private static Task<HttpResponseMessage> PostAsyncInternal(Uri uri, string? accessToken, HttpContent? content, Rotator<Uri>? backendAddressRotator, List<Exception>? aggregateExceptions, CancellationToken token)
    {
        return SendWithFailoverAsync(uri, backendAddressRotator, aggregateExceptions, token,
            (target, address) => PostAsyncCore(target, accessToken, address, content, token));
    }

    private static Task<HttpResponseMessage> GetAsyncInternal(Uri uri, string? accessToken, Rotator<Uri>? backendAddressRotator, List<Exception>? aggregateExceptions, CancellationToken token)
    {
        return SendWithFailoverAsync(uri, backendAddressRotator, aggregateExceptions, token,
            (target, address) => GetAsyncCore(target, accessToken, address, token));
    }

    /// <summary>
    /// Tries the backend addresses in turn, from the current one on, moving the request to the next
    /// host when one fails to answer. The address that answers becomes current. When every address
    /// fails, TakeNextAddress throws with the failures collected. A cancelled token ends the walk.
    /// </summary>
    private static async Task<HttpResponseMessage> SendWithFailoverAsync(Uri uri, Rotator<Uri>? backendAddressRotator, List<Exception>? aggregateExceptions, CancellationToken token, Func<Uri, IPAddress?, Task<HttpResponseMessage>> send)
    {
        using Rotator<Uri> rotator = backendAddressRotator ?? new Rotator<Uri>(BaseAddressesCollection, CurrentBaseUriIndex);
        // Read once, so every host in this walk is tried the same way even if the setting changes
        // while the request is running.
        bool useCustomHttpClientHandler = UseCustomHttpClientHandler;

        while (true)
        {
            // The loop has no exit of its own. It ends on a response, when TakeNextAddress throws
            // once every address has failed, or on an exception the catch below lets through.
            HostEntry domain = TakeNextAddress(uri, rotator, ref aggregateExceptions, useCustomHttpClientHandler)!;
            Uri target = PatchAddress(uri, domain);

            // With the custom handler, each resolved address of the host is tried in turn.
            // Otherwise a single null entry lets the default handler resolve the name itself.
            IEnumerable<IPAddress?> addresses = useCustomHttpClientHandler
                ? domain.AllResolvedAddressList
                : new IPAddress?[] { null };

            foreach (IPAddress? address in addresses)
            {
                try
                {
                    // Only BackendApiRequestException is caught, and only while the token is not
                    // cancelled. Any other exception, or any failure after cancellation, ends the
                    // walk.
                    HttpResponseMessage response = await send(target, address).ConfigureAwait(false);
                    // Only an answering host becomes current; failed hosts never move the shared
                    // index.
                    CurrentBaseUriIndex = rotator.Index;
                    return response;
                }
                catch (BackendApiRequestException e) when (!token.IsCancellationRequested)
                {
                    logger?.LogDebug(e, $"Request to '{target.GetLeftPart(UriPartial.Path)}' via '{address}' failed");
                    (aggregateExceptions ??= new()).Add(e);
                }
            }
        }
    }
}
