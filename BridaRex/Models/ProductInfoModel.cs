/*
 * Gathers what the installed product reports about itself and which of its modules the licence
 * leaves usable. Each load reads the version type, version, product and custom IDs and the machine
 * IDs from the registry, and reads the country and install date from the ProductInfo COM object
 * reached through NDKProxy. It then parses an encrypted product-info XML file whose sections are
 * picked by the version type, and finally merges that file's Has flags with the licence.
 * InitializeEx and Refresh run the same steps, and Refresh also fires on a WhiteLabel notification
 * and on named changes in the licence and service-health data. Registry failures are logged and
 * the ID and version strings fall back to "EMPTY", while XML failures pass silently.
 */
using NdkCoreApiLib;
using BridaRex.Utils;
using BridaRex.Models.Listeners;
using PSCCGUIUtilsLib;
using System;
using System.Globalization;
using System.Xml;
using System.ComponentModel;
using Microsoft.Win32;

namespace BridaRex.Models
{
    public class ProductInfoModel : ModelBase
    {
        /// <summary>
        /// Receives WhiteLabel notifications; the constructor registers it and FinalizeEx
        /// unregisters it.
        /// </summary>
        private GenericListener changeProductlistener = new GenericListener();
        /// <summary>
        /// Numeric version type from the registry, which picks the numbered version and url_version
        /// sections of the product-info file. ReadVersionType never resets it, so a missing
        /// registry value keeps the previous number, or 0 at start.
        /// </summary>
        private int productVersionType;
        private string productVersion;
        private string installationMachineID;
        private string machineID;
        private string productID;
        private string customID;
        private string country;
        /// <summary>
        /// Properties of the selected version laid over DEFAULT; it may be the very object stored
        /// as an entry of allProductProperties.
        /// </summary>
        private DictionaryEx<string, object> productProperties = new DictionaryEx<string, object>();
        /// <summary>
        /// URL names mapped to values, taken from the DEFAULT url_version section and the one
        /// matching the version type.
        /// </summary>
        private DictionaryEx<string, string> productURLs = new DictionaryEx<string, string>();
        /// <summary>
        /// Every version section of the file, keyed by its name attribute, DEFAULT included.
        /// </summary>
        private DictionaryEx<string, DictionaryEx<string, object>> allProductProperties = new DictionaryEx<string, DictionaryEx<string, object>>();
        private DateTime installTime;
        private long usingDays;

        /// <summary>
        /// The constructor attaches to GlobalDataModel.Instance's licence and service-health data,
        /// so both must already exist when this model is built.
        /// </summary>
        public ProductInfoModel()
        {
            changeProductlistener.NotifCallback += new GenericListener.NotificationCallback(ChangeProductlistener_NotifCallback);
            // Any NDK event on the WhiteLabel subscription reaches the callback wired just above
            // and reloads everything.
            SubscriptorUtils.registerSuscription("WhiteLabel", changeProductlistener);
            GlobalDataModel.Instance.ServiceHealthData.PropertyChanged += new PropertyChangedEventHandler(ServiceHealthData_PropertyChanged);
            GlobalDataModel.Instance.LicenseData.PropertyChanged += new PropertyChangedEventHandler(LicenseData_PropertyChanged);
        }

        void LicenseData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Either licence change reruns the full load, not just MergeLicense, so the registry,
            // COM and file reads repeat too.
            if (e.PropertyName == "ListData" || e.PropertyName == "GenericData")
            {
                Refresh();
            }
        }

        void ServiceHealthData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change in either service's online state reruns the full load, so MachineID,
            // Country and UsingDays get another chance to be read from the COM object.
            if (e.PropertyName == "PlatformServiceOnline" || e.PropertyName == "ProductServiceOnline")
            {
                Refresh();
            }
        }

        public override void InitializeEx()
        {
            // ReadVersionType must run before InternalLoadXmlData, which picks its sections by
            // productVersionType.
            ReadVersionType();
            ReadVersion();
            ReadMachineID();
            ReadProductID();
            ReadCustomID();
            ReadCountry();
            LoadUsingDays();

            InternalLoadXmlData(null);
            // MergeLicense comes last because it reads the ProductProperties that
            // InternalLoadXmlData has just set.
            MergeLicense();
        }

        public override void FinalizeEx()
        {
            SubscriptorUtils.unRegisterSuscription("WhiteLabel", changeProductlistener);
        }

        void ChangeProductlistener_NotifCallback(INDKEvent data)
        {
            // The event payload is ignored.
            Refresh();
        }

        public override void Refresh()
        {
            // Clearing matters because InternalLoadXmlData falls back to DEFAULT only while
            // ProductProperties is empty. If the file then cannot be read, MergeLicense gets no
            // modules at all. The cleared object may also be an entry of the current
            // AllProductProperties, which stays emptied until the load replaces it.
            productProperties.Clear();
            productURLs.Clear();

            // These reads run in a different order from InitializeEx; among them only
            // ReadVersionType has to come before InternalLoadXmlData.
            ReadVersionType();
            ReadCustomID();
            ReadProductID();
            ReadMachineID();
            ReadVersion();
            ReadCountry();
            LoadUsingDays();

            InternalLoadXmlData(null);
            MergeLicense();
        }

        public int ProductVersionType
        {
            get
            {
                return productVersionType;
            }
            set
            {
                Set(() => ProductVersionType, ref productVersionType, value);
            }
        }

        public string ProductVersion
        {
            get
            {
                return productVersion;
            }
            set
            {
                Set(() => ProductVersion, ref productVersion, value);
            }
        }

        public string InstallationMachineID
        {
            get
            {
                return installationMachineID;
            }
            set
            {
                Set(() => InstallationMachineID, ref installationMachineID, value);
            }
        }

        public string MachineID
        {
            get
            {
                return machineID;
            }
            set
            {
                Set(() => MachineID, ref machineID, value);
            }
        }

        public string ProductID
        {
            get
            {
                return productID;
            }
            set
            {
                Set(() => ProductID, ref productID, value);
            }
        }

        public string CustomID
        {
            get
            {
                return customID;
            }
            set
            {
                Set(() => CustomID, ref customID, value);
            }
        }

        public string Country
        {
            get
            {
                return country;
            }
            set
            {
                Set(() => Country, ref country, value);
            }
        }

        public DictionaryEx<string, object> ProductProperties
        {
            get
            {
                return productProperties;
            }
            set
            {
                Set(() => ProductProperties, ref productProperties, value);
            }
        }

        public DictionaryEx<string, string> ProductURLs
        {
            get
            {
                return productURLs;
            }
            set
            {
                Set(() => ProductURLs, ref productURLs, value);
            }
        }

        public DictionaryEx<string, DictionaryEx<string, object>> AllProductProperties
        {
            get
            {
                return allProductProperties;
            }
            set
            {
                Set(() => AllProductProperties, ref allProductProperties, value);
            }
        }

        /// <summary>
        /// A module of the product as the licence leaves it: enabled only while the product has it
        /// and the licence has not expired.
        /// </summary>
        public class LicensedProperty
        {
            /// <summary>
            /// True only when the product's flag is true and the licence's IsExpired is false.
            /// </summary>
            public bool Enabled;
            /// <summary>
            /// Copied from the licence's VersionType, not from ProductVersionType.
            /// </summary>
            public long VersionType;
        }

        private DictionaryEx<string, LicensedProperty> productPropertiesWithLicenseMerged = new DictionaryEx<string, LicensedProperty>();

        /// <summary>
        /// Keyed by module name: "Firewall" for the product property "HasFirewall". A module the
        /// product does not list reads as disabled.
        /// </summary>
        public DictionaryEx<string, LicensedProperty> ProductPropertiesWithLicenseMerged
        {
            get
            {
                return productPropertiesWithLicenseMerged;
            }
            set
            {
                Set(() => ProductPropertiesWithLicenseMerged, ref productPropertiesWithLicenseMerged, value);
            }
        }

        private void MergeLicense()
        {
            // GroupedData supplies one expiry flag and one version type, and both are applied to
            // every module.
            var license = GlobalDataModel.Instance.LicenseData.GroupedData;
            var merged = new DictionaryEx<string, LicensedProperty>();
            // The default entry is a LicensedProperty with Enabled false and VersionType 0.
            merged.SetDefaultValue(new LicensedProperty());
            foreach (var property in ProductProperties)
            {
                // Only bool values under a Has name become modules, so an int or string value
                // under such a name is skipped. For example, HasFirewall = true with an unexpired
                // licence gives merged["Firewall"].Enabled = true, and an expired licence makes it
                // false.
                if (property.Key.StartsWith("Has") && property.Value is bool)
                {
                    // Callers read the Wi-Fi monitor under "WifiMon".
                    string name = property.Key == ProductInfoDefines.HAS_WIFI_MONITOR ? "WifiMon" : property.Key.Substring(3);
                    merged[name] = new LicensedProperty
                    {
                        Enabled = (bool)property.Value && !license.IsExpired,
                        VersionType = license.VersionType
                    };
                }
            }
            // The whole dictionary is replaced rather than edited, so a caller still holding the
            // previous one keeps its old values.
            ProductPropertiesWithLicenseMerged = merged;
        }

        public DateTime InstallTime
        {
            get
            {
                return installTime;
            }
            set
            {
                Set(() => InstallTime, ref installTime, value);
            }
        }

        public long UsingDays
        {
            get
            {
                return usingDays;
            }
            set
            {
                Set(() => UsingDays, ref usingDays, value);
            }
        }

        /// <summary>
        /// Reads sibling version elements, each holding property elements with name, type and value
        /// attributes, and then scans the rest of the document for url_version elements.
        /// </summary>
        private void InternalLoadXmlData(string productId)
        {

            // Every failure, from a missing file to a malformed value, is swallowed here without
            // logging. AllProductProperties and ProductURLs change only once their whole section
            // has been read.
            try
            {
                string m_strPath = ProductPaths.getProductInfoPath(productId);
                // The file is decrypted through AESCrypt before XmlTextReader parses it.
                using (XmlTextReader xmlReader = new XmlTextReader(AESCrypt.GetAESCrypt().GetDecryptedFileStream(m_strPath)))
                {
                    DictionaryEx<string, DictionaryEx<string, object>> info = new DictionaryEx<string, DictionaryEx<string, object>>();
                    // When no version element exists, ReadToFollowing leaves the reader at the end
                    // of the input, so the url_version scan below finds nothing and ProductURLs
                    // becomes empty.
                    if (xmlReader.ReadToFollowing("version"))
                    {
                        DictionaryEx<string, object> defaultData = new DictionaryEx<string, object>();
                        do
                        {
                            DictionaryEx<string, object> data = null;
                            // A section inherits DEFAULT only if DEFAULT came earlier in the file,
                            // and sections before it start empty. Example: DEFAULT
                            // {HasFirewall=true, HasWifiMonitor=false} followed by "3"
                            // {HasWifiMonitor=true}, with version type 3, gives {HasFirewall=true,
                            // HasWifiMonitor=true}.
                            if (defaultData.Count > 0)
                            {
                                data = new DictionaryEx<string, object>(defaultData);
                            }
                            else
                            {
                                data = new DictionaryEx<string, object>();
                            }

                            string versionId = xmlReader.GetAttribute("name");

                            XmlReader verionReader = xmlReader.ReadSubtree();
                            while (verionReader.ReadToFollowing("property"))
                            {
                                string propertyName = xmlReader.GetAttribute("name");
                                string propertyType = xmlReader.GetAttribute("type");
                                string propertyValue = xmlReader.GetAttribute("value");

                                object objPropertyValue = null;
                                // VT_BOOL goes through bool.Parse and VT_UI4 through int.Parse, so
                                // a malformed value throws and ends the whole load in the catch.
                                // Any other type keeps the raw string.
                                switch (propertyType)
                                {
                                    case "VT_BOOL":
                                        objPropertyValue = bool.Parse(propertyValue);
                                        break;
                                    case "VT_UI4":
                                        objPropertyValue = int.Parse(propertyValue);
                                        break;
                                    default:
                                        objPropertyValue = propertyValue;
                                        break;
                                }

                                // A repeated name, or one inherited from DEFAULT, is overwritten,
                                // so the last value in the section wins.
                                if (data.ContainsKey(propertyName))
                                {
                                    data[propertyName] = objPropertyValue;
                                }
                                else
                                {
                                    data.Add(propertyName, objPropertyValue);
                                }
                            }

                            info.Add(versionId, data);

                            if (versionId == "DEFAULT")
                            {
                                defaultData = data;
                            }
                            else if (int.Parse(versionId) == this.productVersionType)
                            {
                                this.ProductProperties = data;
                            }
                        } while (xmlReader.ReadToNextSibling("version"));

                        // When no section matched the version type, DEFAULT's properties are used;
                        // they are empty if the file has no DEFAULT.
                        if (this.ProductProperties.Count == 0)
                        {
                            this.ProductProperties = defaultData;
                        }
                        this.AllProductProperties = info;
                        this.AllProductProperties.SetDefaultValue(defaultData);
                    }

                    DictionaryEx<string, string> productURLs = new DictionaryEx<string, string>();
                    // The scan continues from where the version loop stopped, so url_version
                    // elements placed before the first version element are never seen.
                    while (xmlReader.ReadToFollowing("url_version"))
                    {
                        string versionId = xmlReader.GetAttribute("name");
                        int iVersionId;
                        // TryParse skips non-numeric names without throwing. DEFAULT and the
                        // matching section feed one dictionary in file order, so whichever comes
                        // later wins for a shared name.
                        if (versionId == "DEFAULT" || (int.TryParse(versionId, out iVersionId) && iVersionId == this.productVersionType))
                        {
                            XmlReader verionReader = xmlReader.ReadSubtree();
                            while (verionReader.ReadToFollowing("property"))
                            {
                                string propertyName = xmlReader.GetAttribute("name");
                                string propertyValue = xmlReader.GetAttribute("value");
                                if (productURLs.ContainsKey(propertyName))
                                {
                                    productURLs[propertyName] = propertyValue;
                                }
                                else
                                {
                                    productURLs.Add(propertyName, propertyValue);
                                }
                            }
                        }
                    }
                    this.ProductURLs = productURLs;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ReadVersionType()
        {
            try
            {
                RegistryKey localKey = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64);
                }
                else
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32);
                }
                // A null key throws here and the error is logged. The (int) unbox below also
                // throws, and is logged, when the value is not stored as a DWORD.
                object oVT = localKey.GetValue(RegistryKeys.VersionType);
                if (oVT != null)
                {
                    this.ProductVersionType = (int)oVT;
                }
            }
            catch (Exception)
            {
                Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting ReadVersionType");
            }
        }

        private void ReadVersion()
        {
            try
            {
                // Resetting first means any failure below ends in the "EMPTY" fallback instead of
                // a stale version.
                this.ProductVersion = "";
                RegistryKey localKey = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64);
                }
                else
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32);
                }
                object oVer = localKey.GetValue(RegistryKeys.Normal);
                if (oVer != null)
                {
                    string sVer = oVer as string;
                    this.ProductVersion = sVer.Substring(0, sVer.LastIndexOf("."));
                }
            }
            catch (Exception)
            {
                Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting ReadVersion");
            }

            if (String.IsNullOrEmpty(this.ProductVersion))
            {
                this.ProductVersion = "EMPTY";
            }
        }

        private void ReadMachineID()
        {
            try
            {
                // Both IDs are reset, so a failed read cannot leave an old value behind.
                this.InstallationMachineID = "";
                this.MachineID = "";
                RegistryKey localKey = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.UidsPath64);
                }
                else
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.UidsPath32);
                }
                object oMUID = localKey.GetValue(RegistryKeys.InstUID);
                if (oMUID != null)
                {
                    this.InstallationMachineID = oMUID as string;
                }

                object oMUIDCur = localKey.GetValue(RegistryKeys.MUID);
                if (oMUIDCur != null)
                {
                    this.MachineID = oMUIDCur as string;
                }
                // The COM fallback is reached only if the registry key opened, since an exception
                // above skips straight to the catch.
                if (string.IsNullOrEmpty(this.MachineID))
                {
                    NDKProxy ndkProxy = NDKProxy.getInstance("PSUAConsole.dat");
                    ICCGUIProductInfo objProductInfo = ndkProxy.getObject("PSCCGUIUtils.ProductInfo") as ICCGUIProductInfo;
                    if (objProductInfo != null)
                    {
                        COMUtils.CallMethod(() =>
                        {
                            this.MachineID = objProductInfo.GetMUID() as string;
                        }, false);
                    }
                }
            }
            catch (Exception)
            {
                Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting ReadMachineID");
            }

            // Each ID gets "EMPTY" on its own, so one can be filled while the other is not.
            if (String.IsNullOrEmpty(this.MachineID))
            {
                this.MachineID = "EMPTY";
            }
            if (String.IsNullOrEmpty(this.InstallationMachineID))
            {
                this.InstallationMachineID = "EMPTY";
            }
        }

        private void ReadProductID()
        {
            try
            {
                this.ProductID = "";
                RegistryKey localKey = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64);
                }
                else
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32);
                }
                object oPID = localKey.GetValue(RegistryKeys.ProductID);
                if (oPID != null)
                {
                    // ToString accepts any value kind, so a DWORD becomes its decimal text. In
                    // ReadCustomID, by contrast, "as string" turns a non-string value into null
                    // and then "EMPTY".
                    this.ProductID = oPID.ToString();
                }
            }
            catch (Exception)
            {
                Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting ProductID");
            }

            if (String.IsNullOrEmpty(this.ProductID))
            {
                this.ProductID = "EMPTY";
            }
        }

        private void ReadCustomID()
        {
            try
            {
                this.CustomID = "";
                RegistryKey localKey = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64);
                }
                else
                {
                    localKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32);
                }
                object oCID = localKey.GetValue(RegistryKeys.CustomID);
                if (oCID != null)
                {
                    this.CustomID = oCID as string;
                }
            }
            catch (Exception)
            {
                Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting CustomID");
            }

            if (String.IsNullOrEmpty(this.CustomID))
            {
                this.CustomID = "EMPTY";
            }
        }

        /// <summary>
        /// Prefers the country the ProductInfo COM object reports and otherwise uses the current
        /// region's two-letter code, such as "ES". Unlike the other reads it has no "EMPTY"
        /// fallback, so Country stays the empty string if both sources fail.
        /// </summary>
        private void ReadCountry()
        {
            try
            {
                this.Country = "";
                NDKProxy ndkProxy = NDKProxy.getInstance("PSUAConsole.dat");
                ICCGUIProductInfo objProductInfo = ndkProxy.getObject("PSCCGUIUtils.ProductInfo") as ICCGUIProductInfo;
                if (objProductInfo != null)
                {
                    COMUtils.CallMethod(() =>
                    {
                        this.Country = objProductInfo.GetCountryID() as string;
                    }, false);
                }

                if (this.Country == null || (this.Country != null && this.Country.Length == 0))
                {
                    this.Country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting country. {0}", ex.ToString());
                try
                {
                    this.Country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
                catch (Exception exc)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting country from current region. {0}", exc.ToString());
                }
            }
        }

        /// <summary>
        /// Converts the installation time from an OLE Automation date and counts the install day
        /// itself as a day of use. When the ProductInfo object is unavailable, neither InstallTime
        /// nor UsingDays changes.
        /// </summary>
        private void LoadUsingDays()
        {
            try
            {
                NDKProxy ndkProxy = NDKProxy.getInstance("PSUAConsole.dat");
                ICCGUIProductInfo objProductInfo = ndkProxy.getObject("PSCCGUIUtils.ProductInfo") as ICCGUIProductInfo;
                if (objProductInfo != null)
                {
                    // This stays 0 if the call does not set it. FromOADate(0) falls before 2000,
                    // so the year check gives UsingDays = 1.
                    double dInstallationDate = 0;
                    COMUtils.CallMethod(() =>
                    {
                        dInstallationDate = (double)objProductInfo.GetInstallationDateTime();
                    }, false);

                    this.InstallTime = DateTime.FromOADate(dInstallationDate);
                    TimeSpan timeSpan = DateTime.Now - this.InstallTime;
                    // Days counts whole days only: 10 days 5 hours gives 10, so UsingDays becomes
                    // 11. Under 24 hours, or an install time in the future, gives 1.
                    int iDiff = timeSpan.Days;
                    if (iDiff > 0 && this.installTime.Year > 2000)
                    {
                        this.UsingDays = iDiff + 1;
                    }
                    else
                    {
                        this.UsingDays = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Critical, "Error getting using and install dates. {0}", ex.ToString());
            }
        }
    }
}
