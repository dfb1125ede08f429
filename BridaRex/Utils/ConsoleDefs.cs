/*
 * Names the data file that CfgStore passes to NDKProxy.Initialize.
 */
namespace BridaRex.Utils
{
    class ConsoleDefs
    {
        public const string PSUACONSOLE_FILENAME = "PSUAConsole.dat";
    }
}
