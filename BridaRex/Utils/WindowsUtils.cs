using System.Windows;

namespace BridaRex.Utils
{
    static class WindowsUtils
    {
        /// <summary>
        /// The window dialogs are shown over: the application's main window, or null when there is
        /// none or it is not shown (the dialog is then shown without an owner).
        /// </summary>
        public static Window GetOwner()
        {
            var main = Application.Current?.MainWindow;
            return main != null && main.IsVisible ? main : null;
        }
    }
}
