using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using GenericListener = BridaRex.Models.Listeners.GenericListener;
using BridaRex.Tests.Screens;
using BridaRex.Utils;
using CallaVel.COM.Classes;
using NdkCoreApiLib;
using NdkHost;

namespace BridaRex.Tests.Toast
{
    // A COM host aggregates the classes it creates: their QueryInterface for the NDK application
    // context reaches the host. This subclass plays that outer object.
    public class HostedToastManager : ToastManager, NdkApiLib.NDKApplicationContext
    {
        private readonly ApplicationContext host;
        public HostedToastManager(ApplicationContext host) { this.host = host; }
        public void Initialize(string catalog) { host.Initialize(catalog); }
        public object Get(string objName) { return host.Get(objName); }
    }

    /// <summary>What the toast and analytics tests share: the host's context and product data, the alert pool's notification, the log.</summary>
    public static class ToastHost
    {
        public const string AppId = "2F6DEE05-20A1-41C1-A7E1-56986F205EA2";

        public static ApplicationContext Start(string analyticsUrl = null)
        {
            ApplicationContext ctx = ScreenHost.Start();
            var product = GlobalDataModel.Instance.ProductInfoData;
            product.ProductURLs = new DictionaryEx<string, string>();
            // Without an address no hit is sent (nor queued).
            if (analyticsUrl != null)
                product.ProductURLs["URL_GOOGLE_ANALYTICS"] = analyticsUrl;
            product.ProductProperties = new DictionaryEx<string, object>
            {
                { "AnalyticsId", "test-client" },
                { "AnalyticsDefaultProperty", "UA-1000-1" },
                { "AnalyticsNotificationsProperty", "UA-1000-2" },
                { "AnalyticsConnectionRetriesProperty", "UA-1000-9" },
            };
            return ctx;
        }

        public static INDKStringMap Alert(params object[] pairs)
        {
            var alert = new NDKStringMap();
            for (int i = 0; i < pairs.Length; i += 2)
                alert.SetElement((string)pairs[i], pairs[i + 1]);
            return alert;
        }

        /// <summary>
        /// The alert pool's notification to its client. GenericListener.Notify names WPF's Application, which
        /// Mono lacks; with useDispatcher off (ToastManager's setting) it only calls NotifCallback, as here.
        /// </summary>
        public static void Notify(ToastManager toasts, ApplicationContext ctx)
        {
            var listener = (GenericListener)typeof(ToastManager).GetField("listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(toasts);
            var callback = (Delegate)typeof(GenericListener).GetField("NotifCallback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener);
            callback.DynamicInvoke((INDKEvent)ctx.Get("Ndk.Event"));
        }

        /// <summary>Turns the console's log on (what a Debug value in its install key does) and keeps what it writes while used.</summary>
        public sealed class Log : TraceListener
        {
            private readonly List<string> lines = new List<string>();

            public Log()
            {
                typeof(Logger).GetField("enabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Logger.GetLogger(), true);
                Trace.Listeners.Add(this);
            }

            public string Text { get { lock (lines) return string.Join("\n", lines); } }
            public override void Write(string message) { lock (lines) lines.Add(message); }
            public override void WriteLine(string message) { Write(message); }

            protected override void Dispose(bool disposing)
            {
                Trace.Listeners.Remove(this);
                typeof(Logger).GetField("enabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Logger.GetLogger(), Logger.IsEnabled());
                base.Dispose(disposing);
            }
        }
    }
}
