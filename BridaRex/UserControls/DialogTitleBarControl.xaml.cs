/*
 * Shows TitleText and lets the user drag the window holding the bar by pressing the left button on
 * it. ParentWindow can be bound from outside; when it is still null once the control loads, it is
 * filled with the window that contains the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BridaRex.UserControls
{
    /// <summary>
    /// The title bar of a dialog: its title and the caption buttons of the window holding it.
    /// Dragging the bar moves the window.
    /// </summary>
    public partial class DialogTitleBarControl : UserControl
    {
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register(
            "TitleText", typeof(string), typeof(DialogTitleBarControl), new PropertyMetadata(""));

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public static readonly DependencyProperty ParentWindowProperty = DependencyProperty.Register(
            "ParentWindow", typeof(Window), typeof(DialogTitleBarControl), new PropertyMetadata(null));

        public Window ParentWindow
        {
            get { return (Window)GetValue(ParentWindowProperty); }
            set { SetValue(ParentWindowProperty, value); }
        }

        public DialogTitleBarControl()
        {
            InitializeComponent();
            // Done on Loaded because Window.GetWindow finds no window before the control is in a
            // window's tree; a value already set is kept.
            Loaded += (s, e) => { if (ParentWindow == null) ParentWindow = Window.GetWindow(this); };
            // DragMove throws unless the left button is down, so the pressed state is checked
            // first.
            MouseLeftButtonDown += (s, e) => { if (ParentWindow != null && e.ButtonState == MouseButtonState.Pressed) ParentWindow.DragMove(); };
        }
    }
}
