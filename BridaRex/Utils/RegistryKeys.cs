/*
 * Holds registry key paths and value names for setup data as public static strings. Each
 * Path32/Path64 pair names the same setup or UIDS key, with the 64 variant going through
 * Wow6432Node.
 */
namespace BridaRex.Utils
{
    class RegistryKeys
    {
        public static string InstalationPath32 = @"SOFTWARE\Panda Software\Setup";

        /// <summary>
        /// Wow6432Node is the node where 64-bit Windows keeps the registry keys of 32-bit programs.
        /// </summary>
        public static string InstalationPath64 = @"SOFTWARE\Wow6432Node\Panda Software\Setup";

        public static string CompanyNameKey = @"InitialCompanyName";

        public static string ProductNameKey = @"InitialProductName";

        public static string Language = @"Language";

        public static string Debug = @"Debug";

        public static string InstallPath = @"Path";

        public static string VersionType = @"VersionType";

        public static string Normal = @"Normal";

        public static string ProductID = @"MainProductID";

        public static string CustomID = @"CustomID";

        public static string ConsoleHardwareAceleration = @"ConsoleHardwareAceleration";

        public static string UidsPath32 = @"SOFTWARE\Panda Software\Setup\UIDS";

        public static string UidsPath64 = @"SOFTWARE\Wow6432Node\Panda Software\Setup\UIDS";

        public static string InstUID = @"InstUID";

        public static string MUID = @"MUID";

    }
}
