/*
 * Fluent helpers that put a backend response into an error state and return the same instance, so
 * calls can be chained.
 */
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Extensions;

internal static class ResultExtension
{
    internal static T SetErrorState<T>(this T requestResult, string? errorMessage = null)
        where T : BaseBackendResponse
    {
        requestResult.SetError(errorMessage);

        return requestResult;
    }

    internal static T SetNotRespondingErrorState<T>(this T requestResult, string? errorMessage = null)
        where T : BaseBackendResponse
    {
        var result = (BaseBackendResponse)requestResult;

        result.SetError(errorMessage);

        // Result is assigned after SetError, so NotResponding is the value that remains.
        result.Result = ResponseResult.NotResponding;

        return requestResult;
    }
}
