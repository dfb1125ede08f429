/*
 * After the shared mapping, pulls every quoted string out of the raw body and stores them in
 * Config as key/value pairs, taken two at a time in order. It does nothing when deserializing
 * failed.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class ConfigResponseMapper : ResponseMapper<ConfigResponse>
{
    #region Class Methods

    protected override ConfigResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        if (!response.DeserializingSucceeded)
        {
            return response;
        }

        ParseValues(response, content);

        return response;
    }

    private static void ParseValues(ConfigResponse response, string data)
    {
        // Matches single- or double-quoted strings with backslash escapes inside. Each match keeps
        // its quotes, so {"a":"b"} stores key "\"a\"" with value "\"b\"".
        var regex = new Regex("([\"'])(?:(?=(\\\\?))\\2.)*?\\1");
        var matches = regex.Matches(data);

        // A trailing unpaired match is skipped. A repeated key keeps its last value.
        for (var i = 0; i + 1 < matches.Count; i = i + 2)
        {
            // Pairs go strictly by position, so a key maps to its value only when each quoted key
            // is directly followed by a quoted value.
            response.Config[matches[i].Value] = matches[i + 1].Value;
        }
    }

    #endregion
}
