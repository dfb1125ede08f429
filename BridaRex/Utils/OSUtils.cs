/*
 * Answers questions about the host machine: Windows version checks from Environment.OSVersion,
 * hardware traits from WMI queries and an NDK object, and screen and registry facts. The hardware
 * checks (virtual machine, laptop, several graphics controllers) first read a cached answer from
 * CfgStore. They query only when nothing is stored, then store what they found, so detection runs
 * once per stored setting. The version checks, the Optimus check, the taskbar size and the two
 * registry readers compute their result on every call.
 */
using System;
using System.Linq;
using System.Management;
using PSCCGUIUtilsLib;

using System.Windows.Forms;
using Microsoft.Win32;

namespace BridaRex.Utils
{
    public class OSUtils
    {
        public static bool IsWinXP()
        {
            OperatingSystem os = Environment.OSVersion;
            // Any major version 5 counts, whatever the minor number.
            return (os.Platform == PlatformID.Win32NT && os.Version.Major == 5);
        }

        public static bool IsWinVistaOrHigher()
        {
            OperatingSystem os = Environment.OSVersion;
            // Any major version of 6 or above counts, so later releases also return true.
            return (os.Platform == PlatformID.Win32NT && os.Version.Major >= 6);
        }

        public static bool IsWin7()
        {
            OperatingSystem os = Environment.OSVersion;
            // Exactly version 6.1; other minor numbers and later major versions return false.
            return (os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 1);
        }
        public static bool IsWin8OrHigher()
        {
            OperatingSystem os = Environment.OSVersion;
            // The minor check applies only to major version 6; any later major version
            // qualifies.
            return (os.Platform == PlatformID.Win32NT && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 2)));
        }

        public static bool IsWin8_0()
        {
            OperatingSystem os = Environment.OSVersion;
            // Exactly version 6.2, unlike IsWin8OrHigher, which also accepts later versions.
            return (os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 2);
        }

        public static bool IsWin10_RS2_OrHigher()
        {
            OperatingSystem os = Environment.OSVersion;
            // Only major version 10 is tested, so a higher major version returns false whatever
            // its build; with major 10, build 15063 passes and 14393 doesn't.
            return (os.Platform == PlatformID.Win32NT && os.Version.Major == 10 && os.Version.Build >= 14901);
        }
        public static bool IsRunningUnderVirtualMachine()
        {
            // The cached value is read as a nullable bool; a missing value, or one that isn't a
            // bool, counts as unknown and triggers detection.
            bool? _bValue = CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.IS_VIRTUALMACHINE) as bool?;
            bool bRunningUnderVirtualMachine = false;
            if (_bValue == null)
            {  //Create an instance of ManagementObjectSearcher, specifying the objects in 
                //WMI that we'd like data retrieved from.
                ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher("Select * from Win32_ComputerSystem");
                using (searchProcedure)
                {
                    //Execute procedure results / data and store any returned output.
                    using (ManagementObjectCollection collectionOM = searchProcedure.Get())
                    {
                        foreach (ManagementBaseObject A in collectionOM)
                        {
                            string manufacturer = A["Manufacturer"].ToString().ToLower();
                            // Any one of three tests matches: a model containing "VIRTUAL" in any
                            // case from a manufacturer reported as Microsoft Corporation, a
                            // manufacturer containing vmware in any case, or a model exactly equal
                            // to "VirtualBox". The first matching system ends the scan.
                            if ((manufacturer == "microsoft corporation" && A["Model"].ToString().ToUpperInvariant().Contains("VIRTUAL"))
                                || manufacturer.Contains("vmware") || A["Model"].ToString() == "VirtualBox")
                            {
                                bRunningUnderVirtualMachine = true;
                                break;
                            }
                        }
                    }
                }
                // Stores false as well, so a machine found not to be virtual is not queried again.
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_VIRTUALMACHINE, bRunningUnderVirtualMachine);
            }
            else
            {
                bRunningUnderVirtualMachine = (bool)_bValue;
            }
            return bRunningUnderVirtualMachine;
        }
        public static bool IsLaptop()
        {

            bool hasBattery = false;
            // Fetched before the cache check, so calling this method initializes the NDK proxy
            // even when the cached answer is used.
            NDKProxy ndkProxy = NDKProxy.getInstance();
            bool? _bValue = CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP) as bool?;
            if (_bValue != null)
            {
                hasBattery = (bool)_bValue;
            }
            else
            {

                // The answer from the NDK antitheft object is used whenever that object can be
                // obtained; WMI is consulted only when it can't.
                ICGUIInterfazDMP objAntitheft = ndkProxy.getObject("PSCCGUIUTILS.Antitheft") as ICGUIInterfazDMP;
                if (objAntitheft != null)
                {
                    COMUtils.CallMethod(() => { hasBattery = Convert.ToBoolean(objAntitheft.IsLaptop()); });
                }
                else
                {
                    //Based on chassis info
                    using (ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher("Select * from Win32_SystemEnclosure"))
                    {
                        using (ManagementObjectCollection collectionOM = searchProcedure.Get())
                        {
                            foreach (ManagementBaseObject A in collectionOM)
                            {
                                ushort[] chassisTypes = A["ChassisTypes"] as ushort[];
                                if (chassisTypes != null)
                                {
                                    foreach (ushort type in chassisTypes)
                                    {
                                        // Any enclosure listing chassis type 9 or 10 sets the
                                        // flag, and the loops don't stop at the first match.
                                        if (type == 0x9 || type == 0xA)
                                        {
                                            hasBattery = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The two later WMI queries run only while no chassis type has matched, and
                    // each of them needs a count of more than one instance.
                    if (!hasBattery)
                    {
                        //Based on WMI battery detection
                        using (ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher("Select * from Win32_PortableBattery"))
                        {
                            using (ManagementObjectCollection collectionOM = searchProcedure.Get())
                            {
                                if (collectionOM.Count > 1)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    if (!hasBattery)
                    {
                        using (ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher("Select * from Win32_PCMCIAController"))
                        {
                            using (ManagementObjectCollection collectionOM = searchProcedure.Get())
                            {
                                if (collectionOM.Count > 1)
                                {
                                    hasBattery = true;
                                }
                            }
                        }
                    }
                }
                // Caches the result from whichever source decided it, false included.
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP, hasBattery);
            }
           
            return hasBattery;
        }
        public static bool HasMultipleGraphicCards()
        {
            bool bHasMultipleGraphicCards = false;
            bool? _bValue = CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.HAS_MULTIPLECARDGRAPHICS) as bool?;
            if (_bValue != null)
            {
                bHasMultipleGraphicCards = (bool)_bValue;
            }
            else
            {
                using (ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher("Select * from Win32_VideoController"))
                {
                    using (ManagementObjectCollection collectionOM = searchProcedure.Get())
                    {
                        // Logs the count on each detection; for example, "Has 2 graphic cards"
                        // goes with a true flag, since more than one controller is needed.
                        Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "Has {0} graphic cards", collectionOM.Count);

                        if (collectionOM.Count > 1)
                        {
                            bHasMultipleGraphicCards = true;
                        }
                    }
                }
                // Stored after the first detection, so later calls read the cached flag and skip
                // the WMI query.
                CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.HAS_MULTIPLECARDGRAPHICS, bHasMultipleGraphicCards);
            }
            return bHasMultipleGraphicCards;
        }
        public static bool HasNvidiaOptimus()
        {
            bool hasNvOptimus = false;
            try
            {
                // Only checks that the NVIDIA API library can be loaded; a load failure or an
                // exception yields false.
                if (BridaRex.Utils.OptimusEnabler.ExistNvAPI())
                {
                    hasNvOptimus = true;
                }
                else
                {
                    Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "NvApi not exist");
                }

            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "Error nvidia optimus loading {0}", ex);
            }
            return hasNvOptimus;
        }
        public static System.Windows.Size GetTaskbarHeight()
        {
            System.Windows.Size result = new System.Windows.Size();
            // Each dimension is the difference between the primary screen's full bounds and its
            // working area. For example, bounds 1080 tall with a working area 1040 tall give a
            // Height of 40; a taskbar docked at a side shows up in Width instead.
            result.Height = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
            result.Width = Screen.PrimaryScreen.Bounds.Width - Screen.PrimaryScreen.WorkingArea.Width;
            return result;
        }

        public static int GetBrowserVersion()
        {
            string ieStr = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Internet Explorer";
            // The names are tried in this order, and the loop bound of 4 matches the array's
            // length.
            string[] dataName = new string[]{ "svcVersion","svcUpdateVersion","Version","W2kVersion"};
            int iVersion = 0;
            for (int i = 0; i < 4; i++)
            {
                // A missing value falls back to "0", which parses to 0 and lets the loop try the
                // next name.
                string tmpStr = Convert.ToString(Registry.GetValue(ieStr, dataName[i], "0"));
                if (tmpStr == null)
                    continue;
                // Keeps only the text before the first dot. For example, "11.0.9600" becomes "11",
                // parses to 11 and ends the loop, so the first name with a positive major version
                // wins.
                int iDot = tmpStr.IndexOf('.');
                if (iDot > 0)
                    tmpStr = tmpStr.Substring(0, iDot);

                int j;
                if (int.TryParse(tmpStr, out j))
                {
                    iVersion = Math.Max(iVersion, j);
                    if (iVersion > 0)
                        break;
                }

            }
            return iVersion;
        }
        public static string GetNetFrameworkVersion()
        {
            string release = "";
            string NetFx45Key= "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\";
            // Explicitly opens the 32-bit registry view, so the same key is read whether the
            // process runs as 32-bit or 64-bit.
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using (RegistryKey ndpKey = baseKey.OpenSubKey(NetFx45Key ))
            {
                // Prefers the Release value, falls back to Version, and returns "Unknown" when the
                // key or both values are absent; the result is the raw registry text, not a parsed
                // version.
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    release = ndpKey.GetValue("Release").ToString();
                }
                else if(ndpKey != null && ndpKey.GetValue("Version") != null)
                {
                    release = ndpKey.GetValue("Version").ToString();
                }
                else
                {
                    release = "Unknown";
                }
            }
            return release;

        }
    }
}
