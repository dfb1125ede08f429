/*
 * Base for the reply mappers: turns an HTTP reply, or an exception raised while sending, into a T
 * carrying HTTP metadata. The async FromResponse reads the body and hands it to the virtual
 * FromResponse(content, message), which subclasses override and chain to. It then adds parsing
 * time to the request time. The base parse builds metadata first and gives an empty T for empty or
 * non-JSON bodies. Otherwise it deserializes T, and any exception is stored on the returned object
 * instead of thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal abstract class RawResponseMapper<T> where T : BaseResponse, new()
{
    #region Constant Variables

    /// <summary>
    /// CloudFront request-id header; its first value becomes RequestId, otherwise RequestId is an
    /// empty string.
    /// </summary>
    private const string AwsCloudfrontRequestIdHeaderKey = "x-amz-cf-id";

    #endregion

    #region Class Methods

    /// <summary>
    /// Builds a reply for a failed send. A BackendApiRequestException supplies its own metadata. An
    /// HttpRequestException adds its status code when it has one. Any other exception gets empty
    /// metadata.
    /// </summary>
    internal virtual T FromException(Exception ex)
    {
        var response = new T
        {
            Exception = ex
        };

        if (ex is BackendApiRequestException requestException)
        {
            response.Metadata = requestException.Metadata;

            return response;
        }

        response.Metadata = new HttpMetadata();

        if (ex is not HttpRequestException httpRequestException)
        {
            return response;
        }

        if (httpRequestException.StatusCode != null)
        {
            response.Metadata.StatusCode = httpRequestException.StatusCode.Value;
        }

        return response;
    }

    /// <summary>
    /// Duration adds the caller's request time to reading plus parsing time: a 200 ms request
    /// parsed in 5 ms gives 205 ms.
    /// </summary>
    internal async Task<T> FromResponse(HttpResponseMessage message, TimeSpan duration)
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        var content = await message.Content.ReadAsStringAsync().ConfigureAwait(false);

        var parsedResponse = FromResponse(content, message);

        sw.Stop();
        parsedResponse.Metadata.Duration = duration + sw.Elapsed;

        return parsedResponse;
    }

    /// <summary>
    /// Metadata is built before any parsing so that the catch branch can attach it too.
    /// </summary>
    protected virtual T FromResponse(string? content, HttpResponseMessage message)
    {
        HttpMetadata metadata = null;

        try
        {
            // RawError keeps the body of any non-200 reply, so the error text survives even when
            // that body is not JSON.
            metadata = new HttpMetadata
            {
                StatusCode = message.StatusCode,
                RequestId = message.Headers.Contains(AwsCloudfrontRequestIdHeaderKey)
                    ? message.Headers.GetValues(AwsCloudfrontRequestIdHeaderKey).FirstOrDefault()
                    : string.Empty,
                RequestUri = message.RequestMessage.RequestUri,
                RawError = message.StatusCode != System.Net.HttpStatusCode.OK ? content : null
            };

            // An empty or non-JSON body, such as an HTML error page, gives a default T with
            // metadata instead of an exception.
            if (string.IsNullOrEmpty(content) || !IsValidContent(content))
            {
                return new T
                {
                    Metadata = metadata
                };
            }

            // The body was already parsed once by IsValidContent; this second pass reads it into
            // T.
            var serializer = new DataContractJsonSerializer(typeof(T));

            using var ms = new MemoryStream(Encoding.UTF8.GetBytes(content));
            // A body of JSON null yields null here. Setting Metadata then throws, and the catch
            // returns an empty T holding that exception.
            var result = serializer.ReadObject(ms) as T;
            result.Metadata = metadata;

            return result;
        }
        catch (Exception ex)
        {
            // Errors come back on the object rather than being thrown.
            return new T
            {
                Metadata = metadata,
                Exception = ex
            };
        }
    }

    /// <summary>
    /// Tries to read the body as a plain object with the same serializer. Any exception means
    /// invalid, and the parsed value is thrown away.
    /// </summary>
    private static bool IsValidContent(string content)
    {
        try
        {
            using var ms = new MemoryStream(Encoding.UTF8.GetBytes(content));
            var serializer = new DataContractJsonSerializer(typeof(object));
            serializer.ReadObject(ms);

            return true;
        }
        catch
        {
            return false;
        }
    }

    #endregion
}
