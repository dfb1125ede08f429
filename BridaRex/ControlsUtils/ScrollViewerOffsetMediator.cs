/*
 * Lets a bound value drive a ScrollViewer's vertical position, because ScrollViewer scrolls
 * through its ScrollToVerticalOffset method and has no settable offset property. The ScrollViewer
 * property names the target. VerticalOffset scrolls to an absolute offset, and
 * ScrollableHeightMultiplier scrolls to a fraction of the scrollable height; each is applied from
 * its property-changed callback.
 */
namespace BridaRex.ControlsUtils
{
    public class ScrollViewerOffsetMediator : System.Windows.FrameworkElement
    {
        public System.Windows.Controls.ScrollViewer ScrollViewer
        {
            get { return (System.Windows.Controls.ScrollViewer)GetValue(ScrollViewerProperty); }
            set { SetValue(ScrollViewerProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty ScrollViewerProperty =
            System.Windows.DependencyProperty.Register(
                "ScrollViewer",
                typeof(System.Windows.Controls.ScrollViewer),
                typeof(ScrollViewerOffsetMediator),
                new System.Windows.PropertyMetadata(OnScrollViewerChanged));

        static void OnScrollViewerChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ScrollViewerOffsetMediator mediator = (ScrollViewerOffsetMediator)o;
            System.Windows.Controls.ScrollViewer scrollViewer = (System.Windows.Controls.ScrollViewer)e.NewValue;
            // Once a ScrollViewer is attached, the current VerticalOffset is applied to it at
            // once, so an offset set earlier is not lost. ScrollableHeightMultiplier is not
            // reapplied here.
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToVerticalOffset(mediator.VerticalOffset);
            }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// No default value is given, so both double properties start at 0.
        /// </summary>
        public static readonly System.Windows.DependencyProperty VerticalOffsetProperty =
            System.Windows.DependencyProperty.Register(
                "VerticalOffset",
                typeof(double),
                typeof(ScrollViewerOffsetMediator),
                new System.Windows.PropertyMetadata(OnVerticalOffsetChanged));

        public static void OnVerticalOffsetChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ScrollViewerOffsetMediator mediator = (ScrollViewerOffsetMediator)o;
            // Callbacks run only when the value actually changes, so setting the same offset again
            // does not scroll back after the user has moved the view.
            if (mediator.ScrollViewer != null)
            {
                mediator.ScrollViewer.ScrollToVerticalOffset((double)e.NewValue);
            }
        }

        public double ScrollableHeightMultiplier
        {
            get { return (double)GetValue(ScrollableHeightMultiplierProperty); }
            set { SetValue(ScrollableHeightMultiplierProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty ScrollableHeightMultiplierProperty =
            System.Windows.DependencyProperty.Register(
                "ScrollableHeightMultiplier",
                typeof(double),
                typeof(ScrollViewerOffsetMediator),
                new System.Windows.PropertyMetadata(OnScrollableHeightMultiplierChanged));

        public static void OnScrollableHeightMultiplierChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ScrollViewerOffsetMediator mediator = (ScrollViewerOffsetMediator)o;
            System.Windows.Controls.ScrollViewer scrollViewer = mediator.ScrollViewer;
            if (scrollViewer != null)
            {
                // The multiplier is a fraction of the scrollable range: with 0.5 and a
                // ScrollableHeight of 800 the view scrolls to offset 400, and 1 scrolls to the
                // bottom.
                scrollViewer.ScrollToVerticalOffset((double)e.NewValue * scrollViewer.ScrollableHeight);
            }
        }
    }
}
