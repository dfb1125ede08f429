/*
 * Window code-behind that builds its content from XAML and declares no members here besides the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using GalaSoft.MvvmLight.Messaging;


namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Adds active file browsing extensions
    /// </summary>
    public partial class AddExtensionsDialogView : Window
    {
        public AddExtensionsDialogView()
        { 
           // Parses and connects the associated XAML.
           InitializeComponent(); 
        }
    }
}
