/*
 * Copies the subscriber's carrier, limits, counts, name and id up onto the reply's own fields.
 * Then, if the subscriber's social data holds a Firebase string, it parses that string as JSON
 * into a Firebase object.
 */
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using Backend.UserApi.Model.UserInfo;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class CurrentResponseMapper : ResponseMapper<CurrentResponse>
{
    #region Class Methods

    protected override CurrentResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);
        response.CarrierId = response.Subscriber?.CarrierId;
        response.CarrierName = response.Subscriber?.CarrierName;
        // -1 marks a value the reply did not carry, because Subscriber or its Bundle is missing.
        // Carrier fields and name stay null instead.
        response.DevicesLimit = response.Subscriber?.Bundle?.DeviceLimit ?? -1;
        response.SessionsLimit = response.Subscriber?.Bundle?.SessionLimit ?? -1;
        response.ActivatedDevices = response.Subscriber?.ActivatedDevices ?? -1;
        response.ActiveSessions = response.Subscriber?.ActiveSessions ?? -1;
        response.Name = response.Subscriber?.Name;
        response.UserId = response.Subscriber?.Id ?? -1;

        // Returns early when there is no subscriber or the Firebase string is null or empty.
        if (string.IsNullOrEmpty(response.Subscriber?.Social.FirebaseString))
        {
            return response;
        }

        // The string is encoded as UTF-16. The serializer's JSON reader accepts UTF-16 as well as
        // UTF-8.
        using var ms = new MemoryStream(Encoding.Unicode.GetBytes(response.Subscriber.Social.FirebaseString));
        var serializer = new DataContractJsonSerializer(typeof(Firebase));
        response.Subscriber.Social.Firebase = (Firebase)serializer.ReadObject(ms);

        return response;
    }

    #endregion
}
