/*
 * Provides a window's caption buttons (minimize, maximize or restore, and close) as a user
 * control. Setting ParentWindow hooks that window's StateChanged event, whose handler records in
 * WMaximized whether the window is maximized and re-evaluates which of Maximize and Restore is
 * shown. The bool dependency properties all route through OnChanged, which updates the named
 * buttons declared in the XAML. The click handlers change ParentWindow's WindowState or close it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BridaRex.UserControls
{
    /// <summary>
    /// Interaction logic for CaptionButtonsControl.xaml
    /// </summary>
    public partial class CaptionButtonsControl : UserControl
    {
        public CaptionButtonsControl()
        {
            this.InitializeComponent();

            // Property callbacks do not run for default values, so the default
            // MaximizeRestoreVisible of false is applied here by hand, collapsing both Maximize
            // and Restore until the property is set.
            UpdateMaximizeRestoreButtonVisible(MaximizeRestoreVisible);
        }

        /// <summary>
        /// Called from OnParentWindowChanged; a null window, which is also what any non-Window
        /// ParentWindow becomes, is ignored.
        /// </summary>
        public void SetWindow(Window window)
        {
            if(window != null)
                window.StateChanged += Window_StateChanged;
        }

        /// <summary>
        /// Updated only from StateChanged, so it stays false until the hooked window changes state
        /// for the first time.
        /// </summary>
        bool windowMaximized = false;
        bool WMaximized
        {
            get { return windowMaximized; }
            set
            {
                windowMaximized = value;
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            Window activeWindow = sender as Window;
            if (activeWindow != null)
            {
                WMaximized = activeWindow.WindowState == WindowState.Maximized;
                // Example: maximizing the window sets WMaximized to true, so with
                // MaximizeRestoreVisible on, Restore is shown and Maximize collapsed; restoring
                // the window reverses the two.
                UpdateMaximizeRestoreButtonVisible(MaximizeRestoreVisible);
            }
        }

        /// <summary>
        /// Each caption button acts on ParentWindow; without a window it does nothing.
        /// </summary>
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (ParentWindow is Window window)
                window.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Restore is only visible while the window is maximized, so clicking it returns to Normal,
        /// and the resulting StateChanged brings Maximize back.
        /// </summary>
        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            if (ParentWindow is Window window)
                window.WindowState = WindowState.Normal;
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (ParentWindow is Window window)
                window.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// A null or non-Window ParentWindow makes the as-cast null, so nothing is closed.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            (ParentWindow as Window)?.Close();
        }

        #region Control UI properties

        public static readonly DependencyProperty MinimizeVisibleProperty = DependencyProperty.Register(
            "MinimizeVisible", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(true, OnChanged));
        /// <summary>
        /// Description and Category only label the property in a designer's property grid; the same
        /// pair is used on each property below.
        /// </summary>
        [System.ComponentModel.Description("Minimize visible"), System.ComponentModel.Category("Control Properties")]
        public bool MinimizeVisible
        {
            get { return (bool)GetValue(MinimizeVisibleProperty); }
            set { SetValue(MinimizeVisibleProperty, value); }
        }

        public static readonly DependencyProperty UseWhiteMarkImagesProperty = DependencyProperty.Register(
    "UseWhiteMarkImages", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(false, OnChanged));
        [System.ComponentModel.Description("Use white mark images"), System.ComponentModel.Category("Control Properties")]
        public bool UseWhiteMarkImages
        {
            get { return (bool)GetValue(UseWhiteMarkImagesProperty); }
            set { SetValue(UseWhiteMarkImagesProperty, value); }
        }




        public static readonly DependencyProperty MaximizeRestoreVisibleProperty = DependencyProperty.Register(
            "MaximizeRestoreVisible", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(false, OnChanged));
        [System.ComponentModel.Description("Maximize/Restore visible"), System.ComponentModel.Category("Control Properties")]
        public bool MaximizeRestoreVisible
        {
            get { return (bool)GetValue(MaximizeRestoreVisibleProperty); }
            set { SetValue(MaximizeRestoreVisibleProperty, value); }
        }

        public static readonly DependencyProperty CloseVisibleProperty = DependencyProperty.Register(
            "CloseVisible", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(true, OnChanged));
        [System.ComponentModel.Description("Close visible"), System.ComponentModel.Category("Control Properties")]
        public bool CloseVisible
        {
            get { return (bool)GetValue(CloseVisibleProperty); }
            set { SetValue(CloseVisibleProperty, value); }
        }

        public static readonly DependencyProperty CloseEnabledProperty = DependencyProperty.Register(
            "CloseEnabled", typeof(bool), typeof(CaptionButtonsControl), new PropertyMetadata(true, OnChanged));
        [System.ComponentModel.Description("Close enabled"), System.ComponentModel.Category("Control Properties")]
        public bool CloseEnabled
        {
            get { return (bool)GetValue(CloseEnabledProperty); }
            set { SetValue(CloseEnabledProperty, value); }
        }

        /// <summary>
        /// Typed as object, so any value can be bound, but only a Window gets its state tracked and
        /// its buttons acted on.
        /// </summary>
        public static readonly DependencyProperty ParentWindowProperty = DependencyProperty.Register(
            "ParentWindow", typeof(object), typeof(CaptionButtonsControl), new PropertyMetadata(null, OnParentWindowChanged));
        [System.ComponentModel.Description("ParentWindow window"), System.ComponentModel.Category("Control Properties")]
        public object ParentWindow
        {
            get { return GetValue(ParentWindowProperty); }
            set { SetValue(ParentWindowProperty, value); }
        }

        private static void OnParentWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CaptionButtonsControl captionButtonsControl)
            {
                captionButtonsControl.SetWindow(e.NewValue as Window);
            }
        }

        /// <summary>
        /// The visible flag decides whether either button appears, and WMaximized then picks
        /// exactly one of the two. When the flag is false both are collapsed whatever the window
        /// state.
        /// </summary>
        public void UpdateMaximizeRestoreButtonVisible(bool visible)
        {
            if (visible)
            {
                if (!WMaximized)
                {
                    RestoreButton.Visibility = Visibility.Collapsed;
                    MaximizeButton.Visibility = Visibility.Visible;
                }
                else
                {
                    RestoreButton.Visibility= Visibility.Visible;
                    MaximizeButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                RestoreButton.Visibility = Visibility.Collapsed;
                MaximizeButton.Visibility = Visibility.Collapsed;
            }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CaptionButtonsControl captionButtonsControl)
            {
                // Every property registered with this callback is a bool, so the cast holds for
                // all branches.
                var dpValue = (bool)e.NewValue;

                if (e.Property == MinimizeVisibleProperty)
                {
                    captionButtonsControl.MinimizeButton.Visibility = dpValue ?
                        Visibility.Visible : Visibility.Collapsed;
                }
                else if (e.Property == MaximizeRestoreVisibleProperty)
                {
                    captionButtonsControl.UpdateMaximizeRestoreButtonVisible(dpValue);
                }

                else if (e.Property == CloseVisibleProperty)
                {
                    captionButtonsControl.UpdateCloseButtonVisible(dpValue);
                }
                else if (e.Property == CloseEnabledProperty)
                {
                    captionButtonsControl.CloseButton.IsEnabled = Convert.ToBoolean( e.NewValue);
                    // A disabled Close button is also drawn at half opacity, 0.5, and returns to
                    // 1.0 when enabled again.
                    captionButtonsControl.CloseButton.Opacity = captionButtonsControl.CloseButton.IsEnabled ? 1.0 : 0.5;
                }
                else if (e.Property == UseWhiteMarkImagesProperty)
                {
                    // Only the Close and Minimize buttons switch image sets; Maximize and Restore
                    // keep theirs.
                    if (captionButtonsControl.UseWhiteMarkImages)
                    {
                        captionButtonsControl.CloseButton.BackgroundType = Controls.ImageButton.BackgroundTypes.WhitemarkImages;
                        captionButtonsControl.MinimizeButton.BackgroundType = Controls.ImageButton.BackgroundTypes.WhitemarkImages;

                    }
                    else
                    {
                        captionButtonsControl.CloseButton.BackgroundType = Controls.ImageButton.BackgroundTypes.Images;
                        captionButtonsControl.MinimizeButton.BackgroundType = Controls.ImageButton.BackgroundTypes.Images;
                    }
                    
                }
            }
        }
        private void UpdateCloseButtonVisible(bool value)
        {
            // Hidden, unlike the Collapsed used for the other buttons, keeps the Close button's
            // layout space when it is not shown. The state is read from CloseVisible, which
            // already holds the new value when the callback runs.
            CloseButton.Visibility = CloseVisible ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion
    }
}
