namespace Backend.UserApi.Model.Enums;

/// <summary>
/// Gets or sets the server response result.
/// </summary>
public enum ResponseResult
{
    /// <summary>
    /// None.
    /// </summary>
    None,

    /// <summary>
    /// Ok.
    /// </summary>
    Ok,

    /// <summary>
    /// Error.
    /// </summary>
    Error,

    /// <summary>
    /// NotAuthorized.
    /// </summary>
    NotAuthorized,

    /// <summary>
    /// DevicesExceed.
    /// </summary>
    DevicesExceed,

    /// <summary>
    /// NotResponding.
    /// </summary>
    NotResponding,

    /// <summary>
    /// NotFound.
    /// </summary>
    NotFound,

    /// <summary>
    /// Invalid.
    /// </summary>
    Invalid,

    /// <summary>
    /// Forbidden.
    /// </summary>
    Forbidden,

    /// <summary>
    /// ServerUnavailable.
    /// </summary>
    ServerUnavailable,

    /// <summary>
    /// SessionsExceed.
    /// </summary>
    SessionsExceed,

    /// <summary>
    /// TrafficExceed.
    /// </summary>
    TrafficExceed,

    /// <summary>
    /// InternalServerError.
    /// </summary>
    InternalServerError,

    /// <summary>
    /// Unlimited.
    /// </summary>
    Unlimited,

    /// <summary>
    /// UserSuspended.
    /// </summary>
    UserSuspended,

    /// <summary>
    /// BadRequest.
    /// </summary>
    BadRequest,

    /// <summary>
    /// OauthError.
    /// </summary>
    OauthError,

    /// <summary>
    /// RequestLimitExceed.
    /// </summary>
    RequestLimitExceed,

    /// <summary>
    /// CarrierDisabled.
    /// </summary>
    CarrierDisabled,

    /// <summary>
    /// AuthFailed.
    /// </summary>
    AuthFailed,

    /// <summary>
    /// InvalidDeviceId.
    /// </summary>
    InvalidDeviceId,

    /// <summary>
    /// FeatureNotFound.
    /// </summary>
    FeatureNotFound,

    /// <summary>
    /// UnsupportedVersion.
    /// </summary>
    UnsupportedVersion,

    /// <summary>
    /// SessionTrafficExceed.
    /// </summary>
    SessionTrafficExceed,

    /// <summary>
    /// SessionNotFound.
    /// </summary>
    SessionNotFound,

    /// <summary>
    /// Not authorized for the operation, access token probably expired.
    /// </summary>
    UnAuthorized,

    /// <summary>
    /// Request to backend timed out.
    /// </summary>
    RequestTimeout,

    /// <summary>
    /// Transport level error occured (e.g. SSL, DNS).
    /// </summary>
    TransportError,

    /// <summary>
    /// No internet connection.
    /// </summary>
    NoInternetConnection,

    /// <summary>
    /// Server does not reply and connection attempts seem to be futile.
    /// </summary>
    ServerNotAnswering,
}
