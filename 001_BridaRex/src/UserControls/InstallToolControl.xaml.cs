/*
 * Links a tool button control to a view model taken from rootGrid's DataContext, which is set in
 * XAML. ButtonCaption is copied straight into the button's Content, and ToolID is pushed down into
 * the view model's LocalData.Id. ToolInstalled flows the other way: the constructor reads
 * LocalData.Installed once, and each later "Installed" change notification from that data updates
 * it. The constructor subscribes to those notifications and the finalizer unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BridaRex.ViewModel;

namespace BridaRex.UserControls
{
    /// <summary>
    /// Interaction logic for InstallToolControl.xaml
    /// </summary>
    public partial class InstallToolControl : UserControl
    {
        /// <summary>
        /// No default is given, so the caption starts as null. The callback runs only when a value
        /// is set, and it then writes the value into the button.
        /// </summary>
        public static readonly DependencyProperty ButtonCaptionProperty =
        DependencyProperty.Register("ButtonCaption", typeof(string), typeof(InstallToolControl),
        new PropertyMetadata(new PropertyChangedCallback(OnButtonCaptionChanged)));

        private InstallToolControlViewModel vm;

        [System.ComponentModel.Description("Button caption"),
        System.ComponentModel.Category("Control Properties")]
        public string ButtonCaption
        {
            get { return (string)GetValue(ButtonCaptionProperty); }
            set { SetValue(ButtonCaptionProperty, value); }
        }

        private static void OnButtonCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Cache some info
            InstallToolControl ctrl = d as InstallToolControl;

            // The as cast gives null for any other type, and the callback then does nothing.
            if (ctrl != null)
            {
                // Cache some more info
                string value = (string)e.NewValue;

                // Check the type of the property
                if (e.Property == ButtonCaptionProperty)
                {
                    // Sets Content directly instead of through a binding. The e.Property check
                    // always matches, because this callback is registered only for
                    // ButtonCaptionProperty.
                    ctrl.btnLaunchTool.Content = value;
                }
            }
        }

        /// <summary>
        /// Defaults to an empty string. Each change writes the new string into
        /// vm.DataModel.LocalData.Id, so this relies on the constructor having set vm.
        /// </summary>
        public static readonly DependencyProperty ToolIDProperty =
        DependencyProperty.Register("ToolID", typeof(string), typeof(InstallToolControl),
        new PropertyMetadata("",new PropertyChangedCallback(OnToolIdChanged)));

        [System.ComponentModel.Description("Tool identifier"),
        System.ComponentModel.Category("Control Properties")]
        public string ToolID
        {
            get { return (string)GetValue(ToolIDProperty); }
            set { SetValue(ToolIDProperty, value); }
        }

        private static void OnToolIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Cache some info
            InstallToolControl ctrl = d as InstallToolControl;

            if (ctrl != null)
            {
                ctrl.vm.DataModel.LocalData.Id= e.NewValue as string;
            }
        }

        /// <summary>
        /// Mirrors the model's Installed flag. PropertyMetadata with no arguments makes the default
        /// the bool default, false.
        /// </summary>
        public static readonly DependencyProperty ToolInstalledProperty =
        DependencyProperty.Register("ToolInstalled", typeof(bool), typeof(InstallToolControl),
        new PropertyMetadata());

        [System.ComponentModel.Description("Tool identifier"),
        System.ComponentModel.Category("Control Properties")]
        public bool ToolInstalled
        {
            get { return (bool)GetValue(ToolInstalledProperty); }
            set { SetValue(ToolInstalledProperty, value); }
        }

        public InstallToolControl()
        {
            InitializeComponent();
            // vm comes from the DataContext that the XAML assigns to rootGrid, so it must be read
            // after InitializeComponent. If that DataContext is not an
            // InstallToolControlViewModel, vm stays null and no syncing with the model happens.
            vm = rootGrid.DataContext as InstallToolControlViewModel;
            if (vm != null)
            {
                vm.DataModel.LocalData.PropertyChanged += ModelPropertyChanged;
                // PropertyChanged reports only later changes, so the current Installed value is
                // copied once here.
                SetInitialValues(vm);
            }
        }

        ~InstallToolControl()
        {
            // Removes the handler that the constructor added to the model's PropertyChanged event.
            if (vm != null) vm.DataModel.LocalData.PropertyChanged -= ModelPropertyChanged;
        }

        private void SetInitialValues(InstallToolControlViewModel vm)
        {
            ToolInstalled = vm.DataModel.LocalData.Installed;

        }

        /// <summary>
        /// Reacts only to "Installed". It reads that property from the sender by reflection and
        /// converts it with Convert.ToBoolean, so Installed turning true sets ToolInstalled to
        /// true.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Verify data
            if (sender != null && e.PropertyName == "Installed")
            {
                // Get the property that change
                ToolInstalled = Convert.ToBoolean(sender.GetType().GetProperty(e.PropertyName).GetValue(sender, null));
            }
        }
    }
}
