/*
 * Extensions for windows and strings: a modal ShowDialog variant that runs a nested dispatcher
 * loop and disables the owner through EnableWindow while keeping minimizing in step, and a
 * ReplaceFirst helper for strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace BridaRex.Utils
{
    static class ExtensionsClass
    {

        /// <summary>
        /// With no owner it falls back to Window.ShowDialog. Otherwise it blocks in PushFrame until
        /// Closed ends the frame, and then returns true whatever the window's outcome.
        /// </summary>
        public static bool? ShowDialog(this Window window, Window owner)
        {
            if (owner == null)
            {
                return window.ShowDialog();
            }

            window.Owner = owner;
            window.ShowInTaskbar = false;

            IntPtr owner_hwnd = new WindowInteropHelper(window.Owner).Handle;
            NativeUtils.NativeMethods.EnableWindow(owner_hwnd, false);

            var dispatcherFrame = new System.Windows.Threading.DispatcherFrame();
            window.StateChanged += delegate(object sender, EventArgs e)
            {
                if ((window.WindowState == System.Windows.WindowState.Minimized) && (window.Owner != null))
                    window.Owner.WindowState = System.Windows.WindowState.Minimized;
            };

            window.Closing += delegate(object sender, System.ComponentModel.CancelEventArgs e)
            {
                // Enabling the owner during Closing, before the window is gone, lets it be
                // activated again.
                NativeUtils.NativeMethods.EnableWindow(owner_hwnd, true);
            };

            window.Closed += delegate(object sender, EventArgs e)
            {
                dispatcherFrame.Continue = false;
            };

            // Keeps the owner enabled while it is minimized, so it can be restored from the
            // taskbar, and disabled otherwise; the handler is removed once the frame ends.
            window.Owner.StateChanged += new EventHandler(Owner_StateChanged);
            window.Show();

            System.Windows.Threading.Dispatcher.PushFrame(dispatcherFrame);

            window.Owner.StateChanged -= new EventHandler(Owner_StateChanged);
            window.Owner.Activate();
            // Setting Topmost to true and back brings the owner to the front without leaving it on
            // top.
            window.Owner.Topmost = true;
            window.Owner.Topmost = false;
            window.Owner.Focus();

            return true;
        }

        static void Owner_StateChanged(object sender, EventArgs e)
        {
            Window w = sender as Window;
            if (w != null)
            {
                IntPtr owner_hwnd = new WindowInteropHelper(w).Handle;
                if (w.WindowState == System.Windows.WindowState.Minimized)
                    NativeUtils.NativeMethods.EnableWindow(owner_hwnd, true);
                else
                    NativeUtils.NativeMethods.EnableWindow(owner_hwnd, false);
            }
        }

    /// <summary>
    /// IndexOf uses the current culture. For example, "a-b-c" with "-" and "+" gives "a+b-c"; an
    /// empty search matches at 0, so replace is put in front.
    /// </summary>
    public static string ReplaceFirst(this string text, string search, string replace)
    {
        int pos = text.IndexOf(search);
        if (pos < 0)
        {
            return text;
        }
        return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
    }
}
}
