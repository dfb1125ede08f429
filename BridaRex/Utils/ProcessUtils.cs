/*
 * Starts processes for the application: its own entry executable or any other program, optionally
 * through the shell, with the runas verb and waiting for exit. The LaunchThisProcess overloads and
 * the list-taking LaunchProcess all funnel into the string-argument LaunchProcess. That method
 * builds one ProcessStartInfo, logs a start failure and returns an exit code. ElevateThisProcess
 * relaunches the running executable with its own command line under runas. IsAdministrator decides
 * whether LaunchProcess needs that verb at all. Nested classes hold the argument switches, exit
 * codes, mutex names and executable names used around these launches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;

namespace BridaRex.Utils
{
    class ProcessUtils
    {
        #region Static Methods
        /// <summary>
        /// Relaunches the running application's executable, located through the entry assembly,
        /// with a list of arguments. The result follows LaunchProcess, so it is a real exit code
        /// only when bWaitForEndProcess is true.
        /// </summary>
        public static int LaunchThisProcess(List<string> commandArgs, bool launchAsShellExecute = false, bool asAdmin = false, bool bWaitForEndProcess = false)
        {
            return ProcessUtils.LaunchProcess(Assembly.GetEntryAssembly().Location, commandArgs, launchAsShellExecute, asAdmin, bWaitForEndProcess);
        }

        /// <summary>
        /// Same relaunch as above, but the arguments are already one command-line string and are
        /// passed on untouched.
        /// </summary>
        public static int LaunchThisProcess(String commandArgs, bool launchAsShellExecute = false, bool asAdmin = false, bool bWaitForEndProcess = false)
        {
            return ProcessUtils.LaunchProcess(Assembly.GetEntryAssembly().Location, commandArgs, launchAsShellExecute, asAdmin, bWaitForEndProcess);
        }

        /// <summary>
        /// Joins the list and hands it to the string overload. Each item is followed by a space, so
        /// ["/App:Scan", "/action:1"] becomes "/App:Scan /action:1 ". Items are not quoted, so an
        /// item that contains spaces reaches the child as several arguments.
        /// </summary>
        public static int LaunchProcess(String application, List<string> commandArgs, bool useShellExecute = false, bool elevatePrivileges = false, bool waitForProcess = false)
        {
            String args = String.Empty;
            // A null list yields an empty argument string rather than an exception.
            if (commandArgs != null)
            {
                foreach (var arg in commandArgs)
                {
                    args += arg + " ";
                }
            }
            return ProcessUtils.LaunchProcess(application, args, useShellExecute, elevatePrivileges, waitForProcess);
        }

        /// <summary>
        /// Returns -1 when Process.Start throws. It returns the child's exit code when a process
        /// was started and bWaitForEndProcess is set. Every other case returns 0, including a
        /// started child that is not awaited.
        /// </summary>
        public static int LaunchProcess(String application, string commandargs = "", bool launchAsShellExecute = false, bool asAdmin = false, bool bWaitForEndProcess = false)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = launchAsShellExecute;
            // The runas verb is added only when elevation is asked for and the current token is
            // not already in the Administrators role, so an elevated caller starts the child
            // without a prompt. Process.Start honours Verb only when UseShellExecute is true, so
            // asAdmin takes effect together with launchAsShellExecute.
            if (asAdmin && !IsAdministrator())
            {
                startInfo.Verb = "runas";
            }
            startInfo.Arguments = commandargs;
            startInfo.FileName = application;
            Process p = null;
            int iExitCode = 0;
            
            try
            {
                // With shell execute, Process.Start may return null when no new process is
                // created. p then stays null, and the method returns 0 without waiting.
                p = Process.Start(startInfo);
            }
            catch (Exception e)
            {
                // A refused elevation prompt or a missing file arrives here as an exception. It is
                // logged as critical and turned into -1 instead of propagating to the caller.
                iExitCode = -1;
                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Critical, "Cannot start process. Error {0}", e.Message);
            }

            // Waiting needs both a started process and the caller's request. WaitForExit has no
            // timeout here, so the calling thread blocks until the child ends.
            if (p != null & bWaitForEndProcess)
            {
                p.WaitForExit();
                iExitCode = p.ExitCode;
            }
            return iExitCode;
        }

        /// <summary>
        /// Starts a second, elevated copy of the running executable in the current working
        /// directory with the same arguments, and returns whether that start succeeded. It does not
        /// stop the current process, so after a true result the caller decides whether to exit.
        /// </summary>
        public static bool ElevateThisProcess()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.FileName = Assembly.GetEntryAssembly().Location;
            startInfo.Verb = "runas";

            // Index 0 of GetCommandLineArgs is the program itself, so the loop starts at 1. An
            // argument that has a space and no quote is wrapped in quotes so it survives
            // re-parsing: C:\My Files becomes "C:\My Files". Each argument is prefixed with a
            // space, so the final string starts with one, as in " /App:Scan".
            String[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Count(); i++)
            {
                String arg = args[i];
                if (arg.Contains(" ") && !arg.Contains("\""))
                {
                    arg = "\"" + arg + "\"";
                }
                startInfo.Arguments = startInfo.Arguments + " " + arg;
            }
            // Every exception type is handled alike, so a missing executable also ends in false.
            try
            {
                System.Diagnostics.Process.Start(startInfo);
            }
            catch
            {
                // The user refused the elevation. Do nothing
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Checks the current Windows identity for the built-in Administrators role. Under UAC, a
        /// member running with a filtered, non-elevated token gets false, which is what makes
        /// LaunchProcess add runas.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        #endregion

        #region Internal types

        /// <summary>
        /// Command-line switches the application accepts. The ones ending in a colon (the
        /// secured-action switch, /action:, /custom: and the SSID switch) are prefixes that a value
        /// is appended to; the rest are used whole.
        /// </summary>
        public class ProcessCommandArgs
        {
            public const String PROCESS_ARGUMENT_ROOT_USBBOOT = "/App:UsbBoot";
            public const String PROCESS_ARGUMENT_ROOT_AUDIT = "/App:Audit";
            public const String PROCESS_ARGUMENT_ROOT_SCAN = "/App:Scan";
            public const String PROCESS_ARGUMENT_ROOT_BOOT_PROG_MGR = "/App:ProgramBootMgr";
            public const String PROCESS_ARGUMENT_ROOT_FIRST_LAUNCH = "/App:FirstTime";
            public const String PROCESS_ARGUMENT_SECURED_ACTION = "/App:SecuredAction:";
            public const String PROCESS_ARGUMENT_REPORTS = "/App:Reports";
            public const String PROCESS_ARGUMENT_PROXY_CONFIG = "/App:ProxyConfig";
            public const String PROCESS_ARGUMENT_ALERTS = "/App:Alerts";
            public const String PROCESS_ARGUMENT_INSTALL_EVENT = "/App:InstallEvent";
            public const String PROCESS_ARGUMENT_UNINSTALL_EVENT = "/App:UninstallEvent";
            public const String PROCESS_ARGUMENT_ALIVE_EVENT = "/App:AliveEvent";
            public const String PROCESS_ARGUMENT_ROOT_TUNEUP_CLEAN = "/App:TuneupClean";

            public const String PROCESS_ARGUMENT_SILENT_ACTION = "/SilentAction";
            public const String PROCESS_ARGUMENT_SHOW_SYSTRAY = "/LaunchSysTray";

            public class ScanArguments
            {
                public const String PROCESS_ARGUMENT_ROOT_SCAN_BY_DEMAND = "/action:";
                public const String PROCESS_ARGUMENT_ROOT_SCAN_CUSTOM = "/custom:";
            }

            /// <summary>
            /// Config:Show switches name one page per module. HomeCmdArguments below follow the
            /// same pattern under Home:Show.
            /// </summary>
            public class ConfigCmdArguments
            {
                public const String PROCESS_ARGUMENT_CONFIG_SHOW_GENERAL = "/Config:Show:General";
                public const String PROCESS_ARGUMENT_CONFIG_SHOW_AV = "/Config:Show:Av";
                public const String PROCESS_ARGUMENT_CONFIG_SHOW_USB = "/Config:Show:Usb";
                public const String PROCESS_ARGUMENT_CONFIG_SHOW_FIREWALL = "/Config:Show:Firewall";
                public const String PROCESS_ARGUMENT_CONFIG_SHOW_PROCESS_MONITOR = "/Config:Show:ProcessMonitor";
                public const String PROCESS_ARGUMENT_CONFIG_SHOW_PARENTAL_CTRL = "/Config:Show:ParentalCtrl";
                public const String PROCESS_ARGUMENT_CONFIG_SHOW_WIFI = "/Config:Show:Wifi";
                public const String PROCESS_ARGUMENT_CONFIG_DATA_SHIELD = "/Config:Show:DataShield";
                public const String PROCESS_ARGUMENT_CONFIG_TUNEUP = "/Config:Show:TuneUp";
                public const String PROCESS_ARGUMENT_CONFIG_SAFEBROWSING = "/Config:Show:SafeBrowsing";
                public const String PROCESS_ARGUMENT_CONFIG_APP_CTRL = "/Config:Show:AppCtrl";
                public const String PROCESS_ARGUMENT_CONFIG_ANTITHEFT = "/Config:Show:Antitheft";
            }
            public class HomeCmdArguments
            {
                public const String PROCESS_ARGUMENT_DASH_AV = "/Home:Show:Av";
                public const String PROCESS_ARGUMENT_DASH_FIREWALL = "/Home:Show:Firewall";
                public const String PROCESS_ARGUMENT_DASH_SHOW_USB = "/Home:Show:Usb";
                public const String PROCESS_ARGUMENT_DASH_SHOW_PROCESS_MONITOR = "/Home:Show:ProcessMonitor";
                public const String PROCESS_ARGUMENT_DASH_SHOW_PARENTAL_CTRL = "/Home:Show:ParentalCtrl";
                public const String PROCESS_ARGUMENT_DASH_SHOW_WIFI = "/Home:Show:Wifi";
                public const String PROCESS_ARGUMENT_DASH_DATA_SHIELD = "/Home:Show:DataShield";
                public const String PROCESS_ARGUMENT_DASH_TUNEUP = "/Home:Show:TuneUp";
                public const String PROCESS_ARGUMENT_DASH_SAFEBROWSING = "/Home:Show:SafeBrowsing";
                public const String PROCESS_ARGUMENT_DASH_APP_CTRL = "/Home:Show:AppCtrl";
                public const String PROCESS_ARGUMENT_DASH_ANTITHEFT = "/Home:Show:Antitheft";

                public const String PROCESS_ARGUMENT_DASH_MYPRODUCTS = "/Home:Show:MyProducts";
                public const String PROCESS_ARGUMENT_DASH_RESCUEKIT = "/Home:Show:RescueKit";
                public const String PROCESS_ARGUMENT_DASH_SUPPORT = "/Home:Show:Support";
                public const String PROCESS_ARGUMENT_DASH_INAPPSHOP = "/Home:Show:InAppShop";
                public const String PROCESS_ARGUMENT_DASH_INAPPUPSELLING = "/Home:Show:InAppUpselling";
                public const String PROCESS_ARGUMENT_DASH_INAPPMYACCOUNT = "/Home:Show:InAppMyAcccount";
                public const String PROCESS_ARGUMENT_DASH_TOOL_VIRKEY = "/Home:Show:Virtualkey";
                public const String PROCESS_ARGUMENT_DASH_TOOL_SECDELETE = "/Home:Show:Securedelete";
                public const String PROCESS_ARGUMENT_DASH_TOOL_CIPHERFILE = "/Home:Show:CipherFile";
                public const String PROCESS_ARGUMENT_DASH_TOOL_PASSMGR = "/Home:Show:PassMgr";
                public const String PROCESS_ARGUMENT_DASH_BACKUPONLINE = "/Home:Show:BackupOnile";
                public const String PROCESS_ARGUMENT_DASH_MULTIDEVICE = "/Home:Show:Multidevice";
                public const String PROCESS_ARGUMENT_DASH_CLOUD_DRIVE = "/Home:Show:CloudDrive";

                public const String PROCESS_ARGUMENT_DASH_CONFIG = "/Home:Show:Config";
                public const String PROCESS_ARGUMENT_DASH_WEBHELP = "/Home:Show:WebHelp";
                public const String PROCESS_ARGUMENT_DASH_TECH_SUPPORT = "/Home:Show:TechSupport";
                public const String PROCESS_ARGUMENT_DASH_SHARE_IDEAS = "/Home:Show:ShareIdeas";

                public const String PROCESS_ARGUMENT_ABOUT = "/Home:Show:About";
                public const String PROCESS_ARGUMENT_MYDEVICESINAPP = "/Home:Show:MyDevInApp";
                public const String PROCESS_ARGUMENT_TROUBLESHOOTING = "/Home:Show:Troubleshooting";
                public const String PROCESS_ARGUMENT_NOTIFICATION_CENTER = "/Home:Show:NotificationCenter";
                public const String PROCESS_ARGUMENT_DISABLE_AV_DIALOG = "/Home:Show:DisableAVDialog";
                public const String PROCESS_ARGUMENT_NEWS = "/Home:Show:News";
            }
            public class WifiAuditArguments
            {
                public const String PROCESS_ARGUMENT_SSID = "/WifiAudit:SSID:";
                public const String PROCESS_ARGUMENT_USE_CACHE = "/WifiAudit:UseCache";
            }
            public class ReportsArguments
            {
                public const String PROCESS_ARGUMENT_REPORT_TUNEUP = "/Report:Tuneup";
                public const String PROCESS_ARGUMENT_REPORT_SAFE_BROWSING = "/Report:Safebrowsing";
                public const String PROCESS_ARGUMENT_REPORT_FW = "/Report:Firewall";
                public const String PROCESS_ARGUMENT_REPORT_ALL = "/Report:All";
                public const String PROCESS_ARGUMENT_REPORT_APP_CONTROL = "/Report:AppControl";
                public const String PROCESS_ARGUMENT_REPORT_DATASHIELD = "/Report:Datashield";
            }
        }

        /// <summary>
        /// These values line up with LaunchProcess: 0 is also what it returns when it does not
        /// wait, and -1 is what it returns when the start throws.
        /// </summary>
        public class ExitCodes
        {
            public const int PROCESS_EXIT_CODE_OK = 0;
            public const int PROCESS_EXIT_CODE_ERROR = -1;
        }

        /// <summary>
        /// Names for named kernel objects. The Local\ prefix places each one in the per-session
        /// namespace, so the same name in another logon session refers to a different object.
        /// </summary>
        public class MutexGuids
        {
            public const string SYSTRAY_MUTEX_GUID = "Local\\PSAVTryBarApp";
            public const string HOME_CONSOLE_GUID = "Local\\{9DD777AF-DC70-4EA3-8E70-CD30BF1592DA}";
            public const string STARTUPMGR_GUID = "Local\\{AD9EDFAE-A7E0-4C44-A10C-8ED448134C1B}";
            public const string ANALYSIS_ALL_GUID = "Local\\{EF3AF38D-5F47-4026-A9B2-FA957865399C}";
            public const string ANALYSIS_QUICK_GUID = "Local\\{BF0B3BB0-4EAB-4220-A1D5-ADC06BBAED86}";
            public const string SECBOOT_GUID = "Local\\{E2C9B88F-F2BF-4880-8E55-691E5F75B695}";
            public const string WIFIAUDIT_GUID = "Local\\{3EC366BB-2E3C-4200-91DA-40A24E507291}";
            public const string REPORT_GUID = "Local\\{FB1C2C67-4E90-4EDA-939D-3C0BD7306D13}";
            public const string PROXY_CONFIG_GUID = "Local\\{A1E7A5BA-4396-44D9-ACE5-F87ACA4DCA9C}";
            public const string ALERTS_GUID = "Local\\{8274E094-F7E8-4BC8-BD48-2006576EF934}";
            public const string TUNEUP_CLEAN_GUID = "Local\\{D5FEEFC4-0E17-4424-AD01-9E3774D0BC3C}";
        }

        /// <summary>
        /// Executable file names with the .exe extension included, unlike the extension-less
        /// ProcessName that System.Diagnostics.Process reports.
        /// </summary>
        public class ProcessNames
        {
            public const string GUI_CONSOLE_PROCESS_NAME = "PSUAConsole.exe";
            public const string PSUAMAIN_PROCESS_NAME = "PSUAMain.exe";
        }

        #endregion
    }

}
