/*
 * Writes debug trace lines through System.Diagnostics.Trace, but only when a registry value under
 * the install key exists. A single shared instance, made on the first GetLogger call, reads that
 * switch once in its constructor, so it does not see later registry changes. TraceMessage formats
 * one message, and TraceStringMap writes one line per map entry. Both tag each line with the file,
 * method and line number of a frame further up the call stack, and both swallow any exception.
 */
using Microsoft.Win32;
using NdkCoreApiLib;
using System;
using System.Diagnostics;
using System.IO;

namespace BridaRex.Utils
{
	internal class Logger
	{
		/// <summary>
		/// The base levels run from Critical at 0 to Verbose at 4, and every alias below shares one
		/// of those values. Comparisons therefore treat an alias and its base level as equal, and a
		/// switch cannot list both as separate cases.
		/// </summary>
		public enum LogLevel
		{
			Critical,
			Error,
			Warning,
			Information,
			Verbose,
			// Names some callers use for the same levels.
			ERROR = Error,
			LOGLEVEL_ERROR = Error,
			DEBUG = Verbose,
			LOG_LEVEL_DEBUG = Verbose,
			IMPORTANT = Warning,
			// Names the VPN classes use; POWER_USER_LEVEL is a level of its own, between
			// Information and Verbose for the VPN SDK's log.
			Debug = Verbose,
			TRACE = Verbose,
			VERBOSE = Verbose,
			QUITE_VERBOSE = Verbose,
			LOG_VERBOSE = Verbose,
			LOG_DEBUG = Verbose,
			E_DEBUG = Verbose,
			DEBUG_LEVEL = Verbose,
			Info = Information,
			INFO = Information,
			NORMAL = Information,
			INFO_LEVEL = Information,
			WARNING = Warning,
			LOG_WARNING = Warning,
			WARNING_LEVEL = Warning,
			LOG_ERROR = Error,
			E_ERROR = Error,
			ERROR_LEVEL = Error,
			CRITICAL_LEVEL = Critical,
			/// <summary>
			/// Verbose + 1 gives 5, the only value here not shared with a base level.
			/// </summary>
			POWER_USER_LEVEL = Verbose + 1
		}

		// Log areas of the VPN classes.
		public const string VPN_CATEGORY = "VPN_CATEGORY";

		public const string VPN_CLIENT_AREA = "VPN_CLIENT_AREA";

		/// <summary>Whether tracing is on (read once, like the rest of the logger).</summary>
		public bool LogsEnabled => enabled;

		/// <summary>Level the VPN SDK logs at while tracing is on.</summary>
		public LogLevel vpnTraceLevel { get; } = LogLevel.INFO_LEVEL;

		// Names some callers use for the areas.
		public class CONSOLE_AREAS : Areas { }

		public class LOGGER_AREAS : Areas { }

		public const string CONVERTERS_AREA = Areas.CONVERTERS_AREA;

		public class Areas
		{
			public const string NDK_OBJECT_AREA = "NDK_OBJECT_AREA";

			public const string LANG_MODEL_AREA = "LANG_MODEL_AREA";

			public const string CONVERTERS_AREA = "CONVERTERS_AREA";

			public const string CONTROLS_AREA = "CONTROLS_AREA";

			public const string HOME_MODEL_AREA = "HOME_MODEL_AREA";

			public const string GENERIC_AREA = "GENERIC_AREA";

			public const string FOLDER_DIALOG_AREA = "FOLDER_DIALOG_MODEL_AREA";

			public const string TUNEUP_CONFIG_AREA = "TUNEUP_CONFIG_AREA";

			public const string USB_VACCINE_AREA = "USB_VACCINE_AREA";

			public const string PROCESS_MONITOR_AREA = "PROCESS_MONITOR_AREA";

			public const string WHITEMARK_AREA = "WHITEMARK_AREA";

			public const string PRODUCTINFO_AREA = "PRODUCTINFO_AREA";

			public const string REPORTS_WIFI_AREA = "REPORTS_WIFI_AREA";

			public const string QUARANTINE_AREA = "QUARANTINE_AREA";

			public const string WIFI_AUDIT_AREA = "WIFI_AUDIT_AREA";

			public const string TUNEUP_CLEANUP_AREA = "TUNEUP_CLEANUP_AREA";

			public const string TUNEUP_PROGRAM_STARTUP = "TUNEUP_PROGRAM_STARTUP";

			public const string REPORTS_AREA = "REPORTS_AREA";

			public const string GENERAL_CONFIG_AREA = "GENERAL_CONFIG_AREA";

			public const string CONFIG_FIREWALL = "CONFIG_FIREWALL";

			public const string CONFIG_AV = "CONFIG_AV";

			public const string CONFIG_DATASHIELD_AREA = "CONFIG_DATASHIELD_AREA";

			public const string CONFIG_APPCONTROL = "CONFIG_APPCONTROL";

			public const string SCAN_AREA = "SCAN_AREA";

			public const string PARENTAL_CONTROL_AREA = "PARENTAL_CONTROL_AREA";

			public const string AV_AREA = "AV_AREA";

			public const string FIRST_LAUNCH_AREA = "FIRST_LAUNCH_AREA";

			public const string ANALYSIS_AREA = "ANALYSIS_AREA";

			public const string WIZARD_MY_ACC_AREA = "WIZARD_MY_ACC_AREA";

			public const string GLOBAL_MODEL_DATA = "GLOBAL_MODEL_DATA";

			public const string LICENSE_MODEL_AREA = "LICENSE_MODEL_AREA";

			public const string DASHBOARD_DATASHIELD = "DASHBOARD_DATASHIELD";

			public const string DASHBOARD_APPCONTROL = "DASHBOARD_APPCONTROL";

			public const string DASHBOARD_WIFI_AREA = "DASHBOARD_WIFI_AREA";

			public const string DASHBOARD_HOME = "DASHBOARD_HOME";

			public const string PANELS_GENERIC_AREA = "PANELS_GENERIC_AREA";

			public const string RESOURCE_LOADER_AREA = "RESOURCE_LOADER_AREA";

			public const string ALERTS_AREA = "ALERTS_AREA";

			public const string TROUBLESHOOTING_AREA = "TROUBLESHOOTING_AREA";

			public const string MARKUP_EXTENSIONS = "MARKUP_EXTENSIONS";

			public const string GOOGLE_TRACKER = "GOOGLE_TRACKER";
		}

		/// <summary>
		/// Stays null until the first GetLogger call fills it, then holds that instance for the
		/// process.
		/// </summary>
		private static Logger _log = null;

		private bool enabled;

		/// <summary>
		/// Returns the one instance and creates it on the first call, so the constructor's registry
		/// read happens only then.
		/// </summary>
		public static Logger GetLogger()
		{
			if (_log == null)
			{
				return _log = new Logger();
			}
			return _log;
		}

		private Logger()
		{
			enabled = IsEnabled();
		}

		/// <summary>
		/// area and level are not used, so every message is written whenever tracing is on.
		/// </summary>
		public void TraceMessage(string area, LogLevel level, string message, params object[] args)
		{
			Trace(message, args);
		}

		public void TraceStringMap(string area, LogLevel level, INDKStringMap mapData)
		{
			if (!enabled || mapData == null)
			{
				return;
			}
			try
			{
				// Frame 2, counted from TraceStringMap, is the caller of whoever called
				// TraceStringMap, one frame further out than the one Trace reports for
				// TraceMessage.
				StackTrace stackTrace = new StackTrace(new StackFrame(2, fNeedFileInfo: true));
				StackFrame frame = stackTrace.GetFrame(0);
				string value = Path.GetFileName(frame.GetFileName());
				int count = mapData.Count;
				for (int i = 0; i < count; i++)
				{
					string val = null;
					// Key and value are fetched in separate calls, so if one fails only that
					// string stays null. The interpolation below prints a null as empty, for
					// example "key: k value: ".
					COMUtils.CallMethod(delegate
					{
						val = mapData.GetElementAt(i).ToString();
					}, false);
					string t = null;
					COMUtils.CallMethod(delegate
					{
						t = mapData.GetKeyAt(i).ToString();
					}, false);
					string arg = $"key: {t} value: {val}";
					System.Diagnostics.Trace.Write(string.Format("'{3}' ------DEBUG INFO------ File: '{0}', Function: '{1}', Line: '{2}' \n", value, frame.GetMethod().Name, frame.GetFileLineNumber(), arg));
				}
			}
			catch (Exception)
			{
			}
		}

		public static bool IsEnabled()
		{
			bool result = false;
			RegistryKey registryKey;
			// The install path key differs with OS bitness, so the matching one is opened under
			// HKLM.
			if (Environment.Is64BitOperatingSystem)
			{
				registryKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, writable: false);
			}
			else
			{
				registryKey = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, writable: false);
			}
			if (registryKey != null)
			{
				// Only the presence of the Debug value counts; its data is never read, so any
				// value, even 0, turns tracing on.
				result = registryKey.GetValue(RegistryKeys.Debug) != null;
			}
			return result;
		}

		private void Trace(string trace, params object[] _params)
		{
			if (!enabled)
			{
				return;
			}
			try
			{
				// Skipping 2 frames passes over Trace and TraceMessage, so the line names the code
				// that called TraceMessage.
				StackTrace stackTrace = new StackTrace(new StackFrame(2, fNeedFileInfo: true));
				StackFrame frame = stackTrace.GetFrame(0);
				string value = Path.GetFileName(frame.GetFileName());
				string arg = string.Format(trace, _params);
				System.Diagnostics.Trace.Write(string.Format("'{3}' ------DEBUG INFO------ File: '{0}', Function: '{1}', Line: '{2}' \n", value, frame.GetMethod().Name, frame.GetFileLineNumber(), arg));
			}
			catch (Exception)
			{
			}
		}
	}
}
