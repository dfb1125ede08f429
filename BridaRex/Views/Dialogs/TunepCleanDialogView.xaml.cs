using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para TunepCleanDialogView.xaml
    /// </summary>
    public partial class TunepCleanDialogView : Window
    {
        public TunepCleanDialogView()
        {
            // Applies the XAML layout; controls referenced by name exist only afterwards.
            this.InitializeComponent();
        }
    }
}
