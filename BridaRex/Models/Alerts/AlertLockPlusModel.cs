namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Layout of the notification of a program held by the lock mode: header, texts, options and the file in the detail grid.
    /// </summary>
    public class AlertLockPlusModel : AlertDummyModel
    {
    }
}
