/*
 * Holds one static counter shared by all code, starting at zero.
 */
namespace BridaRex.Utils
{
    public class COMUtilsCounter
    {
        public static long Counters = 0;
    }
}
