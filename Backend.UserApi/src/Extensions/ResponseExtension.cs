/*
 * Runs backend HTTP calls and turns their outcome into response objects. Execute awaits the
 * request, times it, and passes the message to a ResponseMapper. When anything fails, Execute
 * builds an empty response holding the timing and address, then hands the exception to
 * PopulateErrorResponse. PopulateErrorResponse sets the error text, result code, metadata and
 * exception according to the exception type.
 */
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Responses;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Backend.UserApi.Extensions;

internal static class ResponseExtension
{
    /// <summary>
    /// A failure in the mapper is handled the same way as a failure in the request. In both cases
    /// the partly mapped result is replaced by a fresh T.
    /// </summary>
    internal static async Task<T> Execute<T>(this Task<HttpResponseMessage> method, Uri address, ResponseMapper<T> responseMapper)
        where T : BaseBackendResponse, new()
    {
        var sw = Stopwatch.StartNew();

        T result = default!;

        try
        {
            try
            {
                var httpResponseMessage = await method.ConfigureAwait(false);
                sw.Stop();

                result = await responseMapper.FromResponse(httpResponseMessage, sw.Elapsed).ConfigureAwait(false);
            }
            catch (Exception)
            {
                sw.Stop();

                result = new T();
                result.Metadata = new HttpMetadata
                {
                    Duration = sw.Elapsed,
                    RequestUri = address
                };

                // Rethrowing sends the exception to the outer handlers. By then result already
                // holds the new T with Duration and RequestUri, so the error is written onto that
                // object.
                throw;
            }
        }
        catch (AggregateException aex)
        {
            // If the task throws an AggregateException, an inner BackendApiRequestException is
            // preferred over other inner exceptions. With no inner exceptions, the aggregate
            // itself is used.
            var exception = aex.InnerExceptions.FirstOrDefault(p => p is BackendApiRequestException) ??
                            aex.InnerExceptions.FirstOrDefault();

            if (exception != null)
            {
                result.PopulateErrorResponse(exception);
            }
            else
            {
                result.PopulateErrorResponse(aex);
            }
        }
        catch (Exception ex)
        {
            result.PopulateErrorResponse(ex);
        }

        return result;
    }

    /// <summary>
    /// Exception first gets the inner exception when there is one. The last two branches then
    /// overwrite it with ex itself, so the HttpRequestException and PingException checks below test
    /// ex, not its inner exception, in those branches.
    /// </summary>
    internal static void PopulateErrorResponse(this BaseResponse response, Exception ex)
    {
        response.Exception = ex.InnerException ?? ex;

        if (response is BaseBackendResponse result)
        {
            result.Metadata ??= new HttpMetadata();

            if (ex is BackendApiRequestException apiEx)
            {
                // The metadata from the exception replaces the object created just above.
                response.Metadata = apiEx.Metadata;

                // Example: with SocketCode ConnectionRefused, the text becomes
                // "SocketError(ConnectionRefused:10061): <message>". A null or Success code leaves
                // just the message.
                result.SetError(apiEx.Metadata.SocketCode is not null and not SocketError.Success
                            ? $"SocketError({apiEx.Metadata.SocketCode}:{(int)apiEx.Metadata.SocketCode}): {apiEx.Message}" : apiEx.Message);

                result.RawResult = apiEx.Message;
                result.Result = apiEx.ToResponseResult();
            }
            else if (ex is BackendAddressBlockedException addrBlockEx)
            {
                result.SetError(addrBlockEx.Message);
                result.Result = ResponseResult.ServerUnavailable;
                result.Metadata.RequestUri = addrBlockEx.Address;
            }
            else if (ex is ApiUnhandledException unhandledEx)
            {
                result.SetError(unhandledEx.Message);
                result.Exception = unhandledEx;
                result.Result = ResponseResult.Error;
                result.Metadata.RequestUri = unhandledEx.ApiAddress;
            }
            else
            {
                result.SetError(ex.Message.Replace(", see inner exception", string.Empty));
                result.Exception = ex;
                result.Result = ResponseResult.Error;
            }

            // A status code from an HttpRequestException is copied only when none is set yet, so a
            // code from BackendApiRequestException metadata is kept.
            if (!result.Metadata.StatusCode.HasValue && response.Exception is HttpRequestException httpRequestException)
            {
                if (httpRequestException.StatusCode.HasValue)
                {
                    result.Metadata.StatusCode = httpRequestException.StatusCode;
                }
            }

            // This check runs last, so a PingException turns any Result set above into
            // NoInternetConnection.
            if (response.Exception is PingException)
            {
                result.Result = ResponseResult.NoInternetConnection;
            }
        }
    }
}
