/*
 * Constructs a WPF dialog window from its XAML definition with no extra code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Logica de interaccion para DialogDeviceSettingsView.xaml
    /// </summary>
    public partial class DialogDeviceSettingsView : Window
    {
        public DialogDeviceSettingsView()
        {            
            // Instantiates the markup's controls.
            InitializeComponent();
        }
    }
}
