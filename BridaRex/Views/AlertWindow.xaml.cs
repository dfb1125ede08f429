using System.Windows;

namespace BridaRex.Views
{
    /// <summary>
    /// The window of one alert group in the /App:Alerts mode: its header, its view and its
    /// answers. Closing it unanswered discards the alert (App.ShowAlerts).
    /// </summary>
    public partial class AlertWindow : Window
    {
        public AlertWindow()
        {
            InitializeComponent();
        }
    }
}
