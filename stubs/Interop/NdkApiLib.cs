// Stand-in for NdkApiLib, the COM interop library of the host suite's NDK application: the
// application context coclass interface (the NDK host stand-in in stubs/NdkHost implements it).
using System.Runtime.InteropServices;

namespace NdkApiLib
{
    [ComVisible(true), Guid("4C370FAB-BDD9-42FE-8F95-99A197CB2C8F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface NDKApplicationContext : NdkCoreApiLib.INDKApplicationContext
    {
    }
}
