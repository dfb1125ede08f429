namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Layout of the notification that an untrusted file's allowance has expired: header, texts, options and the file in the detail grid.
    /// </summary>
    public class AlertUntrustedFileExpiredModel : AlertDummyModel
    {
    }
}
