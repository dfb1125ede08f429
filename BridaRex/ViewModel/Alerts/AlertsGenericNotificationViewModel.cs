namespace BridaRex.ViewModel.Alerts
{
    /// <summary>
    /// Base of the alerts shown as notifications. They take their data and give their answers
    /// the same way as the other alerts.
    /// </summary>
    public class AlertsGenericNotificationViewModel : AlertsGenericViewModel
    {
    }
}
