/*
 * Turns a signal on a named Windows event, which other processes can also set, into a callback on
 * the WPF UI thread. CreateOrAttachToEvent opens the named event, or creates it with a rule that
 * lets every user set it and wait on it. StartMonitoringEvent then runs a worker thread that
 * blocks on that event and on a private close event. When the named event fires, the worker posts
 * a call to the dispatcher that raises OnGlobalEvent with the event name; when the close event
 * fires, the worker just ends. Each worker handles one wake-up, so monitoring has to be started
 * again to catch the next signal.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace BridaRex.Utils
{
    public class AppGlobalEventSynchronizer : IDisposable
    {
        #region Variables
        public delegate void GlobalEventFunc(string evtName);
        /// <summary>
        /// Named event shared with other processes; it stays null until CreateOrAttachToEvent opens
        /// or creates it.
        /// </summary>
        private EventWaitHandle eventWaitHandle = null;
        /// <summary>
        /// Unnamed event local to this process; setting it wakes the worker so that it exits
        /// without raising OnGlobalEvent.
        /// </summary>
        private EventWaitHandle closeWaitHandle = null;

        /// <summary>
        /// Set by CreateOrAttachToEvent and passed to each OnGlobalEvent handler.
        /// </summary>
        public string eventWaitHandleName = string.Empty;
        public event GlobalEventFunc OnGlobalEvent = null;
        private object synchObj = new object();
        private Thread m_thread = null;
        private bool disposedValue = false;

        /// <summary>
        /// The "Global\" prefix puts the event in the machine-wide kernel namespace, so processes
        /// in every session open the same object.
        /// </summary>
        public const string DEFAULT_GLOBAL_EVENT_NAME = "Global\\{52E87315-D10C-4015-AC2C-0317B0695AA9}";

        #endregion Variables

        #region Methods

        public bool CreateOrAttachToEvent(string name = AppGlobalEventSynchronizer.DEFAULT_GLOBAL_EVENT_NAME)
        {
            // Before the handle is replaced, the worker that may be waiting on the old handle is
            // stopped, and only then is the old handle released.
            if (eventWaitHandle != null)
            {
                StopMonitoringEvent();
                eventWaitHandle.Dispose();
                eventWaitHandle = null;
            }
            eventWaitHandleName = name;
            try
            {
                // Opening asks only for Modify and Synchronize, the rights needed to set the event
                // and wait on it; any failure, including the event not existing yet, falls through
                // to creation.
                eventWaitHandle = EventWaitHandle.OpenExisting(
                                              eventWaitHandleName,
                                              EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize);
            }
            catch
            {
                // Could not open existing global event => create it.
                try
                {
                    EventWaitHandleSecurity securitySettings = new EventWaitHandleSecurity();
                    // WorldSid is the Everyone group, so processes running under other accounts
                    // can open the event with the same two rights.
                    securitySettings.AddAccessRule(
                        new EventWaitHandleAccessRule(
                            new SecurityIdentifier(
                                WellKnownSidType.WorldSid, null),
                                EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize,
                                AccessControlType.Allow));

                    bool createdNew = true;
                    // Manual reset and initially unset: once set, the event stays signaled until
                    // it is reset, so every process waiting on it is released.
                    eventWaitHandle = new EventWaitHandle(
                        false,
                        EventResetMode.ManualReset,
                        eventWaitHandleName,
                        out createdNew,
                        securitySettings);
                }
                catch { }
            }
            // False only when both opening and creating failed, since the exceptions from both are
            // swallowed.
            return (eventWaitHandle != null);
        }

        public bool IsMonitoringEvent()
        {
            if (m_thread != null)
            {
                return m_thread.IsAlive;
            }
            return false;
        }

        /// <summary>
        /// Needs a handle from CreateOrAttachToEvent, because the worker waits on eventWaitHandle.
        /// A finished Thread cannot be restarted, so a new one is built whenever the old one is
        /// missing or dead. Returns true if a worker is running afterwards, including one that was
        /// already running.
        /// </summary>
        public bool StartMonitoringEvent()
        {
            if (m_thread == null || !m_thread.IsAlive)
            {
                try
                {
                    if (m_thread == null || !m_thread.IsAlive)
                        m_thread = new Thread(new ParameterizedThreadStart(CheckEventThread));
                    // Reset clears a Set left by an earlier StopMonitoringEvent; without it the
                    // new worker would wake on the close event at once and exit.
                    if (closeWaitHandle == null) closeWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
                    else closeWaitHandle.Reset();
                    m_thread.Start(this);
                }
                catch { }
            }
            if (m_thread != null)
                return m_thread.IsAlive;
            return false;
        }

        /// <summary>
        /// WaitAny returns the index of the handle that fired: 0 is the named event and raises the
        /// callback, 1 is the close event and ends quietly. The thread waits only once and then
        /// returns.
        /// </summary>
        private void CheckEventThread(object objSync)
        {
            AppGlobalEventSynchronizer sync = objSync as AppGlobalEventSynchronizer;
            if (sync != null)
            {
                WaitHandle[] waitHandles = new WaitHandle[] { eventWaitHandle, closeWaitHandle };
                int retVal = WaitHandle.WaitAny(waitHandles);
                if (retVal == 0)
                    sync.GlobalEventSignaled();
            }
        }

        /// <summary>
        /// Returns true when there is no worker or close event; otherwise it returns whether the
        /// worker is still alive after a 1 ms pause, so true can mean that it has not finished yet.
        /// </summary>
        public bool StopMonitoringEvent()
        {
            if (m_thread != null && closeWaitHandle != null)
            {
                closeWaitHandle.Set();
                Thread.Sleep(1); //Removing will cause out of memory exception when started after stopping and immediately current/app exits
            }
            else return true;
            return m_thread.IsAlive;
        }

        /// <summary>
        /// Runs on the worker thread. BeginInvoke queues the handler call onto the WPF UI thread
        /// without waiting for it, and nothing is raised when there is no current Application.
        /// </summary>
        private void GlobalEventSignaled()
        {
            lock (synchObj)
            {
               
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action<AppGlobalEventSynchronizer>((objSync) =>
                      {
                          // An exception from any handler is swallowed, and handlers after it in
                          // the invocation list do not run for that signal.
                          try
                          {
                              if (objSync.OnGlobalEvent != null)
                              {
                                  objSync.OnGlobalEvent(objSync.eventWaitHandleName);
                      }
                          }
                          catch
                          {
                          }
                      }), this);
                }
            }
        }
        #endregion Methods

        #region IDisposable Support
       
        /// <summary>
        /// Only an explicit Dispose stops the worker and releases both handles; the finalizer path
        /// only marks the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    StopMonitoringEvent();
                    if (eventWaitHandle != null) eventWaitHandle.Dispose();
                    if (closeWaitHandle != null) closeWaitHandle.Dispose();
                }

                disposedValue = true;
            }
        }

        ~AppGlobalEventSynchronizer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
