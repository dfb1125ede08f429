/*
 * Sets IsPurchased only when the shared result parsing gave Ok. It records an error when the raw
 * body has no result field at all.
 */
using System.Net.Http;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class PurchaseResponseMapper : ResponseMapper<PurchaseResponse>
{
    protected override PurchaseResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        // This is a plain substring test: it needs the exact text "result": with no space before
        // the colon.
        if (!content.Contains("\"result\":"))
        {
            response.SetError("Response returned no result");
        }

        response.IsPurchased = response.Result == ResponseResult.Ok;

        return response;
    }
}
