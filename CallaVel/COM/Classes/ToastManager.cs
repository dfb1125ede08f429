/*
 * Turns alert-pool alerts into Windows toast notifications and handles clicks on them. Start sets
 * things up: it prepares the proxy, hooks a listener into the alert pool, writes a per-user COM
 * LocalServer32 entry for ToastActivation and registers that class's factory. Each listener
 * callback reads the pool's Ask and Informative lists. It passes every alert group to LaunchToast,
 * which builds XML through GenerateInformative, shows the toast and discards the group. A
 * 25-second timer shared with LaunchToast decides whether a toast pops up or goes quietly to the
 * Action Center. On a click, Windows calls ToastActivation.Activate with the launch JSON, which
 * picks a console launch.
 */
using Microsoft.VisualStudio.OLE.Interop;
using Newtonsoft.Json;
using NotificationsExtensions;
using NotificationsExtensions.Toasts;
using NotificationsExtensions.Tiles;
using ALNEROApiLib;
using BridaRex.Models;
using BridaRex.Models.Listeners;
using BridaRex.Utils;
using BridaRex.Utils.Alerts;
using ConsoleCommonWpfLib.Utils.Alerts;
using static BridaRex.Utils.NativeUtils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;
using System.Threading;
using System.Windows.Threading;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using XmlDocument = Windows.Data.Xml.Dom.XmlDocument;

namespace CallaVel.COM.Classes
{
    // ALNEROConsole is the console's older root name for BridaRex.
    using ALNEROConsole = BridaRex;

    /// <summary>
    /// COM-creatable manager whose state lives in instance fields, except locker, which is static
    /// and so serializes alert callbacks across every instance.
    /// </summary>
    [ComVisible(true)]
    [Guid("19CC2151-BE6B-4CFD-9C31-88CF1CA94891")]
    [ProgId("CallaVel.ToastManager")]
    [ComSourceInterfaces(typeof(PSCCGUIUtilsLib.IActionCenterToastManager), typeof(ALNEROApiLib.IUAService))]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ToastManager : PSCCGUIUtilsLib.IActionCenterToastManager, ALNEROApiLib.IUAService
    {
        /// <summary>
        /// Lets Start do its setup once until Stop clears it again.
        /// </summary>
        bool initializedNotifications = false;
        /// <summary>
        /// Application id under which toasts are shown and whose history
        /// RemoveActionCenterNotifications clears.
        /// </summary>
        string APP_ID = "2F6DEE05-20A1-41C1-A7E1-56986F205EA2";
        /// <summary>
        /// Listener handed to the alert pool; Start wires its NotifCallback event to
        /// Listener_NotifCallback.
        /// </summary>
        GenericListener listener = new GenericListener();
        private static object locker = new object();
        /// <summary>
        /// Marks a quiet window: LaunchToast starts it and clears showNotifications, and its
        /// Elapsed handler stops it and sets the flag back; Start sets the interval to 25 seconds.
        /// </summary>
        private System.Timers.Timer timerShowNotifications = new System.Timers.Timer();
        /// <summary>
        /// When false, InternalShowToast marks new toasts SuppressPopup, so they go to the Action
        /// Center without a banner.
        /// </summary>
        private bool showNotifications = true;

        public ToastManager()
        {
            // The listener itself uses no dispatcher, while GenericListener's shared default
            // becomes this thread's dispatcher, which Dispatcher.CurrentDispatcher creates if the
            // thread has none.
            listener.useDispatcher = false;
            GenericListener.defaultDispatchter = Dispatcher.CurrentDispatcher;
        }

        #region IActionCenterToastManager Members
        /// <summary>
        /// Works only for the current user: clears this app's Action Center history and deletes the
        /// ToastActivation COM registry key; with allUsers true nothing happens.
        /// </summary>
        public void RemoveActionCenterNotifications(bool allUsers)
        {
            if (!allUsers)
            {
                ToastNotificationManager.History.Clear(APP_ID);
                UnregisterCOMServer();
            }
        }
        #endregion


        #region Private Functions
        /// <summary>
        /// Ends the quiet window so the next toast pops up again; System.Timers.Timer raises
        /// Elapsed on a thread-pool thread unless a synchronizing object is set.
        /// </summary>
        private void TimerShowNotifications_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timerShowNotifications.Stop();
            showNotifications = true;
        }

        /// <summary>
        /// Proxy used to look up the alert pool by name; Start initializes it before any lookup.
        /// </summary>
        ALNEROConsole.Utils.NDKProxy ndk = new ALNEROConsole.Utils.NDKProxy();

        /// <summary>
        /// Pulls all pending Action Center alerts whenever the pool notifies the listener; the
        /// event data itself is not read.
        /// </summary>
        private void Listener_NotifCallback(NdkCoreApiLib.INDKEvent data)
        {
            lock (locker)
            {
                NdkCoreApiLib.INDKStringMap ptrMapAlerts = null;
                // -1 is a failing HRESULT, so without an alert pool the block below is skipped.
                int hr = -1;
                var alertPool = ndk.getObject("PSCCGUIUtils.AlertPoolManager") as PSCCGUIUtilsLib.ICCGUIAlertPoolMgr;
                if (alertPool != null)
                {
                    hr = COMUtils.CallMethod(() => { ptrMapAlerts = alertPool.GetActionCenterAlerts() as NdkCoreApiLib.INDKStringMap; });
                }
                // Ask alerts are shown before Informative ones, and a list that cannot be read is
                // skipped.
                if (COMUtils.SUCCEEDED(hr))
                {
                    NdkCoreApiLib.INDKList ptrListAskAlerts = null;
                    NdkCoreApiLib.INDKList ptrListInfoAlerts = null;

                    COMUtils.CallMethod(() => { ptrListAskAlerts = ptrMapAlerts.GetElement("Ask") as NdkCoreApiLib.INDKList; });
                    COMUtils.CallMethod(() => { ptrListInfoAlerts = ptrMapAlerts.GetElement("Informative") as NdkCoreApiLib.INDKList; });

                    if (ptrListAskAlerts != null)
                    {
                        var count = ptrListAskAlerts.Count;
                        // Each element is an alert group map, the shape LaunchToast expects.
                        foreach (NdkCoreApiLib.INDKStringMap objectAlert in ptrListAskAlerts)
                        {
                            LaunchToast(objectAlert);
                        }
                    }

                    if (ptrListInfoAlerts != null)
                    {
                        var count = ptrListInfoAlerts.Count;
                        foreach (NdkCoreApiLib.INDKStringMap objectAlert in ptrListInfoAlerts)
                        {
                            LaunchToast(objectAlert);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Points the per-user COM registration of ToastActivation at the main executable with
        /// /LaunchSysTray, so Windows can start the process for a toast click. The doubled braces
        /// in the format string yield literal braces around the GUID.
        /// </summary>
        private void RegisterCOMServer()
        {
            string productPath = ALNEROConsole.Utils.ProductPaths.getProductPath();
            string exePath = "\"" + productPath + "ALNEROMain.exe" + "\" /LaunchSysTray";
            string regKey = string.Format("SOFTWARE\\Classes\\CLSID\\{{{0}}}\\LocalServer32", typeof(ToastActivation).GUID);

            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey, true);
                // OpenSubKey returns null when the key is absent, so it is created; any error is
                // only logged.
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regKey);
                }
                // A null name writes the key's default value, where LocalServer32 holds the
                // command line.
                key.SetValue(null, exePath);
                key.Close();
                key.Dispose();
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.DEBUG, "RegisterCOMServer(): Cannot register component to registry. Error {0}", e.Message);
            }
        }

        /// <summary>
        /// Deletes the whole CLSID key of ToastActivation for the current user; DeleteSubKeyTree
        /// throws when the key is absent, and that lands in the log.
        /// </summary>
        private void UnregisterCOMServer()
        {
            string pgPath = string.Format("SOFTWARE\\Classes\\CLSID\\{{{0}}}", typeof(ToastActivation).GUID);

            try
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(pgPath);
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.DEBUG, "UnregisterCOMServer(): Cannot register component to registry. Error {0}", e.Message);
            }
        }

        /// <summary>
        /// Adds the listener as a pool client with the code 2u, after which pool notifications
        /// reach Listener_NotifCallback; a missing pool or failing call only logs.
        /// </summary>
        private void RegisterToAlertManager()
        {
            var alertPool = ndk.getObject("PSCCGUIUtils.AlertPoolManager") as PSCCGUIUtilsLib.ICCGUIAlertPoolMgr;
            if (alertPool != null)
            {
                if (COMUtils.FAILED(COMUtils.CallMethod(() => { alertPool.AddClient(2u, listener); })))
                {
                    Logger.GetLogger().TraceMessage("ALERTS_AREA", Logger.LogLevel.DEBUG, "Cannot add client to alert manager");
                }
            }
        }

        /// <summary>
        /// Removes the same listener from the pool; called from Stop.
        /// </summary>
        private void UnregisterToAlertManager()
        {
            var alertPool = ndk.getObject("PSCCGUIUtils.AlertPoolManager") as PSCCGUIUtilsLib.ICCGUIAlertPoolMgr;
            if (alertPool != null)
            {
                if (COMUtils.FAILED(COMUtils.CallMethod(() => { alertPool.RemoveClient(listener); })))
                {
                    Logger.GetLogger().TraceMessage("ALERTS_AREA", Logger.LogLevel.DEBUG, "Cannot add client to alert manager");
                }
            }
        }

        /// <summary>
        /// Shows one toast for an alert group: settings come from the first entry of its Alerts
        /// list, while the list's length picks the text and the count. Values read through
        /// CallMethod keep their initial value when a read does not complete, so grouped stays true
        /// and expTime 0 hours.
        /// </summary>
        public void LaunchToast(NdkCoreApiLib.INDKStringMap alertGroupData)
        {
            NdkCoreApiLib.INDKStringMap configAlert = null;
            NdkCoreApiLib.INDKList listAlerts = null;

            if (alertGroupData != null)
            {
                if (COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { listAlerts = alertGroupData.GetElement("Alerts") as NdkCoreApiLib.INDKList; })))
                {
                    // Only the first alert of the group supplies the configuration; the others
                    // only add to the count.
                    COMUtils.CallMethod(() => { configAlert = listAlerts.GetAt(0) as NdkCoreApiLib.INDKStringMap; });
                }
            }

            // Without a configuration no toast is shown, but the popup timer at the end still
            // starts.
            if (configAlert != null)
            {
                string id = "";
                COMUtils.CallMethod(() => { id = alertGroupData.GetElement("GUID") as string; });
                ALNEROConsole.Utils.Alerts.AlertsDefs.IdType typeValue = 0;
                // FormType becomes the alert type, whose enum name is the Id in the launch JSON
                // and tags analytics.
                COMUtils.CallMethod(() => { typeValue = (ALNEROConsole.Utils.Alerts.AlertsDefs.IdType)Convert.ToInt32(configAlert.GetElement("FormType")); });
                ConsoleCommon.Utils.Alerts.GoogleTrackAlerts.notify(alertGroupData, typeValue);

                List<ActionButtons> buttonsToCreate = null;
                int notifButtonsCount = 0;
                COMUtils.CallMethod(() => { notifButtonsCount = Convert.ToInt32(configAlert.GetElement("NotifButtonsCount")); });
                // Buttons are numbered from 1: with NotifButtonsCount 2 the keys read are
                // NotifButton1, NotifButtonAction1, NotifButton2 and NotifButtonAction2.
                if (notifButtonsCount > 0)
                {
                    buttonsToCreate = new List<ActionButtons>();
                    for (int i = 1; i < notifButtonsCount + 1; i++)
                    {
                        ActionButtons actionButton = new ActionButtons();
                        COMUtils.CallMethod(() => { actionButton.text = Convert.ToString(configAlert.GetElement("NotifButton" + i.ToString())); });
                        COMUtils.CallMethod(() => { actionButton.action = Convert.ToString(configAlert.GetElement("NotifButtonAction" + i.ToString())); });
                        // A button with an action carries the same launch JSON as the toast, with its own action.
                        if (!String.IsNullOrEmpty(actionButton.action))
                        {
                            // For a type named X and action LoginVPN this gives
                            // {"Id":"X","Action":"LoginVPN"}, which Activate parses on click.
                            actionButton.action = JsonConvert.SerializeObject(new ToastInfo() { Id = typeValue.ToString(), Action = actionButton.action });
                        }

                        buttonsToCreate.Add(actionButton);
                    }
                }

                uint evtID = 0;
                COMUtils.CallMethod(() => { evtID = Convert.ToUInt32(configAlert.GetElement("EventID")); });
                string groupId = "";
                COMUtils.CallMethod(() => { groupId = Convert.ToString(configAlert.GetElement("ActionCenterGroup")); });
                bool asktype = false;
                COMUtils.CallMethod(() => { asktype = Convert.ToBoolean(configAlert.GetElement("AskType")); });
                string action = "";
                COMUtils.CallMethod(() => { action = Convert.ToString(configAlert.GetElement("NotifAction")); });
                double expTime = 00;
                // Hours until the toast expires, applied in InternalShowToast.
                COMUtils.CallMethod(() => { expTime = Convert.ToDouble(configAlert.GetElement("ActionCenterExpTime")); });
                string path = "";
                COMUtils.CallMethod(() => { path = Convert.ToString(configAlert.GetElement("Path")); });
                bool grouped = true;
                // When false, GenerateInformative gets a count of 0, so there is neither a number
                // prefix nor a path line.
                COMUtils.CallMethod(() => { grouped = Convert.ToBoolean(configAlert.GetElement("Grouped")); });
                bool alwaysShow = false;
                // An always-show alert reopens the popup window, so it pops up even inside a quiet
                // period.
                COMUtils.CallMethod(() => { alwaysShow = Convert.ToBoolean(configAlert.GetElement("W10NotifAlwaysShow")); });

                ToastInfo alertInfo = new ToastInfo();
                alertInfo.Action = action;
                alertInfo.Id = typeValue.ToString();

                var xml = new XmlDocument();

                string textInformative = "";
                // A single alert uses ActionCenterText; several use ActionCenterText2, which
                // GenerateInformative prefixes with the count when grouped.
                if (listAlerts.Count == 1)
                {
                    COMUtils.CallMethod(() => { textInformative = Convert.ToString(configAlert.GetElement("ActionCenterText")); });
                }
                else
                {
                    COMUtils.CallMethod(() => { textInformative = Convert.ToString(configAlert.GetElement("ActionCenterText2")); });
                }

                if (!String.IsNullOrWhiteSpace(textInformative))
                {
                    // Blank text is kept as is rather than translated.
                    textInformative = ALNEROConsole.Utils.Translator.UATranslate(textInformative);
                }

                // On activation status Result 0 the translated lowercase country and the city are
                // appended: country Spain, city Madrid add " (<translation of spain> (Madrid))".
                // VPN_DEFAULT_COUNTRY adds nothing. Status starts at 8, so an unreadable Result
                // appends nothing.
                if (evtID == ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_ACTIVATION_STATUS)
                {
                    uint status = 8;
                    COMUtils.CallMethod(() => { status = Convert.ToUInt32(configAlert.GetElement("Result")); });
                    if (status == 0u)
                    {
                        // init variables
                        string country = "";
                        string city = "";

                        COMUtils.CallMethod(() => { country = Convert.ToString(configAlert.GetElement("Country")); });
                        COMUtils.CallMethod(() => { city = Convert.ToString(configAlert.GetElement("City")); });

                        if (!String.IsNullOrWhiteSpace(country) && country != "VPN_DEFAULT_COUNTRY")
                        {
                            textInformative += " (" + ALNEROConsole.Utils.Translator.UATranslate(country.ToLower()) + " (" + city + "))";
                        }
                    }
                }

                // If serialization fails the launch argument stays empty, which Activate handles
                // as a click without an action.
                string json = "";
                try
                {
                    json = JsonConvert.SerializeObject(alertInfo);
                }
                catch (Exception e)
                {
                    Logger.GetLogger().TraceMessage("ALERTS_AREA", Logger.LogLevel.IMPORTANT, "Error serialize json object to send. Error: {0}", e.ToString());
                }

                // Ungrouped alerts pass count 0; grouped ones pass the number of alerts in the
                // group.
                xml.LoadXml(GenerateInformative(textInformative, json, path, grouped ? listAlerts.Count : 0, buttonsToCreate));

                if (alwaysShow)
                {
                    showNotifications = true;
                    timerShowNotifications.Enabled = false;
                }

                InternalShowToast(xml,
                            groupId,
                            id,
                            expTime);

                // Once shown, the alert group is discarded from the pool by its GUID.
                DiscarAlert(id);
            }

            // Starts the quiet window: the first toast after an idle period pops up, and later
            // ones within 25 seconds are suppressed until the Elapsed handler runs. A running
            // timer is left alone, so further toasts do not extend the window.
            if (!timerShowNotifications.Enabled)
            {
                timerShowNotifications.Start();
                showNotifications = false;
            }
        }

        /// <summary>
        /// Discards a group from the pool by GUID, passing uint.MaxValue as the second argument; a
        /// missing pool or failing call only logs.
        /// </summary>
        void DiscarAlert(string guid)
        {
            var alertPool = ndk.getObject("PSCCGUIUtils.AlertPoolManager") as PSCCGUIUtilsLib.ICCGUIAlertPoolMgr;
            if (alertPool != null)
            {
                if (COMUtils.FAILED(COMUtils.CallMethod(() => { alertPool.DiscardAlert(guid, uint.MaxValue); })))
                {
                    Logger.GetLogger().TraceMessage("ALERTS_AREA", Logger.LogLevel.DEBUG, "Cannot add client to alert manager");
                }
            }
        }

        /// <summary>
        /// Failed, Dismissed and Activated are attached to every toast but do nothing; click
        /// handling lives in ToastActivation.Activate.
        /// </summary>
        void Toast_Failed(ToastNotification sender, ToastFailedEventArgs args)
        {
        }

        void Toast_Dismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
        }

        void Toast_Activated(ToastNotification sender, object args)
        {
        }

        #endregion GENERIC UTILS

        #region Generic code

        /// <summary>
        /// Returns the toast XML string: app logo from the images folder, action as the launch
        /// argument, one text line, an optional path line and optional buttons.
        /// </summary>
        private string GenerateInformative(string text, string action, string path, int count, List<ActionButtons> buttons)
        {
            var content = new ToastContent()
            {
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        AppLogoOverride = new ToastGenericAppLogo()
                        {
                            HintCrop = ToastGenericAppLogoCrop.None,
                            Source = ALNEROConsole.Utils.ProductPaths.getImagesPath() + "img_About.png"
                        }
                    }
                },

                Launch = action,
            };

            // count 0 shows the text alone; otherwise the count prefixes it, so count 3 and text
            // "alerts" give "3 alerts".
            if (count == 0)
            {
                content.Visual.BindingGeneric.Children.Add(new AdaptiveText()
                {
                    Text = text,
                });
            }
            else
            {
                content.Visual.BindingGeneric.Children.Add(new AdaptiveText()
                {
                    Text = $"{count} {text}",
                });
            }

            // The path line appears only for a grouped single alert, never when count is 0.
            if (count == 1 && !String.IsNullOrEmpty(path))
            {
                content.Visual.BindingGeneric.Children.Add(new AdaptiveText()
                {
                    Text = path
                });
            }

            // With no buttons configured the list is null and no actions element is written.
            if (buttons != null)
            {
                var actions = new ToastActionsCustom();
                foreach (var button in buttons)
                {
                    // Each button's argument is its launch JSON (or nothing, without an action).
                    actions.Buttons.Add(new ToastButton(button.text, button.action));
                }
                content.Actions = actions;
            }

            return content.GetContent();
        }

        /// <summary>
        /// Shows the toast under APP_ID, expiring expTime hours from now; an expTime of 0 sets
        /// expiration to the moment of display.
        /// </summary>
        void InternalShowToast(XmlDocument document, string groupId, string id, double expTime)
        {
            ToastNotification toast = new ToastNotification(document);

            toast.ExpirationTime = (DateTime.Now.AddHours(expTime));

            toast.Activated += Toast_Activated;
            toast.Dismissed += Toast_Dismissed;
            toast.Failed += Toast_Failed;

            // An empty group id leaves the toast ungrouped.
            if (!string.IsNullOrEmpty(groupId))
            {
                toast.Group = groupId;
            }

            // During the quiet window the toast goes to the Action Center without a popup.
            toast.SuppressPopup = !showNotifications;

            var notifier = ToastNotificationManager.CreateToastNotifier(APP_ID);
            notifier.Show(toast);
        }
        #endregion Generic code

        #region Start/Stop

        /// <summary>
        /// Runs once until Stop: initializes the proxy if needed, arms the timer, hooks the
        /// listener and joins the alert pool, then writes the COM registry entry and registers the
        /// activation class factory.
        /// </summary>
        public void Start()
        {
            if (!initializedNotifications)
            {
                if (!ndk.Initialized)
                {
                    ndk.InitializeWithApplicationContext(ALNEROConsole.Utils.NDKUtils.GetApplicationContext(this));
                }

                timerShowNotifications.Interval = 25000;
                timerShowNotifications.Elapsed += TimerShowNotifications_Elapsed;

                listener.NotifCallback += new GenericListener.NotificationCallback(Listener_NotifCallback);
                RegisterToAlertManager();
                RegisterCOMServer();
                ToastActivation.Initialize();

                initializedNotifications = true;
            }
        }

        /// <summary>
        /// Revokes the class factory and leaves the alert pool; the registry entry and timer are
        /// untouched, and only RemoveActionCenterNotifications removes that entry.
        /// </summary>
        public void Stop()
        {
            if (initializedNotifications)
            {
                ToastActivation.Uninitialize();
                UnregisterToAlertManager();
                initializedNotifications = false;
            }
        }
        #endregion Start/Stop
    }

    /// <summary>
    /// COM class that Windows calls through INotificationActivationCallback when a toast or one of
    /// its buttons is clicked; Initialize registers its class factory.
    /// </summary>
    [ComVisible(true)]
    [Guid("0CB4EE40-825B-49A7-BCBB-10AA8A65661C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ALNEROConsole.Utils.NativeUtils.SystemCOMInterfaces.INotificationActivationCallback))]
    [ComSourceInterfaces(typeof(ALNEROConsole.Utils.NativeUtils.SystemCOMInterfaces.INotificationActivationCallback))]
    [ConsoleCommon.Utils.DontPublishCOMManifestAttribute()]
    public class ToastActivation : ALNEROConsole.Utils.NativeUtils.SystemCOMInterfaces.INotificationActivationCallback
    {
        /// <summary>
        /// Registration cookie from RegisterTypeForComClients; null until Initialize succeeds, and
        /// while null Uninitialize revokes nothing.
        /// </summary>
        private static int? cookie;

        /// <summary>
        /// EnumDisplayMonitors callback: when an app is visible on this monitor it writes 1 into
        /// the int at dwData and returns false to stop; otherwise true moves to the next monitor.
        /// </summary>
        private static bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData)
        {
            var visibility = (IAppVisibility)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("7E5FE3D9-985F-4908-91F9-EE19F9FD1514")));

            MONITOR_APP_VISIBILITY igDoNotDisturb = default(MONITOR_APP_VISIBILITY);
            if (visibility.GetAppVisibilityOnMonitor(hMonitor, ref igDoNotDisturb) == NativeUtils.HRESULT.S_OK && igDoNotDisturb == MONITOR_APP_VISIBILITY.MAV_APP_VISIBLE)
            {
                Marshal.WriteInt32(dwData, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the launcher is visible or any monitor shows a visible app; false also when
        /// IsLauncherVisible fails.
        /// </summary>
        private bool IsInMetro()
        {
            var visibility = (IAppVisibility)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("7E5FE3D9-985F-4908-91F9-EE19F9FD1514")));

            bool isVisible = false;
            if (visibility.IsLauncherVisible(ref isVisible) == NativeUtils.HRESULT.S_OK && !isVisible)
            {
                // An unmanaged int starts at 0 and is shared with MonitorEnumProc through dwData;
                // it is freed after reading.
                var ptrData = Marshal.AllocHGlobal(Marshal.SizeOf<int>());
                Marshal.WriteInt32(ptrData, 0, 0);
                NativeMethods.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, MonitorEnumProc, ptrData);
                isVisible = Marshal.ReadInt32(ptrData) == 1;
                Marshal.FreeHGlobal(ptrData);
            }

            return isVisible;
        }

        /// <summary>
        /// Parses the launch JSON, then acts. Empty arguments may open the Desktop folder, and a
        /// known Action logs an analytics event tagged with the alert Id and starts the console.
        /// Unparsable JSON or an unknown Action does nothing beyond the log.
        /// </summary>
        public void Activate(string appUserModelId, string invokedArgs, NativeUtils.SystemCOMInterfaces.NOTIFICATION_USER_INPUT_DATA[] data, uint dataCount)
        {
            ToastInfo alert = null;
            try
            {
                // invokedArgs is the launch JSON built in LaunchToast, for the toast or one of its buttons.
                alert = JsonConvert.DeserializeObject<ToastInfo>(invokedArgs);
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("ALERTS_AREA", Logger.LogLevel.IMPORTANT, "Error deserialize json object response. Error: {0}", e.ToString());
            }

            // Empty arguments open the Desktop folder in Explorer only when an immersive view is
            // showing and TabletMode is 1.
            if (string.IsNullOrEmpty(invokedArgs))
            {
                if (IsInMetro())
                {
                    try
                    {
                        // GetValue returns 0 when the value is missing but null when the key is
                        // missing; then the cast throws and the catch logs it.
                        if ((int)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\ImmersiveShell", "TabletMode", 0) == 1)
                        {
                            Process.Start(new ProcessStartInfo() { Verb = "explore", FileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop), UseShellExecute = true });
                        }
                    }
                    catch
                    {
                        Logger.GetLogger().TraceMessage("ALERTS_AREA", Logger.LogLevel.IMPORTANT, "Error checking windows mode");
                    }
                }
            }
            else if (alert != null && !string.IsNullOrEmpty(alert.Action))
            {
                // Action strings are compared with the constants in ToastActivationActions,
                // case-sensitively.
                if (alert.Action.Equals(ToastActivationActions.ACTION_FULL_REPORT))
                {
                    ALNEROConsole.Utils.GoogleTracker.trackEvent(
                                                        ALNEROConsole.Utils.GlobalDataModel.Instance.ProductInfoData.ProductProperties["AnalyticsNotificationsProperty"] as string,
                                                        ALNEROConsole.Utils.GoogleTracker.EVENT_CATEGORY_ACTIONS,
                                                        ALNEROConsole.Utils.GoogleTracker.EVENT_ACTIONS_ACTIONS_ACTION + "_" + alert.Id,
                                                        "LAUNCH_FULL_REPORT");

                    ToastActivationActions.ShowFullReports();

                }
                else if (alert.Action.Equals(ToastActivationActions.LOGIN_VPN))
                {
                    ALNEROConsole.Utils.GoogleTracker.trackEvent(
                                                        ALNEROConsole.Utils.GlobalDataModel.Instance.ProductInfoData.ProductProperties["AnalyticsNotificationsProperty"] as string,
                                                        ALNEROConsole.Utils.GoogleTracker.EVENT_CATEGORY_ACTIONS,
                                                        ALNEROConsole.Utils.GoogleTracker.EVENT_ACTIONS_ACTIONS_ACTION + "_" + alert.Id,
                                                        "LAUNCH_LOGIN_VPN");

                    ToastActivationActions.LoginVPN();

                }
                else if (alert.Action.Equals(ToastActivationActions.DASHBOARD_VPN))
                {
                    ALNEROConsole.Utils.GoogleTracker.trackEvent(
                                                        ALNEROConsole.Utils.GlobalDataModel.Instance.ProductInfoData.ProductProperties["AnalyticsNotificationsProperty"] as string,
                                                        ALNEROConsole.Utils.GoogleTracker.EVENT_CATEGORY_ACTIONS,
                                                        ALNEROConsole.Utils.GoogleTracker.EVENT_ACTIONS_ACTIONS_ACTION + "_" + alert.Id,
                                                        "LAUNCH_DASHBOARD_VPN");

                    ToastActivationActions.DasboardVPN();
                }
            }
        }

        /// <summary>
        /// Registers the class factory for local-server activation with multiple use; any failure
        /// is swallowed and cookie stays null.
        /// </summary>
        [SecurityCritical]
        public static void Initialize()
        {
            try
            {
                RegistrationServices regsvc = new RegistrationServices();
                cookie = regsvc.RegisterTypeForComClients(typeof(ToastActivation), RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
            }
            catch
            { }
        }

        /// <summary>
        /// Revokes the registration held by cookie, swallowing errors.
        /// </summary>
        [SecurityCritical]
        public static void Uninitialize()
        {
            if (cookie.HasValue)
            {
                try
                {
                    RegistrationServices regsvc = new RegistrationServices();
                    regsvc.UnregisterTypeForComClients(cookie.Value);
                }
                catch
                { }
            }
        }
    }

    /// <summary>
    /// Action names carried in the launch JSON and the console launches they trigger; each launch
    /// asks for elevation and does not wait for the process.
    /// </summary>
    public class ToastActivationActions
    {
        public const string ACTION_FULL_REPORT = "FullReports";
        public const string LOGIN_VPN = "LoginVPN";
        public const string DASHBOARD_VPN = "DashboardVPN";

        public static void ShowFullReports()
        {
            List<String> args = new List<string>();
            // Full reports open the Reports app with all reports: /App:Reports /Report:All.
            args.Add("/App:Reports");
            args.Add("/Report:All");
            ProcessUtils.LaunchProcess(ProductPaths.getProductPath() + "ALNEROConsole.exe", args, elevatePrivileges: true, useShellExecute: false, waitForProcess: false);
        }

        public static void LoginVPN()
        {
            List<String> args = new List<string>();
            // Login shows the VPN home page and then asks for login; DasboardVPN passes only the
            // first argument.
            args.Add("/Home:Show:VPN");
            args.Add("/VPN:Login");
            ProcessUtils.LaunchProcess(ProductPaths.getProductPath() + "ALNEROConsole.exe", args, elevatePrivileges: true, useShellExecute: false, waitForProcess: false);
        }

        public static void DasboardVPN()
        {
            List<String> args = new List<string>();
            args.Add("/Home:Show:VPN");
            ProcessUtils.LaunchProcess(ProductPaths.getProductPath() + "ALNEROConsole.exe", args, elevatePrivileges: true, useShellExecute: false, waitForProcess: false);
        }
    }

    /// <summary>
    /// Launch argument payload: Id is the alert type name and Action a ToastActivationActions
    /// string or another configured action.
    /// </summary>
    public class ToastInfo
    {
        public string Id { get; set; }
        public string Action { get; set; }
    }
}
