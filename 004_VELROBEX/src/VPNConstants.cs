namespace VELROBEX
{
    //<JALSAREL-5063-GYWE Begins : 31-10-2019  >
    //Adding new error code to notify SDK connection error between PCM and VPN 
    public enum VPNReturnCodes
    {
        /// <summary>
        /// These values are numeric return codes, so existing numbers must not be renumbered or
        /// reused; add new codes at the end.
        /// </summary>
        VPN_ERROR_CODE_RESULT_OK = 0,
        VPN_ERROR_CODE_RESULT_LOGIN_ERROR = 1,
        VPN_ERROR_CODE_RESULT_CONNECTION_ERROR = 2, // VPN Connection Status //<JALSAREL-5068-UJSM>
        VPN_ERROR_CODE_RESULT_GET_CREDENTIALS_ERROR = 3,
        VPN_ERROR_CODE_RESULT_GET_COUNTRIES_ERROR = 4,
        VPN_ERROR_CODE_RESULT_GET_TRAFFIC_INFO_ERROR = 5,
        VPN_ERROR_CODE_RESULT_DISCONNECTION_ERROR = 6,
        VPN_ERROR_CODE_RESULT_LOGOUT_ERROR = 7,
        VPN_ERROR_CODE_RESULT_GENERIC_ERROR = 8,
        VPN_ERROR_CODE_RESULT_CONFIG_SET_COUNTRY = 9, //<UUID-2806-CFVQ>
        VPN_ERROR_CODE_INITIALIZING_SDK = 10,
        VPN_ERROR_CODE_RESULT_NOT_EXIST_COUNTRY = 11,
        VPN_ERROR_CODE_RESULT_TOKEN_INVALID = 12, //<JALSAREL-3489-TMJS>
        VPN_ERROR_CODE_CANCELLED = 13, // task was cancelled (usually due to logout)
        VPN_ERROR_CODE_LOGIN_BANNED = 14, // Login error caused by ban event
        /// <summary>
        /// Reports a failure of the SDK connection itself rather than of the VPN tunnel.
        /// </summary>
        VPN_ERROR_CODE_SDK_CONNECTION_ERROR = 15, //JALSAREL-5063 IT IS TAKEN FROM VPNMANAGER.CS FILE
    }
    //<JALSAREL-5063-GYWE Ends: 31-10-2019>

    enum STSCallStatus : uint
    {
        /// <summary>
        /// Backed by uint so Unknown can hold the all-ones value 0xFFFFFFFF, which lies outside the
        /// range of the defined statuses.
        /// </summary>
        OK          = 0
        ,Banned     = 1
        ,TokenErrors = 2
        ,Unknown    = 0xFFFFFFFF
    };


}
