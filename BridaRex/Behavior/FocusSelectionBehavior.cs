using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BridaRex.Behavior
{
    /// <summary>
    /// Attached property that makes a TextBox or PasswordBox select all of its contents when it is
    /// entered by keyboard or by a first click. On any other element type, setting it has no
    /// effect.
    /// </summary>
    public class FocusSelectionBehavior : DependencyObject
    {
        public static readonly DependencyProperty ActiveProperty = DependencyProperty.RegisterAttached(
            "Active",
            typeof(bool),
            typeof(FocusSelectionBehavior),
            new PropertyMetadata(false, ActivePropertyChanged));
        [AttachedPropertyBrowsableForChildren(IncludeDescendants = false)]
        public static bool GetActive(DependencyObject @object)
        {
            return (bool)@object.GetValue(ActiveProperty);
        }

        public static void SetActive(DependencyObject @object, bool value)
        {
            @object.SetValue(ActiveProperty, value);
        }

        /// <summary>
        /// A change callback runs only when the value actually changes, so setting true twice does
        /// not subscribe twice. False removes exactly the handlers that true added.
        /// </summary>
        private static void ActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox)
            {
                TextBox element = d as TextBox;

                if (e.NewValue as bool? == true)
                {
                    element.GotKeyboardFocus += OnKeyboardFocusSelectText;
                    element.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
                }
                else
                {
                    element.GotKeyboardFocus -= OnKeyboardFocusSelectText;
                    element.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
                }
            }

            if (d is PasswordBox)
            {
                PasswordBox element = d as PasswordBox;

                if (e.NewValue as bool? == true)
                {
                    element.GotKeyboardFocus += OnKeyboardFocusSelectText;
                    element.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
                }
                else
                {
                    element.GotKeyboardFocus -= OnKeyboardFocusSelectText;
                    element.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
                }
            }
        }

        /// <summary>
        /// This runs in the tunnelling preview phase, before the box moves the caret to the click
        /// point. The click usually lands on an inner visual of the box, which is why the code
        /// walks up to find the box itself.
        /// </summary>
        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject actualElement = GetParentFromVisualTree(e.OriginalSource);

            if (actualElement == null)
            {
                return;
            }

            if (actualElement is TextBox)
            {
                TextBox textBox = actualElement as TextBox;
                // if the element does not already have focus
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // set focus and prevent the mouse event from continuing
                    // (this prevents the default click event that pushes the cursor 
                    // to the text position that was clicked. Instead we want to select 
                    // all of the text)
                    textBox.Focus();
                    e.Handled = true;
                }
            }

            if (actualElement is PasswordBox)
            {
                PasswordBox passwordBox = actualElement as PasswordBox;
                // if the element does not already have focus
                if (!passwordBox.IsKeyboardFocusWithin)
                {
                    // set focus and prevent the mouse event from continuing
                    // (this prevents the default click event that pushes the cursor 
                    // to the text position that was clicked. Instead we want to select 
                    // all of the text)
                    passwordBox.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns the nearest TextBox or PasswordBox at or above the clicked element. It returns
        /// null when the source is not a UIElement or has no such ancestor.
        /// </summary>
        private static DependencyObject GetParentFromVisualTree(object source)
        {
            DependencyObject parent = source as UIElement;
            while (parent != null && !(parent is TextBox) && !(parent is PasswordBox))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }

        /// <summary>
        /// The event bubbles, so OriginalSource is checked rather than sender. Selection happens
        /// only when the box itself is the element that received focus.
        /// </summary>
        private static void OnKeyboardFocusSelectText(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = e.OriginalSource as TextBox;

            if (tb != null)
            {
                tb.SelectAll();
            }

            PasswordBox pb = e.OriginalSource as PasswordBox;

            if (pb != null)
            {
                pb.SelectAll();
            }
        }
    }
}
