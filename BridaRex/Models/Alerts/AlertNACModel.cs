using NdkCoreApiLib;
using BridaRex.Utils;

namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Layout of the network access control notification: a title, one text and one button.
    /// </summary>
    public class AlertNACModel : AlertGenericContentSimpleTextModel
    {
        public override void Refresh(INDKStringMap data)
        {
            base.Refresh(data);
            // The layout is read after the base refresh, because the base reloads Data and
            // ListAlerts first.
            UpdateLayout();
        }

        public override void Refresh()
        {
            base.Refresh();
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            INDKStringMap alertData = null;
            // Only the first alert of the group is shown. A failed GetAt or a missing item leaves
            // the previous texts in place.
            if (ListAlerts != null && COMUtils.SUCCEEDED(COMUtils.CallMethod(() => alertData = ListAlerts.GetAt(0) as INDKStringMap, false)) && alertData != null)
            {
                COMUtils.CallMethod(() => PrimaryHeaderText = alertData.GetElement("TitleText") as string, false);
                COMUtils.CallMethod(() => FirstTextContent = alertData.GetElement("Text1") as string, false);
                COMUtils.CallMethod(() => PrimaryActionText = alertData.GetElement("Option1") as string, false);
                // A missing or blank Option1 hides the button and disables actions.
                PrimaryActionVisible = !string.IsNullOrWhiteSpace(PrimaryActionText);
                EnabledActions = PrimaryActionVisible;
            }
        }
    }
}
