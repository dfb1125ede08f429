/*
 * String identifiers for panels, each equal to its own constant name. Being const, the values are
 * compiled into every place that uses them, so changing one requires rebuilding those callers.
 */
using System;

namespace BridaRex.Utils
{
    public class PanelsIds
    {

        public const String AV                      =   "AV";
        public const String PCOP_AVFW               =   "PCOP_AVFW";
        public const String ANTITHEFT               =   "ANTITHEFT";
        public const String PARENT_CONTROL          =   "PARENT_CONTROL";
        public const String USB                     =   "USB";
        public const String SAFE_BROWSING           =   "SAFE_BROWSING";
        public const String PROCESS_MONITOR         =   "PROCESS_MONITOR";
        public const String APP_CONTROL             =   "APP_CONTROL";
        public const String FIREWALL                =   "FIREWALL";
        public const String WIFI                    =   "WIFI";
        public const String DATA_SHIELD             =   "DATA_SHIELD";
        public const String RESCUE_KIT              =   "RESCUE_KIT";
        public const String TUNE_UP                 =   "TUNE_UP";
        public const String BACKUP_ONLINE           =   "BACKUP_ONLINE";
        public const String VIRTUAL_KEYBOARD        =   "VIRTUAL_KEYBOARD";
        public const String SECURE_DELETE           =   "SECURE_DELETE";
        public const String FILE_ENCRYPTION         =   "FILE_ENCRYPTION";
        public const String PASS_MNG                =   "PASS_MNG";
        public const String CLOUD_DRIVE             =   "CLOUD_DRIVE";
        /// <summary>
        /// The last of the panel ids; the two group values below sit apart from them.
        /// </summary>
        public const String LAST_ANALYSIS_INFO      =   "LAST_ANALYSIS_INFO";


        /// <summary>
        /// Specific only to console
        /// </summary>
        /// 
        public const String GROUP_START             =   "GROUP_START";
        /// <summary>
        /// Paired by name with GROUP_START; both fall under the console-only note rather than among
        /// the panel ids.
        /// </summary>
        public const String GROUP_END               =   "GROUP_END";



    }
}
