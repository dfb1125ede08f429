/*
 * Code-behind for a WPF window; its displayed content is declared in XAML, and this part of the
 * class only loads it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using GalaSoft.MvvmLight.Messaging;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Lógica de interacción para BackgroundSelectorView.xaml
    /// </summary>
    public partial class BackgroundSelectorView : Window
    {
        public BackgroundSelectorView()
        {
            // Loads BackgroundSelectorView's markup.
            InitializeComponent();
        }
    }
}
