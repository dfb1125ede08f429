/*
 * Registers or unregisters a listener for a subscription type on the console object obtained
 * through the NDKProxy singleton. Both methods take the same steps: initialize the proxy if
 * needed, fetch the object, cast it, make the call through COMUtils and turn its outcome into a
 * Boolean.
 */
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using BridaRex;
using System;
namespace BridaRex.Utils
{
    public class SubscriptorUtils
    {
        /// <summary>
        /// Method that register console as suscriptor in NDK
        /// </summary>
        /// <param name="suscriptionType"></param>
        /// <param name="listener"></param>
        /// <returns></returns>
        public static Boolean registerSuscription(string suscriptionType, INDKListener listener)
        {
            NDKProxy ndk = NDKProxy.getInstance();

            // Initialization is lazy: it happens on the first call that finds the proxy
            // uninitialized, using the file name given here.
            if (!ndk.Initialized)
                ndk.Initialize("BridaRex.dat");

            Boolean suscribed = false;

            Object console = ndk.getObject("PSCCGUIUtils.Console");
            var ptrConsole = console as ICCGUIConsole;
            // If the object is missing or does not implement ICCGUIConsole, the method returns
            // false without logging.
            if (ptrConsole != null)
            {
                // COMUtils.SUCCEEDED judges the call's outcome, and a failure is logged before
                // false is returned.
                suscribed = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { ptrConsole.RegisterSuscription(suscriptionType, listener); }, false));

                if (!suscribed)
                     Logger.GetLogger().TraceMessage(LogConstants.LICENSE_MODEL_AREA, Logger.LogLevel.Error, "Error registering suscriptor");
  
            }
            return suscribed;
        }
        /// <summary>
        /// Method that unregister as suscriptor in NDK
        /// </summary>
        /// <param name="suscriptionType"></param>
        /// <param name="listener"></param>
        /// <returns></returns>
        public static Boolean unRegisterSuscription(string suscriptionType, INDKListener listener)
        {

            NDKProxy ndk = NDKProxy.getInstance();

            if (!ndk.Initialized)
                ndk.Initialize("BridaRex.dat");


            Boolean suscribed = false;
            Object console = ndk.getObject("PSCCGUIUtils.Console");

            var ptrConsole = console as ICCGUIConsole;
            if (ptrConsole != null)
            {
                // Same steps as registration; here true means the unregister call succeeded.
                suscribed = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { ptrConsole.UnregisterSuscription(suscriptionType, listener); }, false));
                if (!suscribed)
                    Logger.GetLogger().TraceMessage(LogConstants.LICENSE_MODEL_AREA, Logger.LogLevel.Error, "Error unregistering suscriptor");
            }

            return suscribed;
        }
    }
}
