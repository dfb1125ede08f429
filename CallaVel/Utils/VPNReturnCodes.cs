/*
 * Numeric result codes for VPN operations, where zero means success and each nonzero value names
 * the step that failed.
 */
namespace CallaVel.Utils
{
    /// <summary>
    /// Members are listed out of numeric order, yet the values cover 0 through 15 once each, so
    /// every code in that range maps to exactly one name.
    /// </summary>
    public enum VPNReturnCodes
    {
        VPN_ERROR_CODE_CANCELLED = 13, 
        VPN_ERROR_CODE_INITIALIZING_SDK = 10, 
        VPN_ERROR_CODE_LOGIN_BANNED = 14, 
        VPN_ERROR_CODE_RESULT_CONFIG_SET_COUNTRY = 9, 
        VPN_ERROR_CODE_RESULT_CONNECTION_ERROR = 2, 
        VPN_ERROR_CODE_RESULT_DISCONNECTION_ERROR = 6, 
        VPN_ERROR_CODE_RESULT_GENERIC_ERROR = 8, 
        VPN_ERROR_CODE_RESULT_GET_COUNTRIES_ERROR = 4, 
        VPN_ERROR_CODE_RESULT_GET_CREDENTIALS_ERROR = 3, 
        VPN_ERROR_CODE_RESULT_GET_TRAFFIC_INFO_ERROR = 5, 
        VPN_ERROR_CODE_RESULT_LOGIN_ERROR = 1, 
        VPN_ERROR_CODE_RESULT_LOGOUT_ERROR = 7, 
        VPN_ERROR_CODE_RESULT_NOT_EXIST_COUNTRY = 11, 
        VPN_ERROR_CODE_RESULT_OK = 0, 
        VPN_ERROR_CODE_RESULT_TOKEN_INVALID = 12,
        VPN_ERROR_CODE_SDK_CONNECTION_ERROR = 15,
    }
}
