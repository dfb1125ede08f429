using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para ProxyConfigDialogView.xaml
    /// </summary>
    public partial class ProxyConfigDialogView : Window
    {
        public ProxyConfigDialogView()
        {
            // Loads the XAML layout; named controls stay null until this runs.
            this.InitializeComponent();
        }
    }
}
