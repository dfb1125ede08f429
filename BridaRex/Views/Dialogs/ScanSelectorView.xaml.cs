using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para ScanSelectorView.xaml
    /// </summary>
    public partial class ScanSelectorView : Window
    {
        public ScanSelectorView()
        {
            // Loads the markup layout; without it the window opens empty.
            this.InitializeComponent();
        }
    }
}
