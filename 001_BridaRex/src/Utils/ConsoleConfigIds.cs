/*
 * Numbers configuration item ids consecutively from 28000, so FIRST_TIME_LAUNCHED is 28001 and
 * FRAMEWORK_NET_VERSION_LAST_VALUE is 28010.
 */
namespace BridaRex.Utils
{
    class ConsoleConfigIds
    {
        public enum CONFIG_IDS
        {
            /// <summary>
            /// Inserting a member mid-list renumbers every later one.
            /// </summary>
            LAST_ALIVE_SENDED = 28000,
            FIRST_TIME_LAUNCHED,
            NVIDIA_OPTIMUS_SENDED,
            IS_LAPTOP_SENDED,
            HARDWARE_ACELERATION_SENDED,
            HARDWARE_ACELERATION_LAST_VALUE,
            HAS_MULTIPLECARDGRAPHICS,
            OS_FULL_VERSION_SENDED,
            OS_FULL_VERSION_LAST_VALUE,
            FRAMEWORK_NET_VERSION_SENDED,
            FRAMEWORK_NET_VERSION_LAST_VALUE,
            
        };
    }
}
