using System.Collections.Generic;
using BridaRex.Models.Common;
using static BridaRex.Utils.ProcessUtils.ProcessCommandArgs;

namespace BridaRex.Utils
{
    /// <summary>
    /// Reads the console's command line (ProcessUtils.ProcessCommandArgs): the mode and its
    /// single-instance mutex, and the dashboard or config frame a switch asks for. Switches are
    /// compared exactly, as ProcessCommandArgs requires.
    /// </summary>
    public class StartArguments
    {
        /// <summary>
        /// The /App modes that run on a mutex of their own. Any other start is the home console.
        /// </summary>
        static readonly Dictionary<string, string> modeMutexes = new Dictionary<string, string>
        {
            { PROCESS_ARGUMENT_ROOT_AUDIT, ProcessUtils.MutexGuids.WIFIAUDIT_GUID },
            { PROCESS_ARGUMENT_ROOT_SCAN, ProcessUtils.MutexGuids.ANALYSIS_ALL_GUID },
            { PROCESS_ARGUMENT_ROOT_BOOT_PROG_MGR, ProcessUtils.MutexGuids.STARTUPMGR_GUID },
            { PROCESS_ARGUMENT_REPORTS, ProcessUtils.MutexGuids.REPORT_GUID },
            { PROCESS_ARGUMENT_PROXY_CONFIG, ProcessUtils.MutexGuids.PROXY_CONFIG_GUID },
            { PROCESS_ARGUMENT_ALERTS, ProcessUtils.MutexGuids.ALERTS_GUID },
            { PROCESS_ARGUMENT_ROOT_TUNEUP_CLEAN, ProcessUtils.MutexGuids.TUNEUP_CLEAN_GUID },
        };

        /// <summary>
        /// The /Home:Show switches whose dashboard or dialog is in the console.
        /// </summary>
        public static readonly Dictionary<string, MessengerTokens.Tokens> HomeTokens = new Dictionary<string, MessengerTokens.Tokens>
        {
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_SHOW_USB, MessengerTokens.Tokens.DASHBOARD_USB },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_SHOW_WIFI, MessengerTokens.Tokens.DASHBOARD_WIFI },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_TUNEUP, MessengerTokens.Tokens.DASHBOARD_TUNEUP },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_SAFEBROWSING, MessengerTokens.Tokens.DASHBOARD_SAFEBROWSING },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_APP_CTRL, MessengerTokens.Tokens.DASHBOARD_APPCONTROL },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_ANTITHEFT, MessengerTokens.Tokens.DASHBOARD_ANTITHEFT },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_SUPPORT, MessengerTokens.Tokens.DASHBOARD_SUPPORT },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_INAPPSHOP, MessengerTokens.Tokens.DASHBOARD_INAPPSHOP },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_INAPPUPSELLING, MessengerTokens.Tokens.DASHBOARD_INAPPUPSEL },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_TOOL_VIRKEY, MessengerTokens.Tokens.DASHBOARD_VIRTUALKEY },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_TOOL_SECDELETE, MessengerTokens.Tokens.DASHBOARD_DELETESECURE },
            { HomeCmdArguments.PROCESS_ARGUMENT_DASH_TECH_SUPPORT, MessengerTokens.Tokens.TECH_SUPPORT },
            { HomeCmdArguments.PROCESS_ARGUMENT_ABOUT, MessengerTokens.Tokens.ABOUT },
            // Sent by the toast manager's VPN actions (ToastActivationActions); ProcessCommandArgs has no constant for it.
            { "/Home:Show:VPN", MessengerTokens.Tokens.DASHBOARD_VPN },
        };

        /// <summary>
        /// The VPN login, after "/Home:Show:VPN" in the toast manager's LoginVPN action.
        /// </summary>
        public const string VPN_LOGIN = "/VPN:Login";

        public static readonly Dictionary<string, ConfigFramesIds.CONFIG_FRAMES> ConfigFrames = new Dictionary<string, ConfigFramesIds.CONFIG_FRAMES>
        {
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SHOW_GENERAL, ConfigFramesIds.CONFIG_FRAMES.GENERAL },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SHOW_AV, ConfigFramesIds.CONFIG_FRAMES.AV },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SHOW_USB, ConfigFramesIds.CONFIG_FRAMES.USB },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SHOW_FIREWALL, ConfigFramesIds.CONFIG_FRAMES.FIREWALL },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SHOW_PROCESS_MONITOR, ConfigFramesIds.CONFIG_FRAMES.PROCESS_MONITOR },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SHOW_PARENTAL_CTRL, ConfigFramesIds.CONFIG_FRAMES.PARENTAL_CONTROL },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SHOW_WIFI, ConfigFramesIds.CONFIG_FRAMES.WIFI },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_DATA_SHIELD, ConfigFramesIds.CONFIG_FRAMES.DATASHIELD },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_TUNEUP, ConfigFramesIds.CONFIG_FRAMES.TUNEUP },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_SAFEBROWSING, ConfigFramesIds.CONFIG_FRAMES.SAFE_BROWSING },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_APP_CTRL, ConfigFramesIds.CONFIG_FRAMES.APP_CONTROL },
            { ConfigCmdArguments.PROCESS_ARGUMENT_CONFIG_ANTITHEFT, ConfigFramesIds.CONFIG_FRAMES.ANTITHEFT },
        };

        /// <summary>
        /// The first /App switch that has a mutex of its own, or null for the home console.
        /// </summary>
        public static string GetMode(string[] args)
        {
            foreach (string arg in args)
                if (modeMutexes.ContainsKey(arg))
                    return arg;
            return null;
        }

        public static string GetMutexName(string[] args)
        {
            string mode = GetMode(args);
            return mode != null ? modeMutexes[mode] : ProcessUtils.MutexGuids.HOME_CONSOLE_GUID;
        }

        /// <summary>
        /// The text after a switch that takes its value appended, such as "/WifiAudit:SSID:", or
        /// null when the switch is absent.
        /// </summary>
        public static string GetValue(string[] args, string prefix)
        {
            foreach (string arg in args)
                if (arg.StartsWith(prefix, System.StringComparison.Ordinal))
                    return arg.Substring(prefix.Length);
            return null;
        }
    }
}
