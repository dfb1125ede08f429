/*
 * Tests whether the NVIDIA API library can be loaded by loading it and freeing the handle at once;
 * a zero handle means loading failed and needs no release.
 */
using System;
using System.Runtime.InteropServices;

namespace BridaRex.Utils
{
    class OptimusEnabler
    {
        [DllImport("nvapi.dll", EntryPoint = "NvAPI_Initialize")]
        public static extern int NvAPI_Initialize();

        public static bool ExistNvAPI()
        {
            IntPtr handle = NativeUtils.NativeMethods.LoadLibraryExW("nvapi.dll", (IntPtr)0, 0);
            bool bExist = handle.ToInt64() != 0;
            if (bExist)
            {
                NativeUtils.NativeMethods.FreeLibrary((IntPtr)handle);
            }
            return bExist;
        }
    }
}
