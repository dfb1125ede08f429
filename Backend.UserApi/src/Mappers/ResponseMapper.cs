/*
 * Adds backend result handling on top of the raw mapper. After the base parse, it reads the
 * RawResult string and maps it case-insensitively through ResponseResultRelation to a
 * ResponseResult. Any error text, or any result other than Ok, becomes an error on the reply.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal abstract class ResponseMapper<T> : RawResponseMapper<T> where T : BaseBackendResponse, new()
{
    protected override T FromResponse(string? content, HttpResponseMessage message)
    {
        try
        {
            var unpacked = base.FromResponse(content, message);

            return Deserialize(content, unpacked);
        }
        catch (SerializationException ex)
        {
            // The fallback reply is created with non-public constructors allowed, and it carries
            // no metadata.
            var response = (T)Activator.CreateInstance(typeof(T), true);
            response.SetError(ex.Message);

            return response;
        }
    }

    private static T Deserialize(string data, T response)
    {
        var result = response.RawResult;

        var parsedResult = ParseResponseResult(result);

        response.SetResult(result, parsedResult);

        // For example, RawResult "TRAFFIC_EXCEED" parses to TrafficExceed, which is not Ok, so
        // that string becomes the error. None, from an empty or unknown string, counts as an error
        // too.
        if (!string.IsNullOrEmpty(response.Error) || response.Result != ResponseResult.Ok)
        {
            var error = response.Error ?? response.RawResult;
            response.SetError(error);
        }

        return response;
    }

    private static ResponseResult ParseResponseResult(string result)
    {
        if (string.IsNullOrEmpty(result))
        {
            return ResponseResult.None;
        }

        var pair = ResponseResultRelation.ResponseResultPairs.FirstOrDefault(x =>
            result.Equals(x.Key, StringComparison.OrdinalIgnoreCase));

        // When nothing matches, FirstOrDefault returns a pair with a null Key, which this check
        // turns into None. Matching ignores case, so "ok" also gives Ok.
        return pair.Key == null ? ResponseResult.None : pair.Value;
    }
}
