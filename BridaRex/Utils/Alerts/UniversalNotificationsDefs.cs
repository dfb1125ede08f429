/*
 * Defines the numeric result codes that a universal notification request can report: deny, allow
 * or timeout.
 */
namespace BridaRex.Utils.Alerts
{
    class UniversalNotificationsDefs
    {
        #region Other defs for compatibility

        // Results of invoked universal notifications calls
        public enum NotificationsRequestResult
        {
            /// <summary>
            /// Deny is zero, so an unset or default-initialized result reads as deny.
            /// </summary>
            NOTIFICATION_RESULT_DENY=0,
            NOTIFICATION_RESULT_ALLOW=1,
            NOTIFICATION_RESULT_TIMEOUT=2

        }
        #endregion Other defs for compatibility
    }
}
