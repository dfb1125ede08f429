using System;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using BridaRex.Models.Listeners;
using BridaRex.Utils;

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
            Messenger.Default.Send(new MessengerTokens.CommandLineRefreshMessage());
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
