using BridaRex.Utils;

namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// One row of the detail grid of an alert: a label, its value, and whether the value opens
    /// something when clicked.
    /// </summary>
    public class GridInfo
    {
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
        public bool IsLinkable { get; set; }
    }

    /// <summary>
    /// Alert layout with a header text, a grid of details and a footer text.
    /// </summary>
    public class AlertPCOPGridFormatModel : AlertsGenericModel
    {
        public bool CriticalMode { get { return criticalMode; } set { Set(() => CriticalMode, ref criticalMode, value); } }
        public bool SecondaryHeaderTextVisible { get { return secondaryHeaderTextVisible; } set { Set(() => SecondaryHeaderTextVisible, ref secondaryHeaderTextVisible, value); } }
        public bool ArrowsCollapsed { get { return arrowsCollapsed; } set { Set(() => ArrowsCollapsed, ref arrowsCollapsed, value); } }
        public int Index { get { return index; } set { Set(() => Index, ref index, value); } }
        public string TextHeader { get { return textHeader; } set { Set(() => TextHeader, ref textHeader, value); } }
        public string TextFooter { get { return textFooter; } set { Set(() => TextFooter, ref textFooter, value); } }
        public bool IsAskAlert { get { return isAskAlert; } set { Set(() => IsAskAlert, ref isAskAlert, value); } }
        public FastObservableCollection<GridInfo> ListGrid { get { return listGrid; } set { Set(() => ListGrid, ref listGrid, value); } }

        /// <summary>
        /// Fills the layout from the first alert of the group: title, icon, texts, the options
        /// as buttons (an alert with options is an ask alert and has no close button) and the
        /// file of the alert as a linkable grid row.
        /// </summary>
        protected void UpdateLayoutFromFirstAlert()
        {
            if (Data == null || ListAlerts == null) return;
            NdkCoreApiLib.INDKStringMap alertData = null;
            if (COMUtils.FAILED(COMUtils.CallMethod(() => alertData = ListAlerts.GetAt(0) as NdkCoreApiLib.INDKStringMap)) || alertData == null) return;
            CurrentIndex = Index + 1;
            COMUtils.CallMethod(() => PrimaryHeaderText = alertData.GetElement("TitleText") as string);
            COMUtils.CallMethod(() => CircleImageID = System.Convert.ToString(alertData.GetElement("MainIconID")));
            COMUtils.CallMethod(() => TextHeader = alertData.GetElement("Text1") as string);
            COMUtils.CallMethod(() => TextFooter = alertData.GetElement("Text7") as string);
            COMUtils.CallMethod(() => PrimaryActionText = alertData.GetElement("Option1") as string);
            COMUtils.CallMethod(() => SecondaryActionText = alertData.GetElement("Option2") as string);
            PrimaryActionVisible = !string.IsNullOrWhiteSpace(PrimaryActionText);
            SecondaryActionVisible = !string.IsNullOrWhiteSpace(SecondaryActionText);
            EnabledActions = PrimaryActionVisible || SecondaryActionVisible;
            IsAskAlert = EnabledActions;
            CloseActionVisible = !IsAskAlert;
            GridInfo file = new GridInfo() { IsLinkable = true };
            COMUtils.CallMethod(() => file.FieldName = alertData.GetElement("Text2") as string);
            COMUtils.CallMethod(() => file.FieldValue = alertData.GetElement("Path") as string);
            ListGrid.SetItems(new System.Collections.Generic.List<GridInfo>() { file }, true);
        }

        private bool criticalMode = false;
        private bool secondaryHeaderTextVisible = true;
        private bool arrowsCollapsed = false;
        private int index = 0;
        private string textHeader = "";
        private string textFooter = "";
        private bool isAskAlert = false;
        private FastObservableCollection<GridInfo> listGrid = new FastObservableCollection<GridInfo>();
    }
}
