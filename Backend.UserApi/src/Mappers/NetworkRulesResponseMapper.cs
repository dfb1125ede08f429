/*
 * Keeps the whole raw body as the Rules text, but only when the shared mapper deserialized it
 * without error. Otherwise Rules is left unset.
 */
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class NetworkRulesResponseMapper : ResponseMapper<NetworkRulesResponse>
{
    #region Class Methods

    protected override NetworkRulesResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        if (!response.DeserializingSucceeded)
        {
            return response;
        }

        response.Rules = content;

        return response;
    }

    #endregion
}
