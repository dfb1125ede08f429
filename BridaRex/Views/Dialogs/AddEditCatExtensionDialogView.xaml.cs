/*
 * WPF dialog window whose constructor does nothing but load the window's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using GalaSoft.MvvmLight.Messaging;


namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Adds/Edit active file browse category
    /// </summary>
    public partial class AddEditCatExtensionDialogView : Window
    {
        public AddEditCatExtensionDialogView()
        { 
           // Named elements exist only after this call returns.
           InitializeComponent();
        }
    }
}
