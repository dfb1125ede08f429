/*
 * Argument guards: BackendService calls NotNull on each request's parameters before sending, so a
 * null argument throws ArgumentNullException instead of reaching the proxy.
 */
using System;

#nullable enable
namespace Backend.UserApi
{
    internal static class Check
    {
        internal static void NotNull<T>(T value, string parameterName)
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
            
        }

        internal static void NotDisposed<T>(T value, string typeName)
        {
            // Throws when value is null, naming type T in the exception.
            ObjectDisposedException.ThrowIf(value is null, typeof(T));
        }
    }
}
#nullable restore
