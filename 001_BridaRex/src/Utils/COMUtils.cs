/*
 * Wraps delegate calls so callers get COM-style HRESULT integers instead of exceptions. CallMethod
 * runs an action inline or through TaskUtils and turns any exception into its HRESULT.
 * CallMethodAsync does the same on a started task. CallAsyncReturnMethod returns a value, or the
 * type default and a logged error on failure.
 */
using System;
using System.Threading.Tasks;
using TaskUtils;

namespace BridaRex.Utils
{
    class COMUtils
    {                        
        public const int S_OK = 0;
        public const int S_FAIL = -1;

        /// <summary>
        /// HRESULT sign rule: any non-negative code counts as success, so 1 passes while S_FAIL
        /// (-1) fails.
        /// </summary>
        public static bool SUCCEEDED(int hr)
        { return (hr >= 0); }

        public static bool FAILED(int hr)
        { return (hr < 0); }

        public static int CallMethod(Action a, bool processMessages = false)
        {
            int result = 0;
            try
            {

                if (processMessages == true)
                {
                    TaskUtils.TaskWithoutResultAsync taskWO = new TaskUtils.TaskWithoutResultAsync();
                    taskWO.action = a;
                    result = taskWO.Start();
                }
                else
                {
                    a();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; the caller sees only the exception's HRESULT, and 0
                // means the action completed.
                result = System.Runtime.InteropServices.Marshal.GetHRForException(ex);
            }
            return result;
        }

        public static TResult CallAsyncReturnMethod<TResult>(Func<TResult> action)
        {
            TResult result = default(TResult);
            try
            {
                TaskUtils.TaskWithResultAsync<TResult> taskWO = new TaskUtils.TaskWithResultAsync<TResult>();
                taskWO.func = action;
                result = taskWO.Invoke();
            }
            catch
            {
                // A failure returns default(TResult), so the caller cannot tell it apart from a
                // call that returned the default.
                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Error processing calling action");
            }

            return result;
        }

        public static async Task<int> CallMethodAsync(Action a)
        {
            int result = 0;
            try
            {
                await Task.Factory.StartNew(()=> { a(); });
            }
            catch (Exception ex)
            {
                result = System.Runtime.InteropServices.Marshal.GetHRForException(ex);
            }
            return result;
        }        
    }
}
