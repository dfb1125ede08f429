/*
 * Defines the numeric result codes that the VPN manager reports and that the partial class
 * VPNManager uses. VPNReturnCodes lists each code once under a long name and then repeats some of
 * them under shorter names. STSCallStatus and UAOpResult are unsigned enums, so their values can
 * hold the full uint range.
 */
namespace VELROBEX
{
    public enum VPNReturnCodes
    {
        VPN_ERROR_CODE_RESULT_OK = 0,
        VPN_ERROR_CODE_RESULT_LOGIN_ERROR = 1,
        VPN_ERROR_CODE_RESULT_CONNECTION_ERROR = 2, // VPN Connection Status
        VPN_ERROR_CODE_RESULT_GET_CREDENTIALS_ERROR = 3,
        VPN_ERROR_CODE_RESULT_GET_COUNTRIES_ERROR = 4,
        VPN_ERROR_CODE_RESULT_GET_TRAFFIC_INFO_ERROR = 5,
        VPN_ERROR_CODE_RESULT_DISCONNECTION_ERROR = 6,
        VPN_ERROR_CODE_RESULT_LOGOUT_ERROR = 7,
        VPN_ERROR_CODE_RESULT_GENERIC_ERROR = 8,
        VPN_ERROR_CODE_RESULT_CONFIG_SET_COUNTRY = 9,
        VPN_ERROR_CODE_INITIALIZING_SDK = 10,
        VPN_ERROR_CODE_RESULT_NOT_EXIST_COUNTRY = 11,
        VPN_ERROR_CODE_RESULT_TOKEN_INVALID = 12,
        VPN_ERROR_CODE_CANCELLED = 13, // task was cancelled (usually due to logout)
        VPN_ERROR_CODE_LOGIN_BANNED = 14, // Login error caused by ban event
        VPN_ERROR_CODE_SDK_CONNECTION_ERROR = 15,
        VPN_ERROR_CODE_BLOCKED_COUNTRY = 16,
        VPN_ERROR_CODE_OPERATION_NOT_DEFINED = 17,

        // Names the connect flow uses for the same codes.
        Success = VPN_ERROR_CODE_RESULT_OK,
        /// <summary>
        /// Each short name here has the same value as an earlier long name, so comparing by value
        /// matches both; Enum.ToString or Enum.GetName on such a value may return either name, so
        /// logs and name-based parsing should not rely on which one appears.
        /// </summary>
        VPNInternalError = VPN_ERROR_CODE_RESULT_CONNECTION_ERROR,
        GeneralError = VPN_ERROR_CODE_RESULT_GENERIC_ERROR,
        RegionNotSetted = VPN_ERROR_CODE_RESULT_CONFIG_SET_COUNTRY,
        InvalidRegion = VPN_ERROR_CODE_RESULT_NOT_EXIST_COUNTRY,
        ForbiddenUser = VPN_ERROR_CODE_RESULT_TOKEN_INVALID,
        CancelledByToken = VPN_ERROR_CODE_CANCELLED,
        BlockedCountry = VPN_ERROR_CODE_BLOCKED_COUNTRY,
        OperationNotDefined = VPN_ERROR_CODE_OPERATION_NOT_DEFINED,
    }

    enum STSCallStatus : uint
    {
        OK          = 0
        ,Banned     = 1
        ,TokenErrors = 2
        ,Unknown    = 0xFFFFFFFF
    };

    /// <summary>
    /// Results of the login, logout and country operations, as sent to listeners; 0 is success.
    /// </summary>
    enum UAOpResult : uint
    {
        UA_OP_RES_SUCCESS = 0,
        /// <summary>
        /// Members after SUCCESS take their values from declaration order: FAILED is 1, CANCELED is
        /// 2, and so on up to GETCOUNTRIES_FAILED at 9. Inserting or reordering a member changes
        /// the numbers that listeners receive.
        /// </summary>
        UA_OP_RES_FAILED,
        UA_OP_RES_CANCELED,
        UA_OP_RES_BADSTATE,
        UA_OP_RES_UNAUTHORIZED,
        UA_OP_RES_BANNED,
        UA_OP_RES_FORBIDDEN,
        UA_OP_RES_IMPOSSIBLETOREADCREDENTIALS,
        UA_OP_RES_LOGOUT_FAILED,
        UA_OP_RES_GETCOUNTRIES_FAILED
    }


}
