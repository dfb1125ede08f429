/*
 * After the shared mapping, resolves the reply's protocol string into a ProtocolType. It matches
 * by network type first, then by type name, and an unknown string gives null.
 */
using System.Net.Http;
using Backend.UserApi.Misc;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class CredentialsResponseMapper : ResponseMapper<CredentialsResponse>
{
    protected override CredentialsResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);
        response.ProtocolType = ProtocolType.Parse(response.Protocol);

        return response;
    }
}
