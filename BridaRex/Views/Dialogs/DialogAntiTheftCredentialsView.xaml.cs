/*
 * WPF window code-behind for DialogAntiTheftCredentials, holding only a constructor that loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Logica de interaccion para DialogAntiTheftCredentialsView.xaml
    /// </summary>
public partial class DialogAntiTheftCredentials : Window
    {
        public DialogAntiTheftCredentials()
        {
            // Creates the controls declared in markup.
            InitializeComponent();
        }

    }
}
