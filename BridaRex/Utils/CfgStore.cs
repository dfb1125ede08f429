/*
 * Reads and writes console configuration items through the UA.Config object from the console
 * proxy. setValue works in the background and returns at once, while getValue blocks until it has
 * a result. Errors in either are absorbed by CallMethod and never thrown.
 */
using System;
using System.ComponentModel;
using PSUAApiLib;

namespace BridaRex.Utils
{
    class CfgStore
    {
        /// <summary>
        /// Set value in console ini file.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        public static void setValue(object item, object value)
        {
            // The write runs on a BackgroundWorker, and the value travels as e.Argument. Callers
            // get no completion signal and no result, and a failed Set goes unnoticed.
            var worker = new BackgroundWorker();
            worker.DoWork +=
                new DoWorkEventHandler((s, e) =>
                {
                    var proxy = NDKProxy.getInstance("PSUAConsole.dat");
                    PSUAApiLib.IUAConfig ptrConfigStore = proxy.getObject("UA.Config") as PSUAApiLib.IUAConfig;

                    if (ptrConfigStore != null)
                        COMUtils.CallMethod(() =>
                        {
                            ptrConfigStore.Set(item, null, e.Argument);
                        });
                });

            worker.RunWorkerAsync(value);
        }

        /// <summary>
        /// Get value from console store.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public static object getValue(object item, object defValue = null)
        {
            // defValue is returned when the store is missing or Get throws. If Get succeeds and
            // returns null, null is returned instead of defValue.
            Object returnValue = defValue;

            var proxy = NDKProxy.getInstance("PSUAConsole.dat");
            PSUAApiLib.IUAConfig ptrConfigStore = proxy.getObject("UA.Config") as PSUAApiLib.IUAConfig;

            if (ptrConfigStore != null)
                COMUtils.CallMethod(() =>
                {
                    returnValue = ptrConfigStore.Get(item, null);
                });

            return returnValue;
        }
    }
}
