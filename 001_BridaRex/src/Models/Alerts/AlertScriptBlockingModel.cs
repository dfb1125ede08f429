using NdkCoreApiLib;

namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Layout of the notification of a blocked script: header, texts, options and the file in the detail grid.
    /// </summary>
    public class AlertScriptBlockingModel : AlertPCOPGridFormatModel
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
