/*
 * Links a tool-install control to a view model taken from the DataContext of its root grid. Values
 * move both ways between them. Setting ButtonCaption writes straight into the launch button's
 * Content, and setting ToolID copies the id into the view model's local data. In the other
 * direction, the constructor copies the model's Installed value into ToolInstalled, then
 * subscribes to PropertyChanged so each later "Installed" change is copied again. The finalizer
 * detaches that handler.
 */
namespace BridaRex.UserControls
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Ink;
	using System.Windows.Interop;
	using System.Windows.Media.Animation;

	using BridaRex;
	using BridaRex.Controls;
	using BridaRex.ViewModel;

	/// <summary>
	/// Interaction logic for InstallToolControl.xaml
	/// </summary>
	public partial class InstallToolControl : UserControl
	{
		/// <summary>
		/// Set once in the constructor from rootGrid.DataContext. It is null when that context is
		/// not an InstallToolControlViewModel, and then no model handler is attached.
		/// </summary>
		InstallToolControlViewModel vm;

		/// <summary>
		/// Button caption property
		/// </summary>
		public static readonly DependencyProperty ButtonCaptionProperty =
			DependencyProperty.Register("ButtonCaption", typeof(string), typeof(InstallToolControl),
			new PropertyMetadata(OnButtonCaptionChanged));
		[Description("Button caption"), Category("Control Properties")]
		public string ButtonCaption
		{
			get
			{
				return (string)GetValue(ButtonCaptionProperty);
			}
			set
			{
				SetValue(ButtonCaptionProperty, value);
			}
		}
		/// <summary>
		/// Runs on each change of ButtonCaption and puts the new string directly into
		/// btnLaunchTool.Content. The registered default is null, so no caption is pushed until one
		/// is set.
		/// </summary>
		private static void OnButtonCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			InstallToolControl ctrl = d as InstallToolControl;
			if (ctrl != null)
			{
				string sNewValue = (string)e.NewValue;
				if (e.Property == ButtonCaptionProperty)
				{
					ctrl.btnLaunchTool.Content = sNewValue;
				}
			}
		}

		public static readonly DependencyProperty ToolIDProperty =
			DependencyProperty.Register("ToolID", typeof(string), typeof(InstallToolControl),
			new PropertyMetadata("", OnToolIdChanged));
		[Description("Tool identifier"), Category("Control Properties")]
		public string ToolID
		{
			get
			{
				return (string)GetValue(ToolIDProperty);
			}
			set
			{
				SetValue(ToolIDProperty, value);
			}
		}
		/// <summary>
		/// Copies the new id into LocalData.Id through the stored vm; the "as string" cast yields
		/// null for a null value.
		/// </summary>
		private static void OnToolIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			InstallToolControl ctrl = d as InstallToolControl;
			if (ctrl != null)
			{
				ctrl.vm.DataModel.LocalData.Id = e.NewValue as string;
			}
		}

		/// <summary>
		/// Tool installed property
		/// </summary>
		public static readonly DependencyProperty ToolInstalledProperty =
			DependencyProperty.Register("ToolInstalled", typeof(bool), typeof(InstallToolControl),
			new PropertyMetadata());
		[Description("Tool identifier"), Category("Control Properties")]
		public bool ToolInstalled
		{
			get
			{
				return (bool)GetValue(ToolInstalledProperty);
			}
			set
			{
				SetValue(ToolInstalledProperty, value);
			}
		}

		/// <summary>
		/// InitializeComponent must come first, because it creates rootGrid and the DataContext
		/// read from it.
		/// </summary>
		public InstallToolControl()
		{
			this.InitializeComponent();

			// Store off the realized viewmodel - handle things that must be updated immediately - other values will be made
			// into dependency properties using binding
			vm = rootGrid.DataContext as InstallToolControlViewModel;
			if (vm != null)
			{
				vm.DataModel.LocalData.PropertyChanged += new PropertyChangedEventHandler(ModelPropertyChanged);

				SetInitialValues(vm);
			}
		}

		~InstallToolControl()
		{
			if (vm != null)
				vm.DataModel.LocalData.PropertyChanged -= new PropertyChangedEventHandler(ModelPropertyChanged);

		}

		/// <summary>
		/// The change handler reports only later changes, so ToolInstalled is seeded here from the
		/// model's current Installed value.
		/// </summary>
		private void SetInitialValues(InstallToolControlViewModel vm)
		{
			ToolInstalled = vm.DataModel.LocalData.Installed;
		}

		private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender != null)
			{
				if (e.PropertyName == "Installed")
				{
					// Reads the named property from the sender by reflection. Convert.ToBoolean
					// turns the boxed value into a bool, and a null value gives false.
					ToolInstalled = Convert.ToBoolean(sender.GetType().GetProperty(e.PropertyName).GetValue(sender, null));
				}
			}
		}
	}
}
