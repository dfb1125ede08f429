/*
 * Tracks whether the platform service and the product service are available. It reads both states
 * once at construction and again on each notification from the prodAdiag COM object. The
 * constructor hooks the callback to the listener, fetches the object through NDKProxy, polls both
 * states and then registers the listener; FinalizeEx unregisters it. If the object cannot be
 * obtained, both flags stay false and no listener is registered.
 */
using System;
using PSCCGUIUtilsLib;
using NdkCoreApiLib;
using BridaRex.Utils;
using BridaRex.Models.Listeners;

namespace BridaRex.Models.Globals
{
    public class ServicesHealthModel : ModelBase
    {
        GenericListener adiagListener = new GenericListener();
        ICGUIProdAdiag prodAdiag = null;

        private bool platformServiceOnline;
        private bool productServiceOnline;

        public ServicesHealthModel()
        {
            NDKProxy ndk = NDKProxy.getInstance("PSUAConsole.dat");
            // Attached before the listener is registered, so the callback is already in place when
            // notifications can first be delivered.
            adiagListener.NotifCallback += new GenericListener.NotificationCallback(AdiagListener_NotifCallback);
            prodAdiag = ndk.getObject("PSCCGUIUtils.ConsoleNotifications") as ICGUIProdAdiag;
            if (prodAdiag != null)
            {
                COMUtils.CallMethod(() => { this.PlatformServiceOnline = Convert.ToBoolean(prodAdiag.IsPlatFormServiceAvailable()); });
                COMUtils.CallMethod(() => { this.ProductServiceOnline = Convert.ToBoolean(prodAdiag.IsProductServRunning()); });
                // A failed registration is only logged, and construction carries on with the
                // states already read.
                int e = COMUtils.CallMethod(() => { prodAdiag.AddListener(adiagListener); });
                if (COMUtils.FAILED(e))
                {
                    Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "Error adding listener");
                }
            }
        }

        public override void FinalizeEx()
        {
            if (prodAdiag != null)
            {
                // Removes the same listener instance that was added in the constructor.
                int e = COMUtils.CallMethod(() => { prodAdiag.RemoveListener(adiagListener); });
                if (COMUtils.FAILED(e))
                {
                    Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "Error removing listener");
                }
            }

        }
        private void AdiagListener_NotifCallback(INDKEvent data)
        {
            // Captured before re-reading so a false-to-true change can be detected: false then
            // true triggers the proxy call below, while true then true does not.
            var wasOnline = productServiceOnline;
            COMUtils.CallMethod(() => { this.PlatformServiceOnline = Convert.ToBoolean(prodAdiag.IsPlatFormServiceAvailable()); });
            COMUtils.CallMethod(() => { this.ProductServiceOnline = Convert.ToBoolean(prodAdiag.IsProductServRunning()); });

            /*
             For some reason _sometimes_ when we call IsProductServRunning from the event handler it keeps retuning false even when the service is started.
             This code is here until we find the problem within the ADiag interface.
            */
            if (!wasOnline && productServiceOnline)
            {
                NDKProxy.getInstance("PSUAConsole.dat");
            }
        }


        public bool PlatformServiceOnline
        {
            get { return platformServiceOnline; }
            set
            {
                Set(() => PlatformServiceOnline, ref platformServiceOnline, value);
            }
        }

        public bool ProductServiceOnline
        {
            get { return productServiceOnline; }
            set
            {
                Set(() => ProductServiceOnline, ref productServiceOnline, value);
            }
        }

    }
}
