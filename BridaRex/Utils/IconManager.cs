namespace BridaRex.Utils
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Media;

    /// <summary>
    /// Gets file type icons by path
    /// </summary>
    public class IconManager
    {
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;

        /// <summary>
        /// Returns an icon for a given file - indicated by the name parameter.
        /// </summary>
        /// <param name="path">Pathname for file.</param>
        /// <param name="smallIcon">Large or small</param>
        /// <param name="isDirectory">Whether the path is a directory</param>
        /// <returns>Icon</returns>
        public static ImageSource GetIcon(string path, bool smallIcon, bool isDirectory)
        {
            ImageSource source = null;
            try
            {
                // USEFILEATTRIBUTES makes the shell resolve the icon from the path's name and the
                // attributes below without touching the disk, so the path need not exist.
                NativeUtils.SHGFI sHGFI = NativeUtils.SHGFI.ICON | NativeUtils.SHGFI.USEFILEATTRIBUTES;
                if (smallIcon)
                {
                    sHGFI |= NativeUtils.SHGFI.SMALLICON;
                }
                uint dwFileAttributes = FILE_ATTRIBUTE_NORMAL;
                if (isDirectory)
                {
                    // With the directory bit set the shell returns the generic folder icon rather
                    // than one chosen by extension.
                    dwFileAttributes |= FILE_ATTRIBUTE_DIRECTORY;
                }
                NativeUtils.SHFILEINFO psfi = default(NativeUtils.SHFILEINFO);
                // A zero return means failure, and a nonzero return alone does not guarantee a
                // handle, hence the separate check for IntPtr.Zero.
                if ((NativeUtils.StringInterop.SHGetFileInfo(
                        path,
                        dwFileAttributes,
                        ref psfi,
                        (uint)Marshal.SizeOf(typeof(NativeUtils.SHFILEINFO)),
                        sHGFI) != 0) && psfi.hIcon != IntPtr.Zero)
                {
                    source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                        psfi.hIcon,
                        System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    // The bitmap source holds its own copy of the pixels, so the native handle can
                    // be destroyed here; skipping this leaks one GDI icon handle per call.
                    NativeUtils.NativeMethods.DestroyIcon(psfi.hIcon);
                    return source;
                }
            }
            catch
            {
            }
            // Reached only on failure; any exception is swallowed, so the result is null instead
            // of an error.
            return source;
        }

        /// <summary>
        /// Returns an icon handle for a given file - indicated by the name parameter.
        /// </summary>
        /// <param name="path">Pathname for file.</param>
        /// <param name="smallIcon">Large or small</param>
        /// <param name="isDirectory">Whether the path is a directory</param>
        /// <returns>Icon handle</returns>
        public static IntPtr GetHIcon(string path, bool smallIcon, bool isDirectory)
        {
            var hIcon = IntPtr.Zero;
            try
            {
                NativeUtils.SHGFI sHGFI = NativeUtils.SHGFI.ICON | NativeUtils.SHGFI.USEFILEATTRIBUTES;
                if (smallIcon)
                {
                    sHGFI |= NativeUtils.SHGFI.SMALLICON;
                }
                uint dwFileAttributes = FILE_ATTRIBUTE_NORMAL;
                if (isDirectory)
                {
                    dwFileAttributes |= FILE_ATTRIBUTE_DIRECTORY;
                }
                NativeUtils.SHFILEINFO psfi = default(NativeUtils.SHFILEINFO);
                if ((NativeUtils.StringInterop.SHGetFileInfo(
                        path,
                        dwFileAttributes,
                        ref psfi,
                        (uint)Marshal.SizeOf(typeof(NativeUtils.SHFILEINFO)),
                        sHGFI) != 0))
                {
                    // Ownership of the handle passes to the caller, who must release it with
                    // DestroyIcon; returns IntPtr.Zero when the lookup fails or throws.
                    hIcon = psfi.hIcon;
                }
            }
            catch
            {
            }

            return hIcon;
        }
    }
}
