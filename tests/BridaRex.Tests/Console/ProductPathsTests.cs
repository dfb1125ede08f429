/*
 * Writes a company name, product name, install path and language into the machine install key,
 * checks that ProductPaths builds its data paths and reports its install path and language from
 * those values, and deletes the key whatever the outcome.
 */
using System;
using BridaRex.Utils;
using Microsoft.Win32;
using Xunit;

namespace BridaRex.Tests.Console
{
    // Product paths read from the install key (Mono keeps a registry of its own).
    public class ProductPathsTests
    {
        [Fact]
        public void PathsComeFromTheInstallKey()
        {
            // The test must write the key ProductPaths reads, so it picks the 64-bit or 32-bit key
            // path by the OS bitness, the same split the code under test is expected to make.
            string keyPath = Environment.Is64BitOperatingSystem ? RegistryKeys.InstalationPath64 : RegistryKeys.InstalationPath32;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(RegistryKeys.CompanyNameKey, "Company");
                key.SetValue(RegistryKeys.ProductNameKey, "Product");
                key.SetValue(RegistryKeys.InstallPath, "/opt/product/");
                key.SetValue(RegistryKeys.Language, "es-ES");
            }
            // The try begins only after the key is written and closed, so the finally removes it
            // even when an assertion fails; passing false to DeleteSubKeyTree keeps a missing key
            // from throwing.
            try
            {
                // The expected paths are joined with literal backslashes, so these assertions hold
                // only if ProductPaths uses backslashes on every platform, Mono included.
                string cad = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Company\\Product";

                Assert.Equal(cad, ProductPaths.getCommonAppDataPath());
                // An empty argument is expected to map to the Current folder, giving
                // CommonAppData\Company\Product\res\Current\raw\PSPanels.dat, while "X" is
                // expected to be used as given, giving ...\res\X\raw\PSProductInfo.xml.
                Assert.Equal(cad + "\\res\\Current\\raw\\PSPanels.dat", ProductPaths.getPanelsPath(""));
                Assert.Equal(cad + "\\res\\X\\raw\\PSProductInfo.xml", ProductPaths.getProductInfoPath("X"));
                Assert.Equal("/opt/product/", ProductPaths.getProductPath());
                Assert.Equal("es-ES", ProductPaths.getProductLang());
            }
            finally
            {
                // Mono's machine registry outlives the run.
                Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
            }
        }
    }
}
