/*
 * Builds file-system paths for the product's data from values stored under the HKLM setup key.
 * getCommonAppDataPath forms the base folder, and getRawPath adds either a per-product raw
 * subfolder or the shared one. The config, product info and panels getters append fixed file names
 * to that raw folder, and the images folder hangs off the same base. getProductPath and
 * getProductLang read single values from the same key and return them as they are. Every call
 * reopens the registry, so nothing is cached between calls.
 */
using System;
using Microsoft.Win32;

namespace BridaRex.Utils
{
    class ProductPaths
    {

        public static string getImagesPath()
        {
            // Always points at the shared Current images folder; unlike the raw paths it takes no
            // product id.
            return getCommonAppDataPath() + @"\res\Current\images\";
        }

        public static string getConfigPath(string productId)
        {
            return getRawPath(productId) + @"PSWhiteLabelCat.xml";
        }

        public static string getProductInfoPath(string productID)
        {
            return getRawPath(productID) + @"PSProductInfo.xml";
        }

        public static string getPanelsPath(string productID)
        {
            return getRawPath(productID) + @"PSPanels.dat";
        }

        /// <summary>
        /// Every path returned here ends in a backslash, so callers append a bare file name, as the
        /// three getters above do.
        /// </summary>
        public static string getRawPath(string productId)
        {
            string mCommonAppDataPath = getCommonAppDataPath();
            // A null or empty id selects the shared folder, giving base + \res\Current\raw\; an id
            // such as "A7" gives base + \res\A7\raw\.
            if ((productId == null) || productId.Length == 0)
                mCommonAppDataPath += @"\res\Current\raw\";
            else
            {
                mCommonAppDataPath += @"\res\";
                mCommonAppDataPath += productId;
                mCommonAppDataPath += @"\raw\";
            }
            return mCommonAppDataPath;
        }
        
        public static string getCommonAppDataPath()
        {
            string mCommonAppDataPath = "";
            RegistryKey instalationPath = null;

            // On 64-bit Windows the key is read under Wow6432Node, where keys written by a 32-bit
            // setup end up; otherwise the plain path is used.
            if(Environment.Is64BitOperatingSystem)
                instalationPath =  Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, false);
            else
                instalationPath = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, false);

            mCommonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // If the key is missing, the result is only the common application data folder.
            // Otherwise the company and product name values are appended as two subfolders, for
            // example C:\ProgramData\<company>\<product>.
            if (instalationPath != null)
            {

              mCommonAppDataPath = mCommonAppDataPath + @"\" + instalationPath.GetValue(RegistryKeys.CompanyNameKey) + @"\" + 
                                   instalationPath.GetValue(RegistryKeys.ProductNameKey);
              
              instalationPath.Close();

            }
            return mCommonAppDataPath;
        }

        public static string getProductPath()
        {
            string productPath = "";
            RegistryKey instalationPath = null;

            if (Environment.Is64BitOperatingSystem)
                instalationPath = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, false);
            else
                instalationPath = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, false);

            if (instalationPath != null)
            {

                // Returns an empty string when the key is missing. Because of the as cast, it
                // returns null when the key exists but the value is absent or not a string.
                productPath = instalationPath.GetValue(RegistryKeys.InstallPath) as string;

                instalationPath.Close();

            }

            return productPath;
        }

        public static string getProductLang()
        {
            RegistryKey instalationPath = null;
            string productLang = "";

            if (Environment.Is64BitOperatingSystem)
                instalationPath = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64);
            else
                instalationPath = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32);

            if (instalationPath != null)
            {

                // Same result rules as getProductPath: an empty string when the key is absent,
                // null when the value is missing or not a string.
                productLang = instalationPath.GetValue(RegistryKeys.Language) as string;

                instalationPath.Close();


            }

            return productLang;
        }

    }
}
