/*
 * Turns parameter objects into the forms the backend calls need. AttributesToString builds a
 * log-style text from marked properties. The WireGuard overloads each copy fields into a request
 * model and serialize it to a JSON string. The login overload builds a form-style dictionary. Each
 * method only reads its input and returns a new value.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Constants;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Wireguard;
using Backend.UserApi.Parameters;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Backend.UserApi.Extensions;

internal static class ParamExtension
{
    /// <summary>
    /// Only public properties marked with StringifyIncludedAttribute are read. A property whose
    /// value is null is skipped entirely, so it leaves no "Name=" pair in the text.
    /// </summary>
    internal static string AttributesToString(this object obj)
    {
        var properties = obj.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(StringifyIncludedAttribute)));

        var result = new StringBuilder();
        foreach (var p in properties)
        {
            var value = p.GetValue(obj);

            if (value != null)
            {
                p.GetCustomAttribute<StringifyIncludedAttribute>();
                var valueStr = value.ToString();
                // Every pair is written with a leading space and invariant culture, so number
                // formatting does not depend on the machine locale.
                result.AppendFormat(CultureInfo.InvariantCulture, " {0}={1}", p.Name, valueStr);
            }
        }

        // Trim removes the leading space of the first pair. For example, Name="a" and Port=5 give
        // "Name=a Port=5". If nothing qualifies, the result is an empty string.
        return result.ToString().Trim();
    }

    /// <summary>
    /// When PersonalBridgeNodes is null, NextHopes stays null and is not an empty array. Each node
    /// is converted with its ToString.
    /// </summary>
    internal static string SerializeRequest(this WireguardConnectParams parameters)
    {
        var request = new WireguardConnectRequest
        {
            ClientPublicKey = parameters.PublicKey,
            UserName = parameters.UserName,
            Password = parameters.Password,
            AccessToken = parameters.AccessToken,
            NextHopes = parameters.PersonalBridgeNodes?.Select(p => p.ToString()).ToArray(),
        };

        var serializer = new DataContractJsonSerializer(typeof(WireguardConnectRequest));

        using (var stream = new MemoryStream())
        {
            serializer.WriteObject(stream, request);

            // DataContractJsonSerializer writes UTF-8 bytes into the stream. Decoding them as
            // UTF-8 gives the JSON text.
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    internal static string SerializeRequest(this WireguardSessionParams parameters)
    {
        var request = new WireguardSessionRequest
        {
            SessionId = parameters.SessionId,
            UserName = parameters.UserName,
            Password = parameters.Password,
            AccessToken = parameters.AccessToken
        };

        var serializer = new DataContractJsonSerializer(typeof(WireguardSessionRequest));

        using (var stream = new MemoryStream())
        {
            serializer.WriteObject(stream, request);

            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    internal static string SerializeRequest(this WireguardWatchParams parameters)
    {
        var request = new WireguardWatchRequest
        {
            SessionId = parameters.SessionId
        };

        var serializer = new DataContractJsonSerializer(typeof(WireguardWatchRequest));

        using (var stream = new MemoryStream())
        {
            serializer.WriteObject(stream, request);

            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    /// <summary>
    /// Optional values are added only when they are non-null, so a null never becomes a key with an
    /// empty value. Each key is a distinct literal, so Add cannot throw on a duplicate. Unlike
    /// BuildUrlParameters, this dictionary does include access_token.
    /// </summary>
    internal static Dictionary<string, string> SerializeRequest(this LoginParams parameters)
    {
        var result = new Dictionary<string, string>();

        if (parameters.AccessToken != null)
        {
            result.Add("access_token", parameters.AccessToken);
        }

        // auth_method is always present. If no method is given, it falls back to the Anonymous
        // method.
        result.Add("auth_method", parameters.AuthenticationMethod != null ? parameters.AuthenticationMethod.Method :
            Misc.AuthenticationMethod.Anonymous.Method);

        if (parameters.DeviceId != null)
        {
            result.Add("device_id", parameters.DeviceId);
        }

        // device_type is always sent with the fixed Windows value, whatever the parameters hold.
        result.Add("device_type", DeviceType.Windows);

        if (parameters.DeviceName != null)
        {
            result.Add("device_name", parameters.DeviceName);
        }

        if (parameters.CarrierId != null)
        {
            result.Add("carrier_id", parameters.CarrierId);
        }

        if (parameters.Mcc != null)
        {
            result.Add("mcc", parameters.Mcc);
        }

        if (parameters.Mnc != null)
        {
            result.Add("mnc", parameters.Mnc);
        }

        if (parameters.Email != null)
        {
            result.Add("email", parameters.Email);
        }

        if (parameters.Idfa != null)
        {
            result.Add("idfa", parameters.Idfa);
        }

        if (parameters.TimeZone != null)
        {
            result.Add("tz", parameters.TimeZone);
        }

        if (parameters.Language != null)
        {
            result.Add("language", parameters.Language);
        }

        if (parameters.Country != null)
        {
            result.Add("country", parameters.Country);
        }

        return result;
    }
}
