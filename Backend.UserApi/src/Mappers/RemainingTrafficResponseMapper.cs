using System.Net.Http;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

/// <summary>
/// An "unlimited" result is a success case here, not just a status.
/// </summary>
internal sealed class RemainingTrafficResponseMapper : ResponseMapper<RemainingTrafficResponse>
{
    #region Class Methods

    protected override RemainingTrafficResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);
        response.IsUnlimited = response.Result == ResponseResult.Unlimited;

        // The base mapper takes every result but Ok as an error; unlimited traffic is a success.
        if (response.IsUnlimited && response.Error == response.RawResult)
        {
            response.Error = null;
            response.DeserializingSucceeded = true;
        }

        return response;
    }

    #endregion
}
