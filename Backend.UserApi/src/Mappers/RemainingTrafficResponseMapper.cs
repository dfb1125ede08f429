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

        return response;
    }

    #endregion
}
