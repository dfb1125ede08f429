/*
 * Gets the shell icon for a file or folder path through SHGetFileInfo, either as a WPF ImageSource
 * or as a raw icon handle. Both methods pass the normal-file attribute, plus the directory
 * attribute when isDirectory is set, together with the use-file-attributes flag. The shell
 * therefore chooses the icon from the path's type and those attributes without needing the path to
 * exist. Any exception is swallowed and yields null or IntPtr.Zero.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace BridaRex.Utils
{
    public class IconManager
    {
        /// <summary>
        /// Copies the icon into a BitmapSource and then destroys the native handle, so the caller
        /// holds only the managed image. Returns null when the shell call fails or supplies no
        /// icon.
        /// </summary>
        public static ImageSource GetIcon(string path, bool smallIcon, bool isDirectory)
        {
            ImageSource imageSource = null;

            try
            {
                NativeUtils.SHGFI flags = NativeUtils.SHGFI.ICON | NativeUtils.SHGFI.USEFILEATTRIBUTES;
                if (smallIcon)
                    flags |= NativeUtils.SHGFI.SMALLICON;

                uint fileAttributes = NativeUtils.FILE_ATTRIBUTE_NORMAL;
                if (isDirectory)
                    fileAttributes |= NativeUtils.FILE_ATTRIBUTE_DIRECTORY;

                NativeUtils.SHFILEINFO shFileInfo = new NativeUtils.SHFILEINFO();
                if (NativeUtils.StringInterop.SHGetFileInfo(path, fileAttributes, ref shFileInfo,
                    (uint)Marshal.SizeOf(typeof(NativeUtils.SHFILEINFO)), flags) != 0)
                {
                    if (shFileInfo.hIcon != IntPtr.Zero)
                    {
                        imageSource = Imaging.CreateBitmapSourceFromHIcon(shFileInfo.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        NativeUtils.NativeMethods.DestroyIcon(shFileInfo.hIcon);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return imageSource;
        }

        /// <summary>
        /// Returns the raw handle without destroying it, so the caller owns it and must release it
        /// with DestroyIcon. IntPtr.Zero means no icon was obtained.
        /// </summary>
        public static IntPtr GetHIcon(string path, bool smallIcon, bool isDirectory)
        {
            IntPtr imageSource = IntPtr.Zero;

            try
            {
                NativeUtils.SHGFI flags = NativeUtils.SHGFI.ICON | NativeUtils.SHGFI.USEFILEATTRIBUTES;
                if (smallIcon)
                    flags |= NativeUtils.SHGFI.SMALLICON;

                uint fileAttributes = NativeUtils.FILE_ATTRIBUTE_NORMAL;
                if (isDirectory)
                    fileAttributes |= NativeUtils.FILE_ATTRIBUTE_DIRECTORY;

                NativeUtils.SHFILEINFO shFileInfo = new NativeUtils.SHFILEINFO();
                if (NativeUtils.StringInterop.SHGetFileInfo(path, fileAttributes, ref shFileInfo,
                    (uint)Marshal.SizeOf(typeof(NativeUtils.SHFILEINFO)), flags) != 0)
                {
                    imageSource = shFileInfo.hIcon;
                }
            }
            catch (System.Exception)
            {
            }

            return imageSource;
        }
    }
}
