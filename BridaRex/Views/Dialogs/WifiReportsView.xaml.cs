using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para WifiReportsView.xaml
    /// </summary>
    public partial class WifiReportsView : Window
    {
        public WifiReportsView()
        {
            // Builds the window from its XAML; named controls exist only after this.
            this.InitializeComponent();
        }
    }
}
