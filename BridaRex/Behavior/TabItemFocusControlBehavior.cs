/*
 * Moves keyboard focus to a named control whenever its TabItem becomes the selected tab.
 * OnAttached subscribes to the SelectionChanged event of the TabControl that is the item's Parent.
 * The handler then finds FocusControlName inside the tab and queues a focus call, and OnDetaching
 * removes that subscription again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace BridaRex.Behavior
{
    public class TabItemFocusControlBehavior : Behavior<TabItem>
    {
        /// <summary>
        /// An empty name, the default, turns the behavior off, because the handler checks for it
        /// before doing anything else.
        /// </summary>
        public static readonly DependencyProperty FocusControlNameProperty = DependencyProperty.Register(
            "FocusControlName", typeof(string), typeof(ExcludedSpecicalCharactersTextBoxBehavior), new PropertyMetadata(""));
        public string FocusControlName
        {
            get { return (string)GetValue(FocusControlNameProperty); }
            set { SetValue(FocusControlNameProperty, value); }
        }
        protected override void OnAttached()
        {
            TabItem taItem = AssociatedObject;

            if (taItem == null)
            {
                throw new ArgumentException("TabItemFocusControlBehavior can only be used with a TabItem.");
            }

            // Subscribes only when the item's Parent is a TabControl; with any other parent the
            // handler is never hooked and the behavior does nothing.
            if (taItem is FrameworkElement element)
            {
                if (element.Parent is TabControl tc)
                {
                    tc.SelectionChanged += Tc_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// SelectionChanged also bubbles up from lists and combo boxes inside the tabs; those
        /// events are ignored. It acts only while this tab is the selected one.
        /// </summary>
        private void Tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem ta = AssociatedObject;

            if (!string.IsNullOrEmpty(FocusControlName) && ta != null && e.OriginalSource == sender)
            {
                bool isSelectedTab = false;

                if (ta is FrameworkElement element)
                {
                    if (element.Parent is TabControl tc)
                    {
                        // SelectionChanged fires for every tab switch, so each tab's behavior
                        // checks whether its own item is now SelectedItem, and only that one moves
                        // focus.
                        isSelectedTab = tc.SelectedItem == ta;
                    }
                }

                if (isSelectedTab)
                {
                    if (ta.FindName(FocusControlName) is Control control)
                    {
                        // Focus is queued at Background priority so it runs after higher-priority
                        // dispatcher work, such as the layout of the newly shown tab content,
                        // rather than during the selection change.
                        _ = Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<Control>((control) => { control?.Focus(); }), control);
                    }
                }
            }
        }
        protected override void OnDetaching()
        {
            if (AssociatedObject is TabItem taItem)
            {
                if (taItem is FrameworkElement element)
                {
                    if (element.Parent is TabControl tc)
                    {
                        // Removes the handler added in OnAttached, found through the same Parent
                        // lookup.
                        tc.SelectionChanged -= Tc_SelectionChanged;
                    }
                }
            }
        }
    }
}
