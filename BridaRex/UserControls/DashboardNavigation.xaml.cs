/*
 * Implements a WPF navigation bar control whose behaviour comes from dependency properties that
 * consumers set or bind. Visibility and enabled flags, ConfigVisible, ActivationButtonVisible and
 * ActivationButtonEnabled, default to true. TitleText defaults to an empty string. The activation
 * and config commands and their parameters default to null. ActivationStatus is the only state the
 * control writes itself: handlers for the activation button's Checked and Unchecked events set it
 * true or false. Because it binds two-way by default, that change flows back to a bound source.
 */
using BridaRex.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace BridaRex.UserControls
{
	/// <summary>
	/// Interaction logic for DashboardNavigation.xaml
	/// </summary>
	public partial class DashboardNavigation : UserControl
	{
		/// <summary>
		/// Default true, so the configuration part shows unless a consumer sets this to false.
		/// </summary>
		public static readonly DependencyProperty ConfigVisibleProperty =
			DependencyProperty.Register("ConfigVisible", typeof(bool), typeof(DashboardNavigation),
			new PropertyMetadata(true));
		[Description("Configuration visible"), Category("Control Properties")]
		public bool ConfigVisible
		{
			get
			{
				return (bool)GetValue(ConfigVisibleProperty);
			}
			set
			{
				SetValue(ConfigVisibleProperty, value);
			}
		}

		public static readonly DependencyProperty ActivationButtonVisibleProperty =
			DependencyProperty.Register("ActivationButtonVisible", typeof(bool), typeof(DashboardNavigation),
			new PropertyMetadata(true));
		[Description("Activation button visible visible"), Category("Control Properties")]
		public bool ActivationButtonVisible
		{
			get
			{
				return (bool)GetValue(ActivationButtonVisibleProperty);
			}
			set
			{
				SetValue(ActivationButtonVisibleProperty, value);
			}
		}

		/// <summary>
		/// FrameworkPropertyMetadata with BindsTwoWayByDefault means a binding on ActivationStatus
		/// with no explicit Mode sends the values written by the Checked/Unchecked handlers back to
		/// its source. The default is true.
		/// </summary>
		public static readonly DependencyProperty ActivationStatusProperty =
			DependencyProperty.Register("ActivationStatus", typeof(bool), typeof(DashboardNavigation),
			new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		[Description("Activation button visible visible"), Category("Control Properties")]
		public bool ActivationStatus
		{
			get
			{
				return (bool)GetValue(ActivationStatusProperty);
			}
			set
			{
				SetValue(ActivationStatusProperty, value);
			}
		}

		/// <summary>
		/// Starts true, so the activation button is enabled until a consumer sets this to false.
		/// </summary>
		public static readonly DependencyProperty ActivationButtonEnabledProperty =
			DependencyProperty.Register("ActivationButtonEnabled", typeof(bool), typeof(DashboardNavigation),
			new PropertyMetadata(true));
		[Description("Activation button visible visible"), Category("Control Properties")]
		public bool ActivationButtonEnabled
		{
			get
			{
				return (bool)GetValue(ActivationButtonEnabledProperty);
			}
			set
			{
				SetValue(ActivationButtonEnabledProperty, value);
			}
		}

		/// <summary>
		/// The default is an empty string rather than null, so the getter returns "" when nothing
		/// has been set.
		/// </summary>
		public static readonly DependencyProperty TitleTextProperty =
			DependencyProperty.Register("TitleText", typeof(string), typeof(DashboardNavigation),
			new PropertyMetadata(""));
		[Description("Title text"), Category("Control Properties")]
		public string TitleText
		{
			get
			{
				return (string)GetValue(TitleTextProperty);
			}
			set
			{
				SetValue(TitleTextProperty, value);
			}
		}

		/// <summary>
		/// Null by default, so the activation button runs no command until one is set or bound.
		/// </summary>
		public static readonly DependencyProperty ActivationCommandProperty =
			DependencyProperty.Register("ActivationCommand", typeof(ICommand), typeof(DashboardNavigation),
			new PropertyMetadata(null));
		[Description("Command for activation button"), Category("Control actions")]
		public ICommand ActivationCommand
		{
			get
			{
				return (ICommand)GetValue(ActivationCommandProperty);
			}
			set
			{
				SetValue(ActivationCommandProperty, value);
			}
		}

		/// <summary>
		/// Kept separately from the command; null unless supplied.
		/// </summary>
		public static readonly DependencyProperty ActivationCommandParameterProperty =
			DependencyProperty.Register("ActivationCommandParameter", typeof(object), typeof(DashboardNavigation),
			new PropertyMetadata(null));
		[Description("Command parameter for activation button"), Category("Control actions")]
		public object ActivationCommandParameter
		{
			get
			{
				return GetValue(ActivationCommandParameterProperty);
			}
			set
			{
				SetValue(ActivationCommandParameterProperty, value);
			}
		}

		/// <summary>
		/// Null by default, so the config button runs no command until one is set or bound.
		/// </summary>
		public static readonly DependencyProperty ConfigCommandProperty =
			DependencyProperty.Register("ConfigCommand", typeof(ICommand), typeof(DashboardNavigation),
			new PropertyMetadata(null));
		[Description("Command for config button"), Category("Control actions")]
		public ICommand ConfigCommand
		{
			get
			{
				return (ICommand)GetValue(ConfigCommandProperty);
			}
			set
			{
				SetValue(ConfigCommandProperty, value);
			}
		}

		public static readonly DependencyProperty ConfigCommandParameterProperty =
			DependencyProperty.Register("ConfigCommandParameter", typeof(object), typeof(DashboardNavigation),
			new PropertyMetadata(null));
		[Description("Command parameter for config button"), Category("Control actions")]
		public object ConfigCommandParameter
		{
			get
			{
				return GetValue(ConfigCommandParameterProperty);
			}
			set
			{
				SetValue(ConfigCommandParameterProperty, value);
			}
		}

		/// <summary>
		/// InitializeComponent loads the XAML and creates the named elements; it must run before
		/// any of them is used.
		/// </summary>
		public DashboardNavigation()
		{
			InitializeComponent();
		}

		/// <summary>
		/// SetValue writes the dependency property directly. With a two-way binding the value
		/// reaches the source. A one-way binding would be replaced by this local value.
		/// </summary>
		private void activationButton_Checked(object sender, RoutedEventArgs e)
		{
			SetValue(ActivationStatusProperty, true);
		}

		/// <summary>
		/// Counterpart of the Checked handler, so after every toggle ActivationStatus matches the
		/// button's checked state.
		/// </summary>
		private void activationButton_Unchecked(object sender, RoutedEventArgs e)
		{
			SetValue(ActivationStatusProperty, false);
		}
	}
}
