/*
 * Runs a delegate on a BackgroundWorker thread while the calling thread waits inside a nested
 * dispatcher frame. The call blocks for the caller, yet its dispatcher keeps handling messages.
 * Both classes follow the same sequence: set the delegate, call Start or Invoke, and read the
 * outcome once it returns. The completed handler ends the frame, which lets PushFrame return.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace BridaRex.Utils
{
    class TaskUtils
    {
        public class TaskWithoutResultAsync
        {
            /// <summary>
            /// Set before calling Start. A null action runs nothing, and Start returns hr as it
            /// was.
            /// </summary>
            public Action action = null;
            DispatcherFrame frame = new DispatcherFrame();
            /// <summary>
            /// 0 after a clean run. An exception from the action is turned into its HRESULT here
            /// instead of reaching the caller.
            /// </summary>
            public int hr = 0;
            public object returnValue = null;
            public int Start()
            {
                using (BackgroundWorker w = new BackgroundWorker())
                {
                    w.DoWork += new DoWorkEventHandler(W_DoWork);
                    w.WorkerSupportsCancellation = true;
                    w.RunWorkerCompleted += new RunWorkerCompletedEventHandler(W_RunWorkerCompleted);
                    // Continue must be true before the frame is pushed. W_RunWorkerCompleted sets
                    // it to false, which ends PushFrame.
                    frame.Continue = true;
                    w.RunWorkerAsync();
                    // Waits here, with the dispatcher still processing messages, until the worker
                    // completes.
                    Dispatcher.PushFrame(frame);
                    // Handlers are detached before the worker is disposed at the end of the using
                    // block.
                    w.DoWork -= new DoWorkEventHandler(W_DoWork);
                    w.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(W_RunWorkerCompleted);
                }
                return hr;
            }

            private void W_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                frame.Continue = false;
            }

            private void W_DoWork(object sender, DoWorkEventArgs e)
            {
                try
                {
                    if (action != null)
                    {
                        action.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    hr = Marshal.GetHRForException(ex);
                }
            }
        }

        public class TaskWithResultAsync<TResult>
        {
            DispatcherFrame frame = new DispatcherFrame();
            /// <summary>
            /// Holds the func's return value. It stays at default(TResult) when func is null or
            /// throws, because exceptions are swallowed below.
            /// </summary>
            public TResult result = default(TResult);
            public object returnValue = null;

            public Func<TResult> func;

            public TResult Invoke()
            {
                using (BackgroundWorker w = new BackgroundWorker())
                {

                    w.DoWork += new DoWorkEventHandler(W_DoWork);
                    w.WorkerSupportsCancellation = true;
                    w.RunWorkerCompleted += new RunWorkerCompletedEventHandler(W_RunWorkerCompleted);
                    frame.Continue = true;
                    w.RunWorkerAsync();
                    Dispatcher.PushFrame(frame);
                    w.DoWork -= new DoWorkEventHandler(W_DoWork);
                    w.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(W_RunWorkerCompleted);
                }

                return result;
            }



            private void W_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                frame.Continue = false;
            }

            private void W_DoWork(object sender, DoWorkEventArgs e)
            {
                try
                {
                    if (func != null)
                    {
                        // Written on the worker thread and read by Invoke only after the frame has
                        // ended.
                        result = func.Invoke();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
