using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para RevertAdminToolsConfigView.xaml
    /// </summary>
    public partial class RevertAdminToolsConfigView : Window
    {
        public RevertAdminToolsConfigView()
        {
            // Builds the window from its XAML; named elements are unset before this.
            this.InitializeComponent();
        }
    }
}
