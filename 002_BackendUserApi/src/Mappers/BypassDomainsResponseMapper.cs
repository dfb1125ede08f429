using System;
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

/// <summary>
/// Parses a plain-text body holding one domain per line.
/// </summary>
internal sealed class BypassDomainsResponseMapper : ResponseMapper<BypassDomainsResponse>
{
    #region Constant Variables

    internal static readonly char[] NewLineSeparator = { '\n' };

    #endregion

    #region Class Methods

    protected override BypassDomainsResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        // This goes on when either deserialization or the request succeeded.
        if (response is not { DeserializingSucceeded: true } && response is not { RequestSucceeded: true })
        {
            return response;
        }

        if (string.IsNullOrEmpty(content))
        {
            return response;
        }

        // Empty lines are dropped. A line ending in "\r" keeps that "\r".
        var domains = content.Split(NewLineSeparator, StringSplitOptions.RemoveEmptyEntries);

        response.Domains = [.. domains];

        return response;
    }

    #endregion
}
