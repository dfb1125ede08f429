/*
 * Code-behind for a WPF dialog window; its layout and behavior come from the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using GalaSoft.MvvmLight.Messaging;


namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Adds host/domain to the allow/deny list
    /// </summary>
    public partial class AddAllowDenyDomainsDialogView : Window
    {
        public AddAllowDenyDomainsDialogView()
        { 
           // Builds the window's visual tree from that markup.
           InitializeComponent(); 
        }
    }
}
