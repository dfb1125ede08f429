using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para TuneupRegistryKeysCleanupDialogView.xaml
    /// </summary>
    public partial class TuneupRegistryKeysCleanupDialogView : Window
    {
        public TuneupRegistryKeysCleanupDialogView()
        {
            // Builds the window from XAML; named elements remain null before this.
            this.InitializeComponent();
        }
    }
}
