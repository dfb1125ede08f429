/*
 * Builds query strings on URIs one parameter at a time. Empty values are dropped, and
 * BuildUrlParameters also leaves out access_token.
 */
using Backend.UserApi.Misc;
using System.Net;
using System.Text;

namespace Backend.UserApi.Extensions;

internal static class UriExtension
{
    internal static Uri AddParameter(this Uri url, string paramName, object? paramValue)
    {
        var uriBuilder = new UriBuilder(url);

        var sb = new StringBuilder();

        string query = uriBuilder.Query.TrimStart('?');
        string value = (paramValue?.ToString() ?? string.Empty);

        var valueToSend = WebUtility.UrlEncode(value);

        if (string.IsNullOrEmpty(query))
        {
            sb.Append(paramName);
            sb.Append('=');
            sb.Append(valueToSend);
        }
        else
        {
            sb.Append(query);
            sb.Append('&');
            sb.Append(paramName);
            sb.Append('=');
            sb.Append(valueToSend);
        }

        uriBuilder.Query = null;
        uriBuilder.Query = sb.ToString();

        return uriBuilder.Uri;
    }

    /// <summary>
    /// Both null and a value whose ToString is empty return the URI unchanged.
    /// </summary>
    internal static Uri AddParameterIfNotNull(this Uri url, string paramName, object? paramValue)
    {
        if (paramValue == null || (string.IsNullOrEmpty(paramValue.ToString())))
        {
            return url;
        }

        return AddParameter(url, paramName, paramValue);
    }

    internal static Uri BuildUrlParameters(this Uri url, params QueryKeyValue?[] keys)
    {
        // Entries are applied in order, each to the URI from the step before. Null entries and the
        // access_token key are never added to the URL.
        return keys.Where(x => x != null && x.Key != "access_token")
            .Aggregate(
                url, (current, key) => current.AddParameterIfNotNull(key!.Key, key.Value));
    }
}
