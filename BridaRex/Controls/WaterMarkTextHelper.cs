/*
 * Attached properties that let styles react to the text of a TextBox or PasswordBox. Turning
 * IsMonitoring on subscribes to the control's change event. Each change copies the current text
 * into InnerText and its length into TextLength, and SetTextLength derives HasText from that
 * length. Writing InnerText from outside pushes the value back into the control's Text or
 * Password. WatermarkText is only stored here.
 */
using System.Windows;
using System.Windows.Controls;
namespace BridaRex.Controls
{
    public class WaterMarkTextHelper: DependencyObject
    {
        /// <summary>
        /// The callback fires only when the value actually changes, so setting true twice does not
        /// subscribe the handler twice.
        /// </summary>
        public static readonly DependencyProperty IsMonitoringProperty =DependencyProperty.RegisterAttached("IsMonitoring", typeof(bool), typeof(WaterMarkTextHelper), new UIPropertyMetadata(false, OnIsMonitoringChanged));
        
        public static bool GetIsMonitoring(DependencyObject obj){return (bool)obj.GetValue(IsMonitoringProperty);}
        
        public static void SetIsMonitoring(DependencyObject obj, bool value){obj.SetValue(IsMonitoringProperty, value);}

        /// <summary>
        /// Has no change callback; this class only stores the string.
        /// </summary>
        public static readonly DependencyProperty WatermarkTextProperty = DependencyProperty.RegisterAttached("WatermarkText", typeof(string), typeof(WaterMarkTextHelper), new UIPropertyMetadata(string.Empty));
        
        public static string GetWatermarkText(DependencyObject obj){return (string)obj.GetValue(WatermarkTextProperty);}
        
        public static void SetWatermarkText(DependencyObject obj, string value){obj.SetValue(WatermarkTextProperty, value);}

        /// <summary>
        /// Changes run onChangedInnerText, which copies the value into the control. This makes
        /// InnerText a two-way mirror of Text or Password.
        /// </summary>
        public static readonly DependencyProperty InnerTextProperty = DependencyProperty.RegisterAttached("InnerText", typeof(string), typeof(WaterMarkTextHelper), new UIPropertyMetadata(string.Empty, onChangedInnerText));
        
        public static string GetInnerText(DependencyObject obj){return (string)obj.GetValue(InnerTextProperty);}
        
        public static void SetInnerText(DependencyObject obj, string value){obj.SetValue(InnerTextProperty, value);}

        public static readonly DependencyProperty TextLengthProperty = DependencyProperty.RegisterAttached("TextLength", typeof(int), typeof(WaterMarkTextHelper), new UIPropertyMetadata(0));
        
        public static int GetTextLength(DependencyObject obj){return (int)obj.GetValue(TextLengthProperty);}
        
        /// <summary>
        /// This setter is the only code here that updates HasText. A direct SetValue on
        /// TextLengthProperty leaves HasText unchanged.
        /// </summary>
        public static void SetTextLength(DependencyObject obj, int value)
        {
            obj.SetValue(TextLengthProperty, value);
            // For example, a length of 2 sets HasText to true, and a length of 0 sets it to false.
            if (value >= 1)
                obj.SetValue(HasTextProperty, true);
            else
                obj.SetValue(HasTextProperty, false);
        }

        /// <summary>
        /// Stays false until the first change event reaches a monitored control, even if the
        /// control already holds text.
        /// </summary>
        public static readonly DependencyProperty HasTextProperty = DependencyProperty.RegisterAttached("HasText", typeof(bool), typeof(WaterMarkTextHelper), new FrameworkPropertyMetadata(false));
        
        public static bool GetHasText(DependencyObject obj){return (bool)obj.GetValue(HasTextProperty);}
        
        public bool HasText{get { return (bool)GetValue(HasTextProperty); }set { SetValue(HasTextProperty, value); }}

        /// <summary>
        /// Attaches or detaches the matching change handler. For any element that is neither
        /// TextBox nor PasswordBox, IsMonitoring has no effect.
        /// </summary>
        private static void OnIsMonitoringChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox)
            {
                TextBox textbox = d as TextBox;
                if ((bool)e.NewValue)
                textbox.TextChanged += TextChanged;
                else
                textbox.TextChanged -= TextChanged;
            }
            else if(d is PasswordBox)
            {
                PasswordBox pwdBox = d as PasswordBox;
                if ((bool)e.NewValue)
                    pwdBox.PasswordChanged += PasswordChanged;
                else
                    pwdBox.PasswordChanged -= PasswordChanged;
            }
        }

        private static void onChangedInnerText(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox)
            {
                PasswordBox control = d as PasswordBox;
                // The equality check ends the round trip. A change handler that writes InnerText
                // lands here with the value the control already holds, so the control is not set
                // again.
                if (control.Password != e.NewValue.ToString())
                    control.Password = e.NewValue.ToString();
            }
            else if (d is TextBox)
            {
                TextBox control = d as TextBox;
                if (control.Text != e.NewValue.ToString())
                    control.Text = e.NewValue.ToString();
            }
        }

        /// <summary>
        /// Records the new length and text for a monitored TextBox. Writing InnerText then passes
        /// through onChangedInnerText without changing Text.
        /// </summary>
        private static void TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox == null)
                return;
            SetTextLength(textbox, textbox.Text.Length);
            textbox.SetValue(InnerTextProperty, textbox.Text);
        }

        /// <summary>
        /// Does the same for a PasswordBox, copying the Password value into InnerText.
        /// </summary>
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var pwdBox = sender as PasswordBox;
            if (pwdBox == null)
                return;
            SetTextLength(pwdBox, pwdBox.Password.Length);
            pwdBox.SetValue(InnerTextProperty, pwdBox.Password);
        }
    }
}
