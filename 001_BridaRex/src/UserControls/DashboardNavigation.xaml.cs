/*
 * Defines a dashboard navigation bar as a set of dependency properties: visibility and enabled
 * flags, a title string, and two command and parameter pairs, one for an activation button and one
 * for a config button. The control sends state back out only through ActivationStatus, which the
 * activation button's Checked and Unchecked handlers write. Because ActivationStatus binds two-way
 * by default, a bound view model sees each toggle without declaring Mode=TwoWay. The code-behind
 * reads none of the other properties, which are inputs from the host. The two handlers are not
 * subscribed in code, so the XAML event attributes must keep their names.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BridaRex.UserControls
{
    /// <summary>
    /// Interaction logic for DashboardNavigation.xaml
    /// </summary>
    public partial class DashboardNavigation : UserControl
    {
        /// <summary>
        /// Defaults to true, so the config part shows unless a host sets it to false.
        /// </summary>
        public static readonly DependencyProperty ConfigVisibleProperty =
        DependencyProperty.Register("ConfigVisible", typeof(bool), typeof(DashboardNavigation),
        new PropertyMetadata(true));

        [System.ComponentModel.Description("Configuration visible"),
        System.ComponentModel.Category("Control Properties")]
        public bool ConfigVisible
        {
            get { return (bool)GetValue(ConfigVisibleProperty); }
            set { SetValue(ConfigVisibleProperty, value); }
        }

        /// <summary>
        /// Also defaults to true, so the activation button starts visible.
        /// </summary>
        public static readonly DependencyProperty ActivationButtonVisibleProperty =
        DependencyProperty.Register("ActivationButtonVisible", typeof(bool), typeof(DashboardNavigation),
        new PropertyMetadata(true));

        [System.ComponentModel.Description("Activation button visible visible"),
        System.ComponentModel.Category("Control Properties")]
        public bool ActivationButtonVisible
        {
            get { return (bool)GetValue(ActivationButtonVisibleProperty); }
            set { SetValue(ActivationButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Only this property uses FrameworkPropertyMetadata with BindsTwoWayByDefault, so a plain
        /// {Binding} in the host pushes values written by the control back to the source. The
        /// default of true means the control reports itself as activated until a binding or the
        /// button changes it.
        /// </summary>
        public static readonly DependencyProperty ActivationStatusProperty =
        DependencyProperty.Register("ActivationStatus", typeof(bool), typeof(DashboardNavigation),
        new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        [System.ComponentModel.Description("Activation button visible visible"),
        System.ComponentModel.Category("Control Properties")]
        public bool ActivationStatus
        {
            get { return (bool)GetValue(ActivationStatusProperty); }
            set { SetValue(ActivationStatusProperty, value); }
        }

        /// <summary>
        /// Kept separate from ActivationButtonVisible, so the button can be shown but not
        /// clickable. Both default to true.
        /// </summary>
        public static readonly DependencyProperty ActivationButtonEnabledProperty =
        DependencyProperty.Register("ActivationButtonEnabled", typeof(bool), typeof(DashboardNavigation),
        new PropertyMetadata(true));

        [System.ComponentModel.Description("Activation button visible visible"),
        System.ComponentModel.Category("Control Properties")]
        public bool ActivationButtonEnabled
        {
            get { return (bool)GetValue(ActivationButtonEnabledProperty); }
            set { SetValue(ActivationButtonEnabledProperty, value); }
        }


        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty =
        DependencyProperty.Register("TitleText", typeof(string), typeof(DashboardNavigation),
        new PropertyMetadata(""));

        [System.ComponentModel.Description("Title text"),
        System.ComponentModel.Category("Control Properties")]
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set {SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// The cast makes the compiler pick the PropertyMetadata overload that takes a change
        /// callback, and null passes none. The default value is therefore null and changes run no
        /// code here.
        /// </summary>
        public static readonly DependencyProperty ActivationCommandProperty =
       DependencyProperty.Register("ActivationCommand", typeof(ICommand), typeof(DashboardNavigation),
       new PropertyMetadata((PropertyChangedCallback)null));

        [System.ComponentModel.Description("Command for activation button"),
        System.ComponentModel.Category("Control actions")]
        public ICommand ActivationCommand
        {
            get { return (ICommand)GetValue(ActivationCommandProperty); }
            set { SetValue(ActivationCommandProperty, value); }
        }

        /// <summary>
        /// The object passed together with ActivationCommand; it defaults to null.
        /// </summary>
        public static readonly DependencyProperty ActivationCommandParameterProperty =
        DependencyProperty.Register("ActivationCommandParameter", typeof(object), typeof(DashboardNavigation),
        new PropertyMetadata((PropertyChangedCallback)null));

        [System.ComponentModel.Description("Command parameter for activation button"),
        System.ComponentModel.Category("Control actions")]
        public object ActivationCommandParameter
        {
            get { return (object)GetValue(ActivationCommandParameterProperty); }
            set { SetValue(ActivationCommandParameterProperty, value); }
        }

        /// <summary>
        /// Registered the same way as ActivationCommand: default null and no change callback.
        /// </summary>
        public static readonly DependencyProperty ConfigCommandProperty =
        DependencyProperty.Register("ConfigCommand", typeof(ICommand), typeof(DashboardNavigation),
        new PropertyMetadata((PropertyChangedCallback)null));

        [System.ComponentModel.Description("Command for config button"),
        System.ComponentModel.Category("Control actions")]
        public ICommand ConfigCommand
        {
            get { return (ICommand)GetValue(ConfigCommandProperty); }
            set { SetValue(ConfigCommandProperty, value); }
        }

        public static readonly DependencyProperty ConfigCommandParameterProperty =
        DependencyProperty.Register("ConfigCommandParameter", typeof(object), typeof(DashboardNavigation),
        new PropertyMetadata((PropertyChangedCallback)null));

        [System.ComponentModel.Description("Command parameter for config button"),
        System.ComponentModel.Category("Control actions")]
        public object ConfigCommandParameter
        {
            get { return (object)GetValue(ConfigCommandParameterProperty); }
            set { SetValue(ConfigCommandParameterProperty, value); }
        }

        /// <summary>
        /// InitializeComponent loads the XAML and wires the button events, so the handlers below
        /// cannot fire before it runs.
        /// </summary>
        public DashboardNavigation()
        {
            InitializeComponent();
        }

        private void activationButton_Checked(object sender, RoutedEventArgs e)
        {
            // SetValue sets the local value directly, which has the same effect as the
            // ActivationStatus setter. Through the two-way default binding, the new true value
            // reaches the bound source.
            SetValue(ActivationStatusProperty, true);
        }

        private void activationButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirrors the Checked handler by storing false, so ActivationStatus follows the
            // button's checked state in both directions.
            SetValue(ActivationStatusProperty, false);
        }
    }
}
