using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para WifiAuditDialogView.xaml
    /// </summary>
    public partial class WifiAuditDialogView : Window
    {
        public WifiAuditDialogView()
        {
            // Applies the XAML; without this call the window shows no content.
            this.InitializeComponent();
        }
    }
}
