/*
 * Defines a fixed set of string identifiers, each value spelled the same as its constant's name,
 * so callers can use named constants instead of repeating raw literals.
 */
namespace BridaRex.Utils
{
    public class PanelsIds
    {
        /// <summary>
        /// Because these are const, each value is copied into the calling code at compile time, so
        /// a changed value reaches other assemblies only once they are rebuilt.
        /// </summary>
        public const string AV = "AV";
        public const string PCOP_AVFW = "PCOP_AVFW";
        public const string ANTITHEFT = "ANTITHEFT";
        public const string PARENT_CONTROL = "PARENT_CONTROL";
        public const string USB = "USB";
        public const string SAFE_BROWSING = "SAFE_BROWSING";
        public const string PROCESS_MONITOR = "PROCESS_MONITOR";
        public const string APP_CONTROL = "APP_CONTROL";
        public const string FIREWALL = "FIREWALL";
        public const string WIFI = "WIFI";
        public const string DATA_SHIELD = "DATA_SHIELD";
        public const string RESCUE_KIT = "RESCUE_KIT";
        public const string TUNE_UP = "TUNE_UP";
        public const string BACKUP_ONLINE = "BACKUP_ONLINE";
        public const string VIRTUAL_KEYBOARD = "VIRTUAL_KEYBOARD";
        public const string SECURE_DELETE = "SECURE_DELETE";
        public const string FILE_ENCRYPTION = "FILE_ENCRYPTION";
        public const string PASS_MNG = "PASS_MNG";
        public const string CLOUD_DRIVE = "CLOUD_DRIVE";
        public const string LAST_ANALYSIS_INFO = "LAST_ANALYSIS_INFO";
        public const string GROUP_START = "GROUP_START";
        public const string GROUP_END = "GROUP_END";
    }
    
}
