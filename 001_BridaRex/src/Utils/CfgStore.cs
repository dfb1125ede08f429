/*
 * Reads and writes settings through the UA.Config object from the NDKProxy singleton, initializing
 * the loader with the console data file first if needed. setValue does nothing when that object is
 * unavailable, and COMUtils.CallMethod absorbs any exception from Set or Get.
 */
using PSUAApiLib;

namespace BridaRex.Utils
{
    class CfgStore
    {
        public static void setValue(object item, object value)
        {
            NDKProxy loader = NDKProxy.getInstance();
            if (!loader.Initialized) loader.Initialize(ConsoleDefs.PSUACONSOLE_FILENAME);
            IUAConfig ptrConfigStore = loader.getObject("UA.Config") as IUAConfig;
            if (ptrConfigStore != null)
            {
                COMUtils.CallMethod(() => ptrConfigStore.Set(item, null, value));
            }
        }

        public static object getValue(object item, object defValue)
        {
            // Kept when the store is missing or Get throws; a null returned by Get replaces it.
            object returnValue = defValue;
            NDKProxy loader = NDKProxy.getInstance();
            if (!loader.Initialized) loader.Initialize(ConsoleDefs.PSUACONSOLE_FILENAME);
            IUAConfig ptrConfigStore = loader.getObject("UA.Config") as IUAConfig;
            if (ptrConfigStore != null)
            {
                COMUtils.CallMethod(() => returnValue = ptrConfigStore.Get(item, null));
            }

            return returnValue;
        }
    }
}
