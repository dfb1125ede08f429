/*
 * Adapts Microsoft.Extensions.Logging's ILogger<T> to the BridaRex logger. Each message, and any
 * attached exception, goes out as a separate trace entry under T's full name with a fixed prefix.
 * Levels are mapped to the BridaRex scale, and scopes are ignored.
 */
using Microsoft.Extensions.Logging;
using System;

namespace VELROBEX
{
    public class VPNLogger<T> : ILogger<T>
    {
        private readonly string _categoryName;

        public VPNLogger()
        {
            // Type.FullName may return null, in which case the fixed fallback name is used.
            _categoryName = typeof(T).FullName ?? "UnknownCategory";
        }

        // No-op scope for BeginScope
        private class NullScope : IDisposable
        {
            public static NullScope Instance { get; } = new NullScope();
            public void Dispose() { }
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return NullScope.Instance;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Trace is the lowest level, so this is true for every level, None included, and Log
            // never returns early.
            return logLevel >= LogLevel.Trace;
        }

        /// <summary>
        /// Trace and Debug both become Debug. Critical, None and any other value fall through to
        /// Critical, so LogLevel.None, for example, is logged as Critical.
        /// </summary>
        private BridaRex.Utils.Logger.LogLevel GetLogLevel(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                    {
                        return BridaRex.Utils.Logger.LogLevel.Debug;
                    }
                case LogLevel.Information:
                    {
                        return BridaRex.Utils.Logger.LogLevel.Information;
                    }
                case LogLevel.Warning:
                    {
                        return BridaRex.Utils.Logger.LogLevel.Warning;
                    }
                case LogLevel.Error:
                    {
                        return BridaRex.Utils.Logger.LogLevel.Error;
                    }
                case LogLevel.Critical:
                case LogLevel.None:
                default:
                    {
                        break;
                    }
            }
            return BridaRex.Utils.Logger.LogLevel.Critical;
        }


        public void Log<TState>(
            LogLevel logLevel,
            EventId eventId,
            TState state,
            Exception exception,
            Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;

            var message = "UnifiedSDKLogTrace: " + formatter(state, exception);
            BridaRex.Utils.Logger.GetLogger().TraceMessage(_categoryName, GetLogLevel(logLevel), message);

            // The exception is written as its own entry at the same mapped level rather than being
            // appended to the formatted message.
            if (exception != null)
            {
                var exceptionString = "UnifiedSDKLogTrace: " + exception.ToString();
                BridaRex.Utils.Logger.GetLogger().TraceMessage(_categoryName, GetLogLevel(logLevel), exceptionString);
            }
        }

    }
}
