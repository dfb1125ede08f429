/*
 * Shows the minimize, maximize/restore and close caption buttons. Their visibility and image style
 * come from bool dependency properties, and each property change goes through one static callback
 * that updates the matching buttons. Assigning ParentWindow a Window subscribes to that window's
 * StateChanged event, so a later maximize or restore switches which of the maximize and restore
 * buttons shows. The maximized flag is kept on the instance and read each time that pair is
 * redrawn. The buttons are fields generated from the XAML, so they exist only after
 * InitializeComponent runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Interactivity;
using BridaRex.Utils;

namespace BridaRex.UserControls
{
    /// <summary>
    /// Interaction logic for CaptionButtonsControl.xaml
    /// </summary>
    public partial class CaptionButtonsControl : UserControl
    {
        /// <summary>
        /// Minimize and close start visible, maximize/restore starts hidden, and normal images are
        /// used; a change callback runs only when a value differs from the old one, so these
        /// defaults never reach OnChanged on their own.
        /// </summary>
        public static readonly DependencyProperty MinimizeVisibleProperty = DependencyProperty.Register("MinimizeVisible", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(true, OnChanged));
        public static readonly DependencyProperty UseWhiteMarkImagesProperty = DependencyProperty.Register("UseWhiteMarkImages", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(false, OnChanged));

        public static readonly DependencyProperty MaximizeRestoreVisibleProperty = DependencyProperty.Register("MaximizeRestoreVisible", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(false, OnChanged));
        public static readonly DependencyProperty CloseVisibleProperty = DependencyProperty.Register("CloseVisible", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(true, OnChanged));
        /// <summary>
        /// ParentWindow is typed as object, so any value is accepted, but only a Window reaches
        /// SetWindow as a non-null argument.
        /// </summary>
        public static readonly DependencyProperty ParentWindowProperty = DependencyProperty.Register("ParentWindow", typeof(object), typeof(CaptionButtonsControl), new PropertyMetadata(null, OnParentWindowChanged));

        public CaptionButtonsControl()
        {
            InitializeComponent();

            // The default of false never raises OnChanged, so the maximize/restore pair gets its
            // starting state here; this call must come after InitializeComponent, which creates
            // the buttons.
            UpdateMaximizeRestoreButtonVisible(MaximizeRestoreVisible);
        }

        public void SetWindow(Window window)
        {
            // A null window, which includes any ParentWindow that is not a Window, is ignored;
            // each call adds another handler to the given window.
            if (window != null) window.StateChanged += new EventHandler(Window_StateChanged);
        }

        /// <summary>
        /// The flag starts false, so until the first StateChanged the maximize button, not the
        /// restore button, is the one shown.
        /// </summary>
        private bool windowMaximized = false;
        private bool WMaximized { get { return windowMaximized; } set { windowMaximized = value; } }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            Window w = sender as Window;
            if (w != null)
            {
                // Both Minimized and Normal count as not maximized.
                WMaximized = (w.WindowState == WindowState.Maximized);

                // Passing the current property keeps the pair collapsed while
                // MaximizeRestoreVisible is false, whatever the window state.
                UpdateMaximizeRestoreButtonVisible(MaximizeRestoreVisible);
            }
        }

        [System.ComponentModel.Description("Minimize visible")]
        [System.ComponentModel.Category("Control Properties")]
        public bool MinimizeVisible
        {
            get { return (bool)GetValue(MinimizeVisibleProperty); }
            set
            {
                SetValue(MinimizeVisibleProperty, value);
            }
        }

        [System.ComponentModel.Description("Use white mark images")]
        [System.ComponentModel.Category("Control Properties")]
        public bool UseWhiteMarkImages
        {
            get { return (bool)GetValue(UseWhiteMarkImagesProperty); }
            set
            {
                SetValue(UseWhiteMarkImagesProperty, value);
            }
        }

        [System.ComponentModel.Description("Maximize/Restore visible")]
        [System.ComponentModel.Category("Control Properties")]
        public bool MaximizeRestoreVisible
        {
            get { return (bool)GetValue(MaximizeRestoreVisibleProperty); }
            set
            {
                SetValue(MaximizeRestoreVisibleProperty, value);
            }
        }

        [System.ComponentModel.Description("Maximize/Restore visible")]
        [System.ComponentModel.Category("Control Properties")]
        public bool CloseVisible
        {
            get { return (bool)GetValue(CloseVisibleProperty); }
            set
            {
                SetValue(CloseVisibleProperty, value);
            }
        }

        [System.ComponentModel.Description("ParentWindow window")]
        [System.ComponentModel.Category("Control Properties")]
        public object ParentWindow
        {
            get { return (object)GetValue(ParentWindowProperty); }
            set
            {
                SetValue(ParentWindowProperty, value);
            }
        }
        /// <summary>
        /// Runs on each ParentWindow change and passes the new value to SetWindow as a Window, or
        /// as null when it is not one.
        /// </summary>
        private static void OnParentWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CaptionButtonsControl control = d as CaptionButtonsControl;
            if (control != null)
            {
                control.SetWindow(e.NewValue as Window);
            }
        }

        /// <summary>
        /// At most one of the two buttons is ever visible: when visible is true and the window is
        /// maximized, restore shows and maximize collapses; when visible is false, both collapse.
        /// </summary>
        public void UpdateMaximizeRestoreButtonVisible(bool visible)
        {
            if (!visible)
            {
                RestoreButton.Visibility = MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                if (!WMaximized)
                {
                    RestoreButton.Visibility = System.Windows.Visibility.Collapsed;
                    MaximizeButton.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    RestoreButton.Visibility = System.Windows.Visibility.Visible;
                    MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CaptionButtonsControl control = d as CaptionButtonsControl;
            if (control != null)
            {
                // Every property routed here is a bool, so this cast holds in each branch.
                bool visible = (bool)e.NewValue;

                if (e.Property == MinimizeVisibleProperty)
                {
                    control.MinimizeButton.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                }
                else if (e.Property == MaximizeRestoreVisibleProperty)
                {
                    control.UpdateMaximizeRestoreButtonVisible(visible);
                }
                else if (e.Property == CloseVisibleProperty)
                {
                    control.UpdateCloseButtonVisible(visible);
                }
                else if (e.Property == UseWhiteMarkImagesProperty)
                {
                    // Only the close and minimize buttons switch image sets; the maximize and
                    // restore buttons keep theirs.
                    if (control.UseWhiteMarkImages)
                    {
                        control.CloseButton.BackgroundType = Controls.ImageButton.BackgroundTypes.WhitemarkImages;
                        control.MinimizeButton.BackgroundType = Controls.ImageButton.BackgroundTypes.WhitemarkImages;
                    }
                    else
                    {
                        control.CloseButton.BackgroundType = Controls.ImageButton.BackgroundTypes.Images;
                        control.MinimizeButton.BackgroundType = Controls.ImageButton.BackgroundTypes.Images;
                    }
                }
            }
        }
        

        /// <summary>
        /// Reads CloseVisible, which already holds the new value when called from OnChanged;
        /// Hidden, unlike the Collapsed used elsewhere, keeps the button's layout space.
        /// </summary>
        private void UpdateCloseButtonVisible(bool value)
        {
            CloseButton.Visibility = CloseVisible ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
