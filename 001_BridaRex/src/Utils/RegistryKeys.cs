/*
 * Registry key paths and value names for install data under HKLM, several of which ProductPaths
 * reads. The fields are public static but neither const nor readonly, so they can be reassigned at
 * run time.
 */
namespace BridaRex.Utils
{
    class RegistryKeys
    {
        public static string InstalationPath32 = @"SOFTWARE\Northwind Labs\Setup";
        /// <summary>
        /// The 64-bit form goes through Wow6432Node, the view where a 32-bit setup's HKLM keys land
        /// on 64-bit Windows.
        /// </summary>
        public static string InstalationPath64 = @"SOFTWARE\Wow6432Node\Northwind Labs\Setup";
        public static string CompanyNameKey = "InitialCompanyName";
        public static string ProductNameKey = "InitialProductName";
        public static string Language = "Language";
        public static string Debug = "Debug";

        public static string InstallPath = "Path";
        public static string VersionType = "VersionType";
        public static string Normal = "Normal";
        public static string ProductID = "ProductID";
        public static string CustomID = "CustomID";
        public static string ConsoleHardwareAceleration = "ConsoleHardwareAceleration";

        /// <summary>
        /// The setup key plus a UIDS subkey, split the same way for 32 and 64 bits.
        /// </summary>
        public static string UidsPath32 = @"SOFTWARE\Northwind Labs\Setup\UIDS";
        public static string UidsPath64 = @"SOFTWARE\Wow6432Node\Northwind Labs\Setup\UIDS";
        public static string InstUID = "InstUID";
        public static string MUID = "MUID";


    }
}
