/*
 * Wraps calls to COM objects so that exceptions become HRESULT integers, with SUCCEEDED and FAILED
 * testing them by sign. CallMethod runs an action inline or through a TaskUtils task, and
 * CallMethodAsync runs it on the thread pool. CreateInstance builds an object from a ProgID and
 * returns null on failure. CallAsyncReturnMethod returns default(TResult) on failure.
 */
using PSCCGUIUtilsLib;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace BridaRex.Utils
{
    public class COMUtilsCounter
    {
        public static Int64 Counters = 0;
    }

    class COMUtils
    {
        /// <summary>
        /// Constant S_OK value.
        /// </summary>
        public const int S_OK = 0;

        /// <summary>
        /// Constant S_FAIL value.
        /// </summary>
        public const int S_FAIL = -1;

        /// <summary>
        /// Check SUCCEEDED.
        /// </summary>
        /// <param name="hr"></param>
        /// <returns></returns>
        public static bool SUCCEEDED(int hr)
        {
            // Any non-negative code counts as success, so 0 and 1 both pass, while -1 (S_FAIL)
            // does not.
            return hr >= 0;
        }


        /// <summary>
        /// Check FAILED.
        /// </summary>
        /// <param name="hr"></param>
        /// <returns></returns>
        public static bool FAILED(int hr)
        {
            return hr < 0;
        }


        /// <summary>
        /// Método base para execução das ações referente ao firewall.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="processMessages"></param>
        /// <returns></returns>
        public static int CallMethod(Action a, bool processMessages = false)
        {
            // Stays S_OK when the action runs inline and returns normally.
            int hr = S_OK;
            try
            {
                if (processMessages)
                {
                    var ts = new TaskUtils.TaskWithoutResultAsync() { action = a };
                    // On this route the result comes from the task's Start rather than defaulting
                    // to S_OK.
                    hr = ts.Start();
                }
                else
                {
                    a();
                }
            }
            catch (Exception ex)
            {
                // Turns the exception into its HRESULT, so COM errors reach the caller as a
                // failing code instead of a thrown exception.
                hr = Marshal.GetHRForException(ex);
            }

            return hr;
        }

        /// <summary>
        /// Create a object instantce.
        /// </summary>
        /// <param name="progId"></param>
        /// <returns></returns>
        public static object CreateInstance(string progId)
        {
            // Stays null when the ProgID is not registered, because GetTypeFromProgID then gives
            // null, or when creation throws and the error is logged.
            object objectInstance = null;

            try
            {
                Type progType = Type.GetTypeFromProgID(progId);
                if (progType != null)
                {
                    objectInstance = Activator.CreateInstance(progType);
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error,
                                                "Error getting instance from progid '{0}'. Exception {1}",
                                                progId, ex.Message);
            }

            return objectInstance;
        }

        public static TResult CallAsyncReturnMethod<TResult>(Func<TResult> action)
        {
            // Returned unchanged, as default(TResult), if Invoke throws. The exception's details
            // are not logged.
            var result = default(TResult);
            try
            {
                var ts = new TaskUtils.TaskWithResultAsync<TResult>() { func = action };
                result = ts.Invoke();
            }
            catch 
            {
                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Error processing calling action");
            }
            return result;
        }

        public async static Task<int> CallMethodAsync(Action a)
        {
            int hr = S_OK;
            try
            {
                // Awaiting the task rethrows the action's exception here, where it is converted
                // the same way as in CallMethod.
                await Task.Factory.StartNew(() =>
                {
                    a();
                });
            }
            catch (Exception ex)
            {
                hr = Marshal.GetHRForException(ex);
            }

            return hr;
        }
    }
}
