/*
 * Code-behind for a WPF window that contributes just a constructor loading the window's XAML.
 */
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;


namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Logica de interaccion para DialogPatchManagementScanSelectorView.xaml
    /// </summary>
    public partial class DialogPatchManagementScanSelectorView : Window
    {
        public DialogPatchManagementScanSelectorView()
        {
            // Builds and connects the XAML-defined controls.
            InitializeComponent();
        }
    }
}
