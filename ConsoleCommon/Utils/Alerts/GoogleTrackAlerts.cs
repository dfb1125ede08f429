using BridaRex.Utils;
using BridaRex.Utils.Alerts;
using NdkCoreApiLib;

namespace ConsoleCommon.Utils.Alerts
{
    /// <summary>
    /// Analytics for alerts shown to the user.
    /// </summary>
    public class GoogleTrackAlerts
    {
        /// <summary>
        /// Sends one "alerts loaded" event on the notifications property, labelled with the alert kind
        /// and valued with the number of alerts in the group.
        /// </summary>
        public static void notify(INDKStringMap alertGroup, AlertsDefs.IdType type)
        {
            int count = 0;
            COMUtils.CallMethod(() => { count = (alertGroup.GetElement("Alerts") as INDKList).Count; });
            GoogleTracker.trackEvent(GlobalDataModel.Instance.ProductInfoData.ProductProperties[ProductInfoDefines.ANALYTICS_NOTIFICATIONS_PROPERTY] as string,
                                     GoogleTracker.EVENT_CATEGORY_LOADED,
                                     GoogleTracker.EVENT_ACTIONS_LOADED_ALERTS,
                                     type.ToString(),
                                     count.ToString());
        }
    }
}
