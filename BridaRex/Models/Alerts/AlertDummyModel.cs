using NdkCoreApiLib;

namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Layout of the alert answered with a yes/no choice: header, texts, options and the file in the detail grid.
    /// </summary>
    public class AlertDummyModel : AlertPCOPGridFormatModel
    {
        public override void Refresh(INDKStringMap data)
        {
            base.Refresh(data);
            UpdateLayoutFromFirstAlert();
        }

        public override void Refresh()
        {
            base.Refresh();
            UpdateLayoutFromFirstAlert();
        }
    }
}
