/*
 * When deserializing succeeded, keeps the raw body as PatchData. It also copies application
 * versions, download and purchase addresses, support emails, backend addresses and file-list
 * hashes from the nested Application and Files onto the reply's flat fields. A missing Application
 * or Files leaves the matching fields null.
 */
using System.Linq;
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class RemoteConfigResponseMapper : ResponseMapper<RemoteConfigResponse>
{
    protected override RemoteConfigResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        if (!response.DeserializingSucceeded)
        {
            return response;
        }

        response.PatchData = content;
        response.SupportEmails = response.Application?.SupportEmails;
        response.CurrentVersion = response.Application?.CurrentVersion;
        response.DownloadAddress = response.Application?.DownloadUrl;
        response.CurrentVersionDebug = response.Application?.CurrentVersionDebug;
        response.DownloadAddressDebug = response.Application?.DownloadUrlDebug;
        response.PurchasePageAddress = response.Application?.PurchasePageUrl;
        // Keeps only each entry's BackendAddress, in order. It stays null when Application or its
        // list is missing.
        response.BackendAddresses = response.Application?.BackendAddresses?.Select(x => x.BackendAddress).ToList();
        response.ByPassHash = response.Files?.ByPassListHash;
        response.ClientNetworksListHash = response.Files?.ClientNetworkListHash;

        return response;
    }
}
