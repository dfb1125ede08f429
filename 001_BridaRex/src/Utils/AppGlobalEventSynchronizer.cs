/*
 * Lets several processes share a named manual-reset kernel event and reports its signal on the WPF
 * UI thread. CreateOrAttachToEvent opens the named event or, if that fails, creates it with rights
 * for the world SID. StartMonitoringEvent then starts a background thread that waits on that event
 * and on a private close event. When the named event fires first, the thread posts OnGlobalEvent
 * to the application dispatcher with the event name. Setting the close event through
 * StopMonitoringEvent or Dispose ends the wait with no callback. Each thread waits only once, so
 * monitoring must be started again after every signal.
 */
using System;
using System.Threading;
using System.Windows;
using System.Security.AccessControl;
using System.Security.Principal;

namespace BridaRex.Utils
{
    class AppGlobalEventSynchronizer : IDisposable
    {
        /// <summary>
        /// The "Global\" prefix puts the name in the global kernel namespace, so processes in other
        /// sessions can open the same event.
        /// </summary>
        public const string DEFAULT_GLOBAL_EVENT_NAME = "Global\\{52E87315-D10C-4015-AC2C-0317B0695AA9}";

        //Event handler.
        EventWaitHandle eventWaitHandle = null;
        /// <summary>
        /// Unnamed manual-reset event that the monitoring thread waits on beside the named one;
        /// setting it ends the wait without raising OnGlobalEvent.
        /// </summary>
        EventWaitHandle closeWaitHandle = null;
        /// <summary>
        /// Name last passed to CreateOrAttachToEvent; it is handed to every OnGlobalEvent handler.
        /// </summary>
        public string eventWaitHandleName = String.Empty;

        /// <summary>
        /// Returns true when a handle is held. An earlier handle is released after the monitor is
        /// asked to stop. Monitoring is not restarted here, so the caller must call
        /// StartMonitoringEvent again.
        /// </summary>
        public bool CreateOrAttachToEvent(string name = DEFAULT_GLOBAL_EVENT_NAME)
        {
            if (eventWaitHandle != null)
            {
                StopMonitoringEvent();
                eventWaitHandle.Dispose();
                eventWaitHandle = null;
            }
            eventWaitHandleName = name;
            try
            {
                // Modify and Synchronize are enough to set or reset the event and to wait on it;
                // any failure here, missing event or denied access alike, falls through to
                // creating it.
                eventWaitHandle = EventWaitHandle.OpenExisting(eventWaitHandleName, EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize);
            }
            catch
            {
                try
                {
                    // Grants the world SID the same two rights, so processes under other accounts
                    // can open and signal the event.
                    var ews = new EventWaitHandleSecurity();
                    ews.AddAccessRule(new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize,
                        AccessControlType.Allow)
                        );
                    bool createdNew = true;
                    // A named constructor opens the event instead if another process created it in
                    // the meantime; createdNew tells which happened but is not read. Manual reset
                    // keeps the event signaled until it is reset, which releases every waiter.
                    eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, eventWaitHandleName, out createdNew, ews);
                }
                catch
                {
                }
            }
            // Failures of both the open and the create are swallowed, so false here is the only
            // sign of them.
            return eventWaitHandle != null;
        }


        /// <summary>
        /// Determines whether the event is currently being monitored.
        /// Note: The answer of this function can be changed in next moment.
        /// </summary>
        public bool IsMonitoringEvent()
        {
            if (m_thread != null)
                return m_thread.IsAlive;
            return false;
        }

        Thread m_thread = null;

        /// <summary>
        /// A thread whose wait has ended is replaced by a new one, so monitoring can start again.
        /// </summary>
        public bool StartMonitoringEvent()
        {
            if (m_thread == null || !m_thread.IsAlive)
            {
                try
                {
                    if (m_thread == null || !m_thread.IsAlive)
                        m_thread = new Thread(CheckEventThread);
                    // The close event is reset when reused, otherwise a set left by an earlier
                    // StopMonitoringEvent would end the new wait at once.
                    if (closeWaitHandle == null)
                        closeWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset); else
                        closeWaitHandle.Reset();
                    // Needs a handle from CreateOrAttachToEvent first; errors from creating or
                    // starting the thread are swallowed and show only in the return value.
                    m_thread.Start(this);
                }
                catch
                {
                }
            }
            if (m_thread != null)
                return m_thread.IsAlive;
            return false;
        }

        void CheckEventThread(object objSync)
        {
            var synchObj = objSync as AppGlobalEventSynchronizer;
            if (synchObj != null)
            {
                // Index 0 is the named event, so a result of 0 means it fired and 1 means a stop
                // request; when both are signaled, WaitAny reports the lowest index.
                var waitHandles = new WaitHandle[] { eventWaitHandle, closeWaitHandle };
                if (0 == WaitHandle.WaitAny(waitHandles, System.Threading.Timeout.Infinite))
                    synchObj.GlobalEventSignaled();
            }
        }
        /// <summary>
        /// Sets the close event and pauses 1 ms so the thread can leave its wait. It returns true
        /// when there is no thread or close event, and otherwise whether the thread is still alive.
        /// </summary>
        public bool StopMonitoringEvent()
        {
            if ((m_thread != null)&&(closeWaitHandle != null))
            {
                closeWaitHandle.Set();
                Thread.Sleep(1);
            }
            else
            {
                return true;
            }

            return m_thread.IsAlive;
        }

        /// <summary>
        /// Lock that serializes posting from monitoring threads.
        /// </summary>
        object synchObj = new object();
        public delegate void GlobalEventFunc(string evtName);
        public event GlobalEventFunc OnGlobalEvent = null;

        /// <summary>
        /// Runs on the monitoring thread. BeginInvoke queues the handlers on the UI thread without
        /// blocking. With no current Application the signal is dropped, and any exceptions the
        /// handlers throw are swallowed.
        /// </summary>
        void GlobalEventSignaled()
        {
            lock (synchObj)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action<AppGlobalEventSynchronizer>((objSync) =>
                            {
                                try
                                {
                                    if (objSync.OnGlobalEvent != null)
                                        objSync.OnGlobalEvent(objSync.eventWaitHandleName);
                                }
                                catch
                                {
                                }
                            }
                        ),
                        new object[] { this }
                    );
                }
            }
        }
        #region IDisposable Support
        bool disposedValue = false;

        /// <summary>
        /// With disposing set, it stops monitoring, joins the thread until the close event ends its
        /// wait, and only then disposes both handles, so none is released while the thread still
        /// waits on it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    StopMonitoringEvent();
                    if ((m_thread != null) && m_thread.IsAlive)
                        m_thread.Join();
                    if (eventWaitHandle != null)
                        eventWaitHandle.Dispose();
                    if (closeWaitHandle != null)
                        closeWaitHandle.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Passes false so the finalizer touches no other managed object.
        /// </summary>
        ~AppGlobalEventSynchronizer()
        {
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
