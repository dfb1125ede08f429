// Example host for the toast and analytics COM classes: does the COM host's part and no more.
// Usage: mono ToastExample.exe [analytics base address, default http://127.0.0.1:5080]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using GenericListener = BridaRex.Models.Listeners.GenericListener;
using BridaRex.Utils;
using ConsoleCommonWpfLib.Utils.Alerts;
using CallaVel.COM.Classes;
using ConsoleCommonGlobalModels.Utils;
using ConsoleCommonWpfLib.Utils.COM;
using NdkCoreApiLib;
using NdkHost;
using Windows.UI.Notifications;

namespace ToastExample
{
    // A COM host aggregates the classes it creates: their QueryInterface for the NDK application
    // context reaches the host. These subclasses play that outer object.
    class HostedToastManager : ToastManager, NdkApiLib.NDKApplicationContext
    {
        /// <summary>
        /// Both NDKApplicationContext members forward to this shared host, so a query for the
        /// context that reaches this object lands on it.
        /// </summary>
        private readonly ApplicationContext host;
        public HostedToastManager(ApplicationContext host) { this.host = host; }
        public void Initialize(string catalog) { host.Initialize(catalog); }
        public object Get(string objName) { return host.Get(objName); }
    }

    /// <summary>
    /// Does for the analytics class what HostedToastManager does for toasts, using the same host.
    /// </summary>
    class HostedGoogleTracker : GoogleTrackCom, NdkApiLib.NDKApplicationContext
    {
        private readonly ApplicationContext host;
        public HostedGoogleTracker(ApplicationContext host) { this.host = host; }
        public void Initialize(string catalog) { host.Initialize(catalog); }
        public object Get(string objName) { return host.Get(objName); }
    }

    static class Program
    {
        // The app id ToastManager shows its toasts under.
        const string AppId = "2F6DEE05-20A1-41C1-A7E1-56986F205EA2";

        static int Main(string[] args)
        {
            // Child mode: the process runs one activation with an empty argument and prints
            // "returned" only if that call comes back. The parent echoes only lines that start
            // with four spaces.
            if (args.Length == 1 && args[0] == "--empty-activation")
            {
                new ToastActivation().Activate(AppId, "", null, 0);
                Console.WriteLine("    returned");
                return 0;
            }
            string analytics = (args.Length > 0 ? args[0] : "http://127.0.0.1:5080").TrimEnd('/');
            var log = new LogCapture();
            // Captures traces so that process-start failures logged during each Activate can be
            // matched with StartFailure later.
            Trace.Listeners.Add(log);
            EnableLog();

            int hitsBefore;
            try
            {
                // Hits already recorded are counted here so the final listing can skip them; a
                // WebException means nothing answered at that address.
                hitsBefore = Hits(analytics).Length;
            }
            catch (WebException e)
            {
                Console.WriteLine("No analytics stand-in at " + analytics + " (" + e.Message + "): start it with dotnet run --project stubs/BackendServer -- 5080");
                return 1;
            }
            // One context serves both the toast manager and, later, the tracker.
            var host = new ApplicationContext();
            var toasts = new HostedToastManager(host);
            // The context is handed in before toasts.Start, as the COM host's own start would do
            // it.
            HandInContext(toasts);
            var product = GlobalDataModel.Instance.ProductInfoData;
            // Writes to the process-wide product data. The analytics URL points at /collect, and
            // the property keys defined here are the names the tracking calls below pass as their
            // first argument.
            product.ProductURLs = new DictionaryEx<string, string> { { "URL_GOOGLE_ANALYTICS", analytics + "/collect" } };
            product.ProductProperties = new DictionaryEx<string, object>
            {
                { "AnalyticsId", "example-client" },
                { "AnalyticsDefaultProperty", "UA-1000-1" },
                { "AnalyticsNotificationsProperty", "UA-1000-2" },
                { "AnalyticsConnectionRetriesProperty", "UA-1000-9" },
            };

            // Hits queued on disk by earlier runs would go out after each good hit: empty the queue first.
            var pendings = GoogleTrackerPendings.Instance();
            // GetPendingItem is called twice per pass, once to test and once to remove; the loop
            // stops when it returns null.
            while (pendings.GetPendingItem() != null)
                pendings.Remove(pendings.GetPendingItem());

            Console.WriteLine("== ToastManager: alert groups to toasts");
            // The pool is filled before Start, and ClientCount printed after Start shows whether
            // the manager joined the pool as a client.
            FillAlertPool(host.AlertPool);
            toasts.Start();
            Console.WriteLine("Start: alert pool clients = " + host.AlertPool.ClientCount);
            // Runs the listener's callback once with the host's event object, in place of the
            // pool's notification.
            RunListener(toasts, host);
            // Reads back the toasts shown under AppId, and prints each toast's group, popup flag,
            // hours left until expiry and XML.
            var shown = ToastNotificationManager.History.GetHistory(AppId);
            foreach (var toast in shown)
            {
                Console.WriteLine("toast group='{0}' suppressPopup={1} expires in {2:0.#} h", toast.Group, toast.SuppressPopup,
                                  (toast.ExpirationTime.Value - DateTimeOffset.Now).TotalHours);
                Console.WriteLine("  " + toast.Content.GetXml());
            }
            // Each discarded entry prints as its two parts joined by a slash.
            Console.WriteLine("discarded from the pool: " + string.Join(", ", host.AlertPool.Discarded.Select(d => d.Item1 + "/" + d.Item2)));

            Console.WriteLine();
            Console.WriteLine("== ToastActivation: clicks to console command lines");
            // Each toast's launch arguments, then the arguments of each of its buttons that has an action.
            foreach (var click in shown.SelectMany(ArgumentsOf))
            {
                string launch = click.Value;
                Console.WriteLine(click.Key + ": Activate(" + launch + ")");
                // The log is cleared before each Activate so that only that activation's traces
                // are matched.
                log.Clear();
                new ToastActivation().Activate(AppId, launch, null, 0);
                // For a trace such as "ApplicationName='a.exe', CommandLine=' /x', ... Native
                // error= not found'", this prints "command line: a.exe /x  (not started: not
                // found)".
                foreach (Match m in log.Lines.Select(l => StartFailure.Match(l)).Where(m => m.Success))
                    Console.WriteLine("    command line: " + m.Groups[1].Value + " " + m.Groups[2].Value.Trim() + "  (not started: " + m.Groups[3].Value + ")");
            }
            Console.WriteLine("Activate(\"\") (in a child process: the tablet-mode check creates the OS's app-visibility COM class)");
            // Reruns this program's own entry assembly under mono in child mode, with both output
            // streams redirected.
            var child = Process.Start(new ProcessStartInfo("mono", "\"" + Assembly.GetEntryAssembly().Location + "\" --empty-activation")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string childOut = child.StandardOutput.ReadToEnd();
            // Standard error is drained and discarded; only standard output is used.
            child.StandardError.ReadToEnd();
            child.WaitForExit();
            // Only the child's four-space-indented lines are echoed.
            foreach (string line in childOut.Split('\n').Where(l => l.StartsWith("    ")))
                Console.WriteLine(line);
            Console.WriteLine("    child exit code " + child.ExitCode + (child.ExitCode == 0 ? "" : " (Mono cannot create that Windows COM class)"));

            Console.WriteLine();
            Console.WriteLine("== ToastManager: RemoveActionCenterNotifications, Stop");
            // Removes the toasts from the action center with the false argument, then counts what
            // is left in the history.
            toasts.RemoveActionCenterNotifications(false);
            Console.WriteLine("toasts left in the action center: " + ToastNotificationManager.History.GetHistory(AppId).Count);
            toasts.Stop();
            // ClientCount printed after Stop shows whether the manager left the pool.
            Console.WriteLine("Stop: alert pool clients = " + host.AlertPool.ClientCount);

            Console.WriteLine();
            Console.WriteLine("== GoogleTrackCom: hits posted to " + analytics + "/collect");
            // The tracker uses the same host as the toasts; it is started before any tracking call
            // and stopped after the last one.
            var tracker = new HostedGoogleTracker(host);
            tracker.Start();
            tracker.trackEvent("AnalyticsDefaultProperty", "ACTIONS", "ACTION_EXAMPLE", "label", "3");
            tracker.trackPage("AnalyticsDefaultProperty", "HOME", "/home/vpn", "VPN dashboard");
            tracker.trackException("AnalyticsDefaultProperty", "example failure", false);
            tracker.ecommerceItem("AnalyticsDefaultProperty", "T-1", "VPN yearly", "29.99", "1", "VPN-Y", "VPN", "EUR");
            try
            {
                // A null property name produces an ArgumentNullException, whose message is
                // flattened onto one line when printed.
                tracker.trackEvent(null, "ACTIONS", "ACTION_EXAMPLE", "", "");
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("trackEvent(null, ...): " + e.GetType().Name + ": " + e.Message.Replace(Environment.NewLine, " "));
            }
            tracker.Stop();
            // 4 alert groups shown, 4 toast and 1 button clicks tracked, 4 GoogleTrackCom calls.
            Console.WriteLine("the stand-in recorded:");
            // Waits for 13 more hits than were there at the start, then skips the older ones. For
            // example, with 5 earlier hits it waits for 18 and prints the last 13.
            foreach (var hit in WaitForHits(analytics, hitsBefore + 13).Skip(hitsBefore))
                Console.WriteLine("  " + hit);
            return 0;
        }

        // Mono's message for a process that cannot start: ApplicationName='...', CommandLine='...', ..., Native error= ...
        static readonly Regex StartFailure = new Regex("ApplicationName='([^']*)', CommandLine='([^']*)'.*Native error= ([^']*)'");

        /// <summary>
        /// The console's log is on when its install key holds a Debug value (Logger.IsEnabled). Under Mono that
        /// key lives in the machine-wide /etc/mono/registry, so the host turns the logger's switch on itself.
        /// </summary>
        static void EnableLog()
        {
            // Reflection: looks up the Logger type by name in ToastManager's assembly, gets the
            // instance from its static GetLogger, and sets its private instance field "enabled". A
            // renamed type or member makes this throw.
            Type logger = typeof(ToastManager).Assembly.GetType("BridaRex.Utils.Logger");
            object instance = logger.GetMethod("GetLogger").Invoke(null, null);
            logger.GetField("enabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(instance, true);
        }

        /// <summary>What the COM host's own start does: the process-wide NDK proxy takes the host's context.</summary>
        static void HandInContext(object outer)
        {
            Type proxy = typeof(ToastManager).Assembly.GetType("BridaRex.Utils.NDKProxy");
            // Calls the proxy's public static getInstanceFromManaged with the outer object and
            // null.
            proxy.GetMethod("getInstanceFromManaged", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { outer, null });
        }

        static INDKStringMap Alert(params object[] pairs)
        {
            // The arguments alternate key and value: Alert("FormType", 16, "Grouped", false) sets
            // two elements. Every key must be a string, or the cast throws, and an odd argument
            // count makes pairs[i + 1] throw.
            var alert = new NDKStringMap();
            for (int i = 0; i < pairs.Length; i += 2)
                alert.SetElement((string)pairs[i], pairs[i + 1]);
            return alert;
        }

        static void FillAlertPool(AlertPool pool)
        {
            // Adds four groups: {A1} with one alert flagged true, {I1} with three separate maps
            // built from the same pairs, and {I2} and {I3} with one alert each.
            pool.Add(true, "{A1}", Alert("FormType", 16, "ActionCenterText", "Log in to the VPN to protect this network",
                                         "NotifButtonsCount", 2, "NotifButton1", "Log in", "NotifButtonAction1", "LoginVPN",
                                         "NotifButton2", "Later", "NotifButtonAction2", "", "NotifAction", "LoginVPN",
                                         "ActionCenterGroup", "VPN", "ActionCenterExpTime", 1, "Grouped", false));
            var threat = new object[] { "FormType", 0, "ActionCenterText2", "threats neutralised", "NotifAction", "FullReports",
                                        "ActionCenterGroup", "Malware", "ActionCenterExpTime", 24, "Grouped", true };
            pool.Add(false, "{I1}", Alert(threat), Alert(threat), Alert(threat));
            pool.Add(false, "{I2}", Alert("FormType", 0, "ActionCenterText", "Threat neutralised", "Path", @"C:\Users\me\Downloads\setup.exe",
                                          "NotifAction", "FullReports", "ActionCenterGroup", "Malware", "ActionCenterExpTime", 24, "Grouped", true));
            pool.Add(false, "{I3}", Alert("FormType", 30, "EventID", ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_ACTIVATION_STATUS, "Result", 0, "Country", "ES", "City", "Madrid",
                                          "ActionCenterText", "VPN connected", "NotifAction", "DashboardVPN", "W10NotifAlwaysShow", true,
                                          "ActionCenterGroup", "VPN", "ActionCenterExpTime", 2, "Grouped", false));
        }

        /// <summary>
        /// The alert pool notifies its client listener. GenericListener.Notify names WPF's Application, which
        /// Mono lacks, so Mono cannot run it; with useDispatcher off (ToastManager's setting) Notify only calls
        /// the NotifCallback it holds, which the host does here.
        /// </summary>
        static void RunListener(ToastManager toasts, ApplicationContext host)
        {
            // Reflection reads ToastManager's private listener field and then that listener's
            // NotifCallback field; Main calls this after toasts.Start.
            var listener = (GenericListener)typeof(ToastManager).GetField("listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(toasts);
            var callback = (Delegate)typeof(GenericListener).GetField("NotifCallback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener);
            var evt = (INDKEvent)host.Get("Ndk.Event");
            // The callback receives the host's "Ndk.Event" object through a late-bound call.
            callback.DynamicInvoke(evt);
        }

        static IEnumerable<KeyValuePair<string, string>> ArgumentsOf(ToastNotification toast)
        {
            var doc = new System.Xml.XmlDocument();
            // Parses the toast XML. GetAttribute returns an empty string for a missing attribute,
            // so a toast without launch yields "".
            doc.LoadXml(toast.Content.GetXml());
            yield return new KeyValuePair<string, string>("toast", doc.DocumentElement.GetAttribute("launch"));
            // Only "action" elements with non-empty arguments are yielded, each keyed like "button
            // 'Log in'".
            foreach (System.Xml.XmlElement button in doc.GetElementsByTagName("action"))
                if (button.GetAttribute("arguments") != "")
                    yield return new KeyValuePair<string, string>("button '" + button.GetAttribute("content") + "'", button.GetAttribute("arguments"));
        }

        /// <summary>GoogleTracker posts each hit on its own thread; waits until the stand-in holds them.</summary>
        static string[] WaitForHits(string analytics, int atLeast)
        {
            string[] hits = Hits(analytics);
            // Polls up to 50 times, 200 ms apart, so about 10 seconds. Whatever has arrived is
            // returned, even if it is fewer than atLeast.
            for (int i = 0; i < 50 && hits.Length < atLeast; i++)
            {
                Thread.Sleep(200);
                hits = Hits(analytics);
            }
            return hits;
        }

        static string[] Hits(string analytics)
        {
            // A new WebClient per request; the response lists one hit per line, and empty lines
            // are dropped.
            using (var client = new WebClient())
                return client.DownloadString(analytics + "/collect").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>Keeps what the program traces.</summary>
    class LogCapture : TraceListener
    {
        /// <summary>
        /// Traces may arrive from other threads, so every access locks the list.
        /// </summary>
        private readonly List<string> lines = new List<string>();
        /// <summary>
        /// Returns a copy, so the caller can enumerate it while Write keeps adding.
        /// </summary>
        public IEnumerable<string> Lines { get { lock (lines) return lines.ToArray(); } }
        public void Clear() { lock (lines) lines.Clear(); }
        public override void Write(string message) { lock (lines) lines.Add(message); }
        /// <summary>
        /// Each Write or WriteLine call stores one entry, so a message written in several Write
        /// calls ends up as several entries.
        /// </summary>
        public override void WriteLine(string message) { Write(message); }
    }
}
