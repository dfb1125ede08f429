// Stands in for the Hydra SDK's logger (Hydra.Sdk.Common.Logger): writes to System.Diagnostics.Trace.
using System;

namespace Hydra.Sdk.Common.Logger
{
    public static class HydraLogger
    {
        public static void Trace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message, "Hydra");
        }

        public static void Error(string message, Exception exception)
        {
            System.Diagnostics.Trace.WriteLine($"{message}: {exception.GetType().Name}: {exception.Message}", "Hydra error");
        }
    }
}
