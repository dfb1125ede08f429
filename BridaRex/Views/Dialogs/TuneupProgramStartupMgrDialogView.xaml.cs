using System.Windows;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para TuneupProgramStartupMgrDialogView.xaml
    /// </summary>
    public partial class TuneupProgramStartupMgrDialogView : Window
    {
        public TuneupProgramStartupMgrDialogView()
        {
            // Loads the XAML; named controls must not be used before this call.
            this.InitializeComponent();
        }
    }
}
