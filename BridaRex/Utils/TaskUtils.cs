using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Threading;

namespace BridaRex.Utils
{
    class TaskUtils
    {
        public class TaskWithoutResultAsync
        {
            public Action action;
            public int hr;
            public object returnValue;
            /// <summary>
            /// One frame per instance; Start sets Continue again, so an instance can be started
            /// more than once.
            /// </summary>
            DispatcherFrame frame = new DispatcherFrame();
            public int Start()
            {
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {

                    backgroundWorker.DoWork += W_DoWork;
                    backgroundWorker.WorkerSupportsCancellation = true;
                    backgroundWorker.RunWorkerCompleted += W_RunWorkerCompleted;
                    frame.Continue = true;
                    backgroundWorker.RunWorkerAsync();

                    // Do not continue until the background worker has done its work.  
                    // This will stop this method from completing while still allowing the UI to process Window events.
                    System.Windows.Threading.Dispatcher.PushFrame(frame);

                    // Cleanup background worker.
                    backgroundWorker.DoWork -= W_DoWork;
                    backgroundWorker.RunWorkerCompleted -= W_RunWorkerCompleted;
                }
                // Zero unless the action threw, in which case it holds the exception's HRESULT.
                return hr;
            }

            void W_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                frame.Continue = false;
            }

            void W_DoWork(object sender, DoWorkEventArgs e)
            {
                try
                {
                    if (action != null)
                    {
                        action();
                    }
                }
                catch (Exception exc)
                {
                    // Read only after PushFrame returns, which happens after the completed handler
                    // runs.
                    this.hr = System.Runtime.InteropServices.Marshal.GetHRForException(exc);
                }
            }
        }

        public class TaskWithResultAsync<TResult>
        {
            DispatcherFrame frame = new DispatcherFrame();
            public Func<TResult> func;
            public TResult result;
            public object returnValue;
            public TResult Invoke()
            {
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {

                    backgroundWorker.DoWork += W_DoWork;
                    backgroundWorker.WorkerSupportsCancellation = true;
                    backgroundWorker.RunWorkerCompleted += W_RunWorkerCompleted;
                    frame.Continue = true;
                    backgroundWorker.RunWorkerAsync();

                    // Do not continue until the background worker has done its work.  
                    // This will stop this method from completing while still allowing the UI to process Window events.
                    System.Windows.Threading.Dispatcher.PushFrame(frame);

                    // Cleanup background worker.
                    backgroundWorker.DoWork -= W_DoWork;
                    backgroundWorker.RunWorkerCompleted -= W_RunWorkerCompleted;
                }
                return result;
            }

            void W_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                frame.Continue = false;
            }

            void W_DoWork(object sender, DoWorkEventArgs e)
            {
                try
                {
                    if (func != null)
                    {
						// Any exception is swallowed, so a failed call returns default(TResult),
						// indistinguishable from a real default result.
						result = func();
					}
                }
                catch
                {
                }
            }
        }
    }
}
