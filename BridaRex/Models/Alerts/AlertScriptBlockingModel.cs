namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Layout of the notification of a blocked script: header, texts, options and the file in the detail grid.
    /// </summary>
    public class AlertScriptBlockingModel : AlertDummyModel
    {
    }
}
