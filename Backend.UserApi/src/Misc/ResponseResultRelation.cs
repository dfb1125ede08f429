/*
 * Table from the backend's result strings to ResponseResult values. ResponseMapper searches it
 * with a case-insensitive match and takes the first hit. Two spellings, "INTERNAL_SERVER_ERROR"
 * and "Internal Server Error", both give InternalServerError. "UNAUTHORIZED" and "NOT_AUTHORIZED"
 * map to two separate values. A string found nowhere in the table becomes None in the mapper. The
 * struct carries no instance data and serves only as a holder for this static table.
 */
using System.Collections.Generic;
using Backend.UserApi.Model.Enums;

namespace Backend.UserApi.Misc;

internal struct ResponseResultRelation
{
    #region Class Properties

    /// <summary>
    /// The property is expression-bodied, so each read builds a new array. A caller that changes
    /// the array it got leaves later reads unaffected.
    /// </summary>
    internal static KeyValuePair<string, ResponseResult>[] ResponseResultPairs =>
        new[]
        {
            new KeyValuePair<string, ResponseResult>("OK", ResponseResult.Ok),
            new KeyValuePair<string, ResponseResult>("NOT_AUTHORIZED", ResponseResult.NotAuthorized),
            new KeyValuePair<string, ResponseResult>("DEVICES_EXCEED", ResponseResult.DevicesExceed),
            new KeyValuePair<string, ResponseResult>("SESSIONS_EXCEED", ResponseResult.SessionsExceed),
            new KeyValuePair<string, ResponseResult>("NOT_FOUND", ResponseResult.NotFound),
            new KeyValuePair<string, ResponseResult>("INVALID", ResponseResult.Invalid),
            new KeyValuePair<string, ResponseResult>("FORBIDDEN", ResponseResult.Forbidden),
            new KeyValuePair<string, ResponseResult>("SERVER_UNAVAILABLE", ResponseResult.ServerUnavailable),
            new KeyValuePair<string, ResponseResult>("TRAFFIC_EXCEED", ResponseResult.TrafficExceed),
            new KeyValuePair<string, ResponseResult>("INTERNAL_SERVER_ERROR", ResponseResult.InternalServerError),
            new KeyValuePair<string, ResponseResult>("Internal Server Error", ResponseResult.InternalServerError),
            new KeyValuePair<string, ResponseResult>("UNLIMITED", ResponseResult.Unlimited),
            new KeyValuePair<string, ResponseResult>("USER_SUSPENDED", ResponseResult.UserSuspended),
            new KeyValuePair<string, ResponseResult>("BAD_REQUEST", ResponseResult.BadRequest),
            new KeyValuePair<string, ResponseResult>("OAUTH_ERROR", ResponseResult.OauthError),
            new KeyValuePair<string, ResponseResult>("REQUEST_LIMIT_EXCEED", ResponseResult.RequestLimitExceed),
            new KeyValuePair<string, ResponseResult>("CARRIER_DISABLED", ResponseResult.CarrierDisabled),
            new KeyValuePair<string, ResponseResult>("AUTH_FAILED", ResponseResult.AuthFailed),
            new KeyValuePair<string, ResponseResult>("INVALID_DEVICE_ID", ResponseResult.InvalidDeviceId),
            new KeyValuePair<string, ResponseResult>("FEATURE_NOT_FOUND", ResponseResult.FeatureNotFound),
            new KeyValuePair<string, ResponseResult>("UNSUPPORTED_VERSION", ResponseResult.UnsupportedVersion),
            new KeyValuePair<string, ResponseResult>("SESSION_TRAFFIC_EXCEED", ResponseResult.SessionTrafficExceed),
            new KeyValuePair<string, ResponseResult>("SESSION_NOT_FOUND", ResponseResult.SessionNotFound),
            new KeyValuePair<string, ResponseResult>("UNAUTHORIZED", ResponseResult.UnAuthorized)
        };

    #endregion
}
