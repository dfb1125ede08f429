/*
 * Code-behind for a WPF view whose constructor only loads its XAML layout.
 */
using System.Windows;

namespace BridaRex.Views.Dialogs
{
    public partial class DialogFirewallRulesDisplayView
    {
        public DialogFirewallRulesDisplayView()
        {
            // Builds the controls declared in XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
