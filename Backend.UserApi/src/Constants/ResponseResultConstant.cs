/*
 * Holds the raw result strings the backend may return. Every constant except InternalServerError2
 * has the same name as a ResponseResult member, so each string has a matching enum value.
 */
namespace Backend.UserApi.Constants;

public static class ResponseResultConstant
{
    public const string Ok = "OK";
    /// <summary>
    /// NotAuthorized and UnAuthorized are separate strings and separate enum members, so they are
    /// never treated as the same result.
    /// </summary>
    public const string NotAuthorized = "NOT_AUTHORIZED";
    public const string DevicesExceed = "DEVICES_EXCEED";
    public const string SessionsExceed = "SESSIONS_EXCEED";
    public const string NotFound = "NOT_FOUND";
    public const string Invalid = "INVALID";
    public const string Forbidden = "FORBIDDEN";
    public const string ServerUnavailable = "SERVER_UNAVAILABLE";
    public const string TrafficExceed = "TRAFFIC_EXCEED";
    public const string InternalServerError = "INTERNAL_SERVER_ERROR";
    /// <summary>
    /// This is a spaced, mixed-case form, unlike the upper-snake-case codes, and no ResponseResult
    /// member has this name.
    /// </summary>
    public const string InternalServerError2 = "Internal Server Error";
    public const string Unlimited = "UNLIMITED";
    public const string UserSuspended = "USER_SUSPENDED";
    public const string BadRequest = "BAD_REQUEST";
    public const string OauthError = "OAUTH_ERROR";
    public const string RequestLimitExceed = "REQUEST_LIMIT_EXCEED";
    public const string CarrierDisabled = "CARRIER_DISABLED";
    public const string AuthFailed = "AUTH_FAILED";
    public const string UnAuthorized = "UNAUTHORIZED";
    public const string InvalidDeviceId = "INVALID_DEVICE_ID";
    public const string FeatureNotFound = "FEATURE_NOT_FOUND";
    public const string UnsupportedVersion = "UNSUPPORTED_VERSION";
    public const string SessionTrafficExceed = "SESSION_TRAFFIC_EXCEED";
    public const string SessionNotFound = "SESSION_NOT_FOUND";
}
