using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para VPNLoginDialogView.xaml
    /// </summary>
    public partial class VPNLoginDialogView : Window
    {
        public VPNLoginDialogView()
        {
            // Loads the markup layout; named fields stay unset until it returns.
            this.InitializeComponent();
        }
    }
}
