/*
 * A window that loads its XAML layout and closes itself when btnClose is clicked.
 */
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para DialogAboutView.xaml
    /// </summary>
    public partial class DialogAboutView : Window
    {
        public DialogAboutView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns btnClose.
            btnClose.Click += (s, e) => Close();
        }
    }
}
