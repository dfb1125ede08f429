/*
 * Only declarations: P/Invoke signatures for module, resource, string and bitmap loading, window
 * enabling, icon release and monitor enumeration, plus COM interfaces and structs for app
 * visibility, toast activation and shell file icons. Callers pair the calls themselves, such as
 * loading a module before finding its resources and freeing it afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BridaRex.Utils
{
    /// <summary>
    /// Win32 declarations used by the console: resource loading from the resources library,
    /// window enabling for modal dialogs and shell icons.
    /// </summary>
    public static class NativeUtils
    {
        public static class NativeMethods
        {
            /// <summary>
            /// Returns a module handle, or zero on failure with the error readable through
            /// Marshal.GetLastWin32Error; each handle needs a matching FreeLibrary.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadLibraryExW(string lpFileName, IntPtr hFile, uint dwFlags);

            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool FreeLibrary(IntPtr hModule);

            /// <summary>
            /// lpName is an IntPtr so integer resource ids can be passed instead of names.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr FindResourceW(IntPtr hModule, IntPtr lpName, string lpType);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

            /// <summary>
            /// The pointer refers to memory inside the loaded module, valid only until that module
            /// is freed; SizeofResource gives its length in bytes.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern IntPtr LockResource(IntPtr hResData);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern uint SizeofResource(IntPtr hModule, IntPtr hResInfo);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadBitmapW(IntPtr hInstance, IntPtr lpBitmapName);

            /// <summary>
            /// Copies at most cchBufferMax - 1 characters and returns the count copied; the
            /// StringBuilder capacity must be at least cchBufferMax.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int LoadStringW(IntPtr hInstance, IntPtr uID, StringBuilder lpBuffer, int cchBufferMax);

            /// <summary>
            /// Its return value is the window's previous disabled state, not success.
            /// </summary>
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

            /// <summary>
            /// Releases icons such as the hIcon that SHGetFileInfo returns with the ICON flag.
            /// </summary>
            [DllImport("user32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool DestroyIcon(IntPtr hIcon);

            /// <summary>
            /// The callback returns true to continue the enumeration and false to stop it.
            /// </summary>
            public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref Microsoft.VisualStudio.OLE.Interop.RECT lprcMonitor, IntPtr dwData);

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);
        }

        /// <summary>
        /// Only S_OK is named; other HRESULT values can still come back as plain numbers.
        /// </summary>
        public enum HRESULT : int
        {
            S_OK = 0,
        }

        public enum MONITOR_APP_VISIBILITY
        {
            MAV_UNKNOWN = 0,
            MAV_NO_APP_VISIBLE = 1,
            MAV_APP_VISIBLE = 2,
        }

        /// <summary>
        /// Shell object telling whether an immersive (full-screen) app or the Start screen is visible.
        /// </summary>
        [ComImport, Guid("2246EA2D-CAEA-4444-A3C4-6DE827E44313"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAppVisibility
        {
            /// <summary>
            /// PreserveSig returns the HRESULT instead of turning a failure into an exception, so
            /// callers must check for S_OK.
            /// </summary>
            [PreserveSig]
            HRESULT GetAppVisibilityOnMonitor(IntPtr hMonitor, ref MONITOR_APP_VISIBILITY pMode);

            [PreserveSig]
            HRESULT IsLauncherVisible([MarshalAs(UnmanagedType.Bool)] ref bool pfVisible);
        }

        public static class SystemCOMInterfaces
        {
            /// <summary>
            /// Called by Windows when the user clicks a toast of the app or one of its buttons.
            /// </summary>
            [ComImport, Guid("53E31837-6600-4A81-9395-75CFFE746F94"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
            public interface INotificationActivationCallback
            {
                /// <summary>
                /// invokedArgs carries the arguments of the toast or button clicked; SizeParamIndex
                /// = 3 tells the marshaller that dataCount holds the length of data.
                /// </summary>
                void Activate([In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
                              [In, MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
                              [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data,
                              [In, MarshalAs(UnmanagedType.U4)] uint dataCount);
            }

            [StructLayout(LayoutKind.Sequential), Serializable]
            public struct NOTIFICATION_USER_INPUT_DATA
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                public string Key;

                [MarshalAs(UnmanagedType.LPWStr)]
                public string Value;
            }
        }

        public static class StringInterop
        {
            /// <summary>
            /// cbFileInfo must be the marshalled size of SHFILEINFO; with the ICON flag the
            /// returned hIcon is owned by the caller.
            /// </summary>
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            public static extern uint SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// The fixed lengths of 260 and 80 characters match the native layout; other sizes
            /// shift the fields and break marshalling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [Flags]
        public enum SHGFI : uint
        {
            /// <summary>
            /// Flags combine, so ICON | SMALLICON is 0x101 and asks for the small icon;
            /// USEFILEATTRIBUTES takes the attributes from dwFileAttributes, so the file need not
            /// exist.
            /// </summary>
            ICON = 0x000000100,
            SMALLICON = 0x000000001,
            USEFILEATTRIBUTES = 0x000000010
        }
    }
}
