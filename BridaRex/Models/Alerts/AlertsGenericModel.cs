using NdkCoreApiLib;
using BridaRex.Utils;

namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// What every alert screen shows: the alert group (GUID and its "Alerts" list), the header,
    /// the round icon and the action buttons. Refresh(data) takes the group an AlertInitMessage
    /// or AlertRefreshMessage carries; Answer gives the alert pool the user's answer.
    /// </summary>
    public class AlertsGenericModel : ModelBase
    {
        public virtual void Refresh(INDKStringMap data)
        {
            // Data is stored before ReadGroup, which reads from it.
            Data = data;
            ReadGroup();
        }

        public override void Refresh()
        {
            // Re-reads the group already held; it does nothing when there is none.
            ReadGroup();
        }

        private void ReadGroup()
        {
            // Null Data leaves Guid and ListAlerts at their previous values. A failed read sets
            // them to null instead.
            if (Data != null)
            {
                string guid = null;
                INDKList list = null;
                COMUtils.CallMethod(() => guid = Data.GetElement("GUID") as string, false);
                COMUtils.CallMethod(() => list = Data.GetElement("Alerts") as INDKList, false);
                Guid = guid;
                ListAlerts = list;
            }
        }

        /// <summary>
        /// Gives the alert pool the answer to this alert group. False when there is no group or
        /// the pool cannot be reached or refuses it.
        /// </summary>
        public bool Answer(uint result)
        {
            // The id is copied so that the lambda uses the id checked here even if Guid changes
            // meanwhile.
            string id = Guid;
            if (string.IsNullOrEmpty(id)) return false;
            // The alert pool is looked up on every answer; if it is not available, nothing is
            // sent.
            PSCCGUIUtilsLib.ICCGUIAlertPoolMgr alertPool = NDKProxy.getInstance("PSUAConsole.dat", true).getObject(PSCCGuiUtilsDefs.NDK_PLUGIN_ALERTPOOL_MGR) as PSCCGUIUtilsLib.ICCGUIAlertPoolMgr;
            if (alertPool == null) return false;
            // The user's answer travels as the DiscardAlert result for the whole group.
            int hr = COMUtils.CallMethod(() => alertPool.DiscardAlert(id, result), false);
            if (COMUtils.FAILED(hr))
                Logger.GetLogger().TraceMessage("ALERTS_AREA", Logger.LogLevel.Error, "Cannot answer alert {0}", id);
            return COMUtils.SUCCEEDED(hr);
        }

        public INDKStringMap Data { get { return data; } set { Set(() => Data, ref data, value); } }
        public string Guid { get { return guid; } set { Set(() => Guid, ref guid, value); } }
        public INDKList ListAlerts { get { return listAlerts; } set { Set(() => ListAlerts, ref listAlerts, value); } }
        public int CurrentIndex { get { return currentIndex; } set { Set(() => CurrentIndex, ref currentIndex, value); } }
        public object ExtendView { get { return extendView; } set { Set(() => ExtendView, ref extendView, value); } }
        public bool CircleTextVisible { get { return circleTextVisible; } set { Set(() => CircleTextVisible, ref circleTextVisible, value); } }
        public bool CircleImageVisible { get { return circleImageVisible; } set { Set(() => CircleImageVisible, ref circleImageVisible, value); } }
        public string CircleImageID { get { return circleImageID; } set { Set(() => CircleImageID, ref circleImageID, value); } }
        public bool EnabledActions { get { return enabledActions; } set { Set(() => EnabledActions, ref enabledActions, value); } }
        public bool PrimaryActionVisible { get { return primaryActionVisible; } set { Set(() => PrimaryActionVisible, ref primaryActionVisible, value); } }
        public bool SecondaryActionVisible { get { return secondaryActionVisible; } set { Set(() => SecondaryActionVisible, ref secondaryActionVisible, value); } }
        public bool CloseActionVisible { get { return closeActionVisible; } set { Set(() => CloseActionVisible, ref closeActionVisible, value); } }
        public string PrimaryHeaderText { get { return primaryHeaderText; } set { Set(() => PrimaryHeaderText, ref primaryHeaderText, value); } }
        public string PrimaryActionText { get { return primaryActionText; } set { Set(() => PrimaryActionText, ref primaryActionText, value); } }
        public string SecondaryActionText { get { return secondaryActionText; } set { Set(() => SecondaryActionText, ref secondaryActionText, value); } }

        private INDKStringMap data = null;
        private string guid = null;
        private INDKList listAlerts = null;
        private int currentIndex = 1;
        private object extendView = null;
        private bool circleTextVisible = false;
        private bool circleImageVisible = true;
        private string circleImageID = "";
        private bool enabledActions = false;
        private bool primaryActionVisible = false;
        private bool secondaryActionVisible = false;
        /// <summary>
        /// Close is shown and actions are disabled until a layout enables them.
        /// </summary>
        private bool closeActionVisible = true;
        private string primaryHeaderText = "";
        private string primaryActionText = "";
        private string secondaryActionText = "";
    }
}
