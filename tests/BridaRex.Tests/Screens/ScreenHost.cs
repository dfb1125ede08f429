using BridaRex.Utils;

namespace BridaRex.Tests.Screens
{
    /// <summary>
    /// The stand-in NDK context handed to the program the way a COM host does. NDKProxy is one
    /// per process, so the screen tests run one at a time (one collection), each with a fresh context.
    /// </summary>
    public static class ScreenHost
    {
        public static NdkHost.ApplicationContext Start()
        {
            var ctx = new NdkHost.ApplicationContext();
            NDKProxy.getInstance("PSUAConsole.dat", false).InitializeWithApplicationContext(ctx);
            return ctx;
        }
    }
}
