namespace BridaRex.Utils
{
    class ConsoleConfigIds
    {
        /// <summary>
        /// Contains the console IDs for items in ConfigStore
        /// </summary>
        public enum CONFIG_IDS
        {
            //setting settings
            LAST_ALIVE_SENDED = 28000,
            FIRST_TIME_LAUNCHED,
            NVIDIA_OPTIMUS_SENDED,
            IS_LAPTOP_SENDED,
            HARDWARE_ACELERATION_SENDED,
            HARDWARE_ACELERATION_LAST_VALUE,
            IS_LAPTOP,
            IS_VIRTUALMACHINE,
            HAS_MULTIPLECARDGRAPHICS,
            OS_FULL_VERSION_SENDED,
            OS_FULL_VERSION_LAST_VALUE,
            FRAMEWORK_NET_VERSION_SENDED,
            FRAMEWORK_NET_VERSION_LAST_VALUE,
            AV_PROTECTION_BY_DEFAULT_SENDED,
            AV_PROTECTION_BY_DEFAULT_LAST_VALUE,
            MY_ACCOUNT_CHECK_TRIES
        }
    }
}
