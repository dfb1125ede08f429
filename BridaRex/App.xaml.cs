using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using NdkCoreApiLib;
using BridaRex.Models.Alerts;
using BridaRex.Models.Listeners;
using BridaRex.Utils;
using BridaRex.Utils.Alerts;
using BridaRex.ViewModel.Alerts;
using BridaRex.Views.Alerts;

namespace BridaRex
{
    /// <summary>
    /// The console's start: one instance per mode, the NDK, the global data, then the main window,
    /// or only the dialog of an /App mode.
    /// </summary>
    public partial class App : Application
    {
        private Mutex instanceMutex = null;
        private AppGlobalEventSynchronizer globalEvent = null;
        private PSCCGUIUtilsLib.ICCGUIAlertPoolMgr alertPool = null;
        private GenericListener alertsListener = null;
        private readonly Dictionary<string, Window> alertWindows = new Dictionary<string, Window>();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The controls' default styles. Merged here rather than named by an assembly ThemeInfo
            // attribute: Mono (where the tests run) aborts reading such an attribute, as it has no WPF.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/BridaRex;component/Themes/Generic.xaml") });

            bool createdNew;
            instanceMutex = new Mutex(true, StartArguments.GetMutexName(e.Args), out createdNew);
            MessengerTokens.CommandLineRefreshMessage.CommandParams = e.Args;
            if (!createdNew)
            {
                // The running instance comes to the front on the global event and re-applies its
                // CommandParams. That array lives in each process: nothing in the code carries
                // these arguments across to it.
                try
                {
                    using (EventWaitHandle evt = EventWaitHandle.OpenExisting(AppGlobalEventSynchronizer.DEFAULT_GLOBAL_EVENT_NAME))
                        evt.Set();
                }
                catch (Exception) { }
                instanceMutex = null;
                Shutdown(ProcessUtils.ExitCodes.PROCESS_EXIT_CODE_OK);
                return;
            }

            GenericListener.defaultDispatchter = Dispatcher;
            NDKProxy.getInstance(ConsoleDefs.PSUACONSOLE_FILENAME);

            GlobalDataModel globalData = GlobalDataModel.Instance;
            globalData.PerformanceObj.AppLaunchedTime = DateTime.Now;
            // The areas the views read from the first screen on; each is created and initialised
            // when first read.
            _ = globalData.LangData;
            _ = globalData.WhiteMarkData;
            _ = globalData.ProductInfoData;
            _ = globalData.LicenseData;
            ResourceLoader.GetDefaultResourceInstance();

            Views.MainWindow main = new Views.MainWindow();
            MainWindow = main;
            if (StartArguments.GetMode(e.Args) == ProcessUtils.ProcessCommandArgs.PROCESS_ARGUMENT_ALERTS)
            {
                StartAlerts();
                return;
            }
            if (StartArguments.GetMode(e.Args) != null)
            {
                // An /App mode shows only its dialog, if it has one, and ends with it.
                Messenger.Default.Send(new MessengerTokens.CommandLineRefreshMessage());
                Shutdown(ProcessUtils.ExitCodes.PROCESS_EXIT_CODE_OK);
                return;
            }

            MonitorGlobalEvent();
            main.Show();
            Messenger.Default.Send(new MessengerTokens.NavigationHomeMessage { Id = MessengerTokens.Tokens.HOME });
            Messenger.Default.Send(new MessengerTokens.CommandLineRefreshMessage());
        }

        /// <summary>
        /// The synchronizer waits for one signal, so after each one the event is reset and
        /// watched again.
        /// </summary>
        private void MonitorGlobalEvent()
        {
            globalEvent = new AppGlobalEventSynchronizer();
            globalEvent.CreateOrAttachToEvent();
            globalEvent.OnGlobalEvent += GlobalEvent_OnGlobalEvent;
            globalEvent.StartMonitoringEvent();
        }

        private void GlobalEvent_OnGlobalEvent(string evtName)
        {
            try
            {
                using (EventWaitHandle evt = EventWaitHandle.OpenExisting(evtName))
                    evt.Reset();
            }
            catch (Exception) { }
            globalEvent.Dispose();
            MonitorGlobalEvent();

            if (MainWindow.WindowState == WindowState.Minimized)
                MainWindow.WindowState = WindowState.Normal;
            MainWindow.Activate();
        }

        /// <summary>
        /// The /App:Alerts mode: a window for each alert group the alert pool holds, and for each
        /// one it hands on later. An answer or a close ends that window; the last one ends the mode.
        /// </summary>
        private void StartAlerts()
        {
            alertPool = NDKProxy.getInstance(ConsoleDefs.PSUACONSOLE_FILENAME).getObject(PSCCGuiUtilsDefs.NDK_PLUGIN_ALERTPOOL_MGR) as PSCCGUIUtilsLib.ICCGUIAlertPoolMgr;
            Messenger.Default.Register<MessengerTokens.AlertResponseMessage>(this, msg => CloseAlert(msg.Guid));
            Messenger.Default.Register<MessengerTokens.AlertClosingMessage>(this, msg => CloseAlert(msg.Guid));
            if (alertPool != null)
            {
                alertsListener = new GenericListener();
                alertsListener.NotifCallback += data => ShowAlerts();
                // The toast manager is the pool's client 2; the code names no number for the
                // console's alerts, so they register as client 1.
                COMUtils.CallMethod(() => alertPool.AddClient(1u, alertsListener));
            }
            ShowAlerts();
        }

        /// <summary>
        /// A group already shown is refreshed. A new one gets the zero-trust alert for an untrusted
        /// (blocked) file and the generic one otherwise, shown in the view its model names
        /// (ExtendView) or, as both are grid-format alerts, in the grid view.
        /// </summary>
        private void ShowAlerts()
        {
            foreach (INDKStringMap group in AlertGroups.Read(alertPool))
            {
                string guid = AlertGroups.GetGuid(group);
                if (string.IsNullOrEmpty(guid))
                    continue;
                if (alertWindows.ContainsKey(guid))
                {
                    Messenger.Default.Send(new MessengerTokens.AlertRefreshMessage(alertWindows[guid].DataContext) { Data = group });
                    continue;
                }
                AlertsGenericViewModel vm = AlertGroups.GetFormType(group) == AlertsDefs.IdType.UntrustedFile ? new AlertZeroTrustViewModel() : (AlertsGenericViewModel)new AlertDummyViewModel();
                vm.InitializeEx();
                Messenger.Default.Send(new MessengerTokens.AlertInitMessage(vm, group));
                AlertsGenericModel model = vm.DataModel.LocalData;
                Views.AlertWindow window = new Views.AlertWindow { DataContext = vm };
                window.alertView.Content = model.ExtendView ?? new AlertPCOPGridFormatView();
                window.Closed += (sender, e) =>
                {
                    if (alertWindows.Remove(guid))
                        vm.CloseActionCommand.Execute(null);
                    vm.FinalizeEx();
                    if (alertWindows.Count == 0)
                        EndAlerts();
                };
                alertWindows[guid] = window;
                window.Show();
            }
            if (alertWindows.Count == 0)
                EndAlerts();
        }

        private void CloseAlert(string guid)
        {
            Window window;
            if (guid != null && alertWindows.TryGetValue(guid, out window))
            {
                alertWindows.Remove(guid);
                window.Close();
            }
        }

        private void EndAlerts()
        {
            if (alertsListener != null)
                COMUtils.CallMethod(() => alertPool.RemoveClient(alertsListener));
            alertsListener = null;
            Shutdown(ProcessUtils.ExitCodes.PROCESS_EXIT_CODE_OK);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (instanceMutex != null)
            {
                if (globalEvent != null)
                {
                    globalEvent.StopMonitoringEvent();
                    globalEvent.Dispose();
                }
                Messenger.Default.Send(new MessengerTokens.GlobalActionMessage { action = MessengerTokens.GlobalActionMessage.TAction.eCloseApplication });
                ResourceLoader.GetDefaultResourceInstance().Dispose();
                instanceMutex.ReleaseMutex();
            }
            base.OnExit(e);
        }
    }
}
