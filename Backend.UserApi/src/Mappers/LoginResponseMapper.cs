/*
 * After the shared mapping, copies the logged-in subscriber's carrier, device and session limits
 * and counts, name and id from the nested Subscriber onto the reply's flat fields.
 */
using System.Net.Http;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class LoginResponseMapper : ResponseMapper<LoginResponse>
{
    protected override LoginResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);
        response.CarrierId = response.Subscriber?.CarrierId;
        response.CarrierName = response.Subscriber?.CarrierName;
        // A value missing because Subscriber or Bundle is null becomes -1. Carrier and name stay
        // null.
        response.DevicesLimit = response.Subscriber?.Bundle?.DeviceLimit ?? -1;
        response.SessionsLimit = response.Subscriber?.Bundle?.SessionLimit ?? -1;
        response.ActivatedDevices = response.Subscriber?.ActivatedDevices ?? -1;
        response.ActiveSessions = response.Subscriber?.ActiveSessions ?? -1;
        response.Name = response.Subscriber?.Name;
        response.UserId = response.Subscriber?.Id ?? -1;

        return response;
    }
}
