/*
 * Turns a plain-text reply into a list of domains, one per line. It first lets the shared mapper
 * fill in the status and metadata, because the body is a list and not a JSON object.
 */
using System;
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class BypassDomainsResponseMapper : ResponseMapper<BypassDomainsResponse>
{
    #region Constant Variables

    internal static readonly char[] NewLineSeparator = { '\n' };

    #endregion

    #region Class Methods

    protected override BypassDomainsResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        // A list file carries no result string: only a 200 reply with a body goes on.
        if (response.Metadata?.StatusCode != System.Net.HttpStatusCode.OK || string.IsNullOrEmpty(content))
        {
            return response;
        }

        // Empty lines are dropped, so "a.com\n\nb.com\n" gives two domains. Only '\n' splits, so a
        // '\r' before a newline stays on its entry.
        var domains = content.Split(NewLineSeparator, StringSplitOptions.RemoveEmptyEntries);

        response.Domains = [.. domains];
        // Ok is set here because the shared mapper finds no result string in a list body.
        response.SetResult(response.RawResult, Model.Enums.ResponseResult.Ok);

        return response;
    }

    #endregion
}
