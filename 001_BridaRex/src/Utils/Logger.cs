/*
 * Writes debug trace lines through System.Diagnostics.Trace, but only when a Debug value exists
 * under the installation registry key. GetLogger hands out one shared instance whose constructor
 * reads that registry flag once, so later registry changes are not seen by that instance.
 * TraceMessage and TraceStringMap format text, prefix it with the file name, method name and line
 * number of a frame further up the call stack, and write it. Any exception while formatting or
 * writing is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using NdkCoreApiLib;

namespace BridaRex.Utils
{
    class Logger
    {
        /// <summary>
        /// Names of program areas for the area argument; the tracing methods in this class accept
        /// an area but never put it into the output.
        /// </summary>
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
        }

        /// <summary>
        /// Severity values for the level argument; like the area, the level is not used to filter
        /// or label output in this class.
        /// </summary>
        public enum LogLevel
        {
            Critical,
            Error,
            Warning,
            Information,
            Verbose
        }

        /// <summary>
        /// Shared instance, created on the first GetLogger call.
        /// </summary>
        private static Logger _log;

        /// <summary>
        /// Returns the shared instance and creates it on first use, so the registry check runs when
        /// that instance is built.
        /// </summary>
        public static Logger GetLogger()
        {
            if (_log == null)
                return _log = new Logger();
            return _log;
        }

        /// <summary>
        /// Cached result of IsEnabled; every tracing call returns without output while it is false.
        /// </summary>
        private Boolean enabled = false;

        private Logger()
        {
            enabled = IsEnabled();

        }

        /// <summary>
        /// Forwards to Trace so that Trace's frame index 2 lands on the code that called
        /// TraceMessage; area and level are dropped.
        /// </summary>
        public void TraceMessage(string area, LogLevel level, string message, params object[] args)
        {
            Trace(message, args);
        }

        public void TraceStringMap(string area, LogLevel level, INDKStringMap mapData)
        {
            if ((enabled == true) && (mapData != null))
            {
                try
                {
                    // Frame 2 counted from this method is two calls above it, the caller of
                    // whoever called TraceStringMap, unlike Trace, which reaches the direct caller
                    // of TraceMessage. File name and line come from debug symbols; without them
                    // the file name prints empty and the line reads 0.
                    StackTrace st = new StackTrace(new StackFrame(2, true));
                    StackFrame frame = st.GetFrame(0);
                    String filename = Path.GetFileName(frame.GetFileName());

                    // One output line per map entry; because the try wraps the whole loop, an
                    // exception in one entry also skips all remaining entries.
                    for (int i = 0; i < mapData.Count; i++)
                    {
                        string element = null;
                        // If the call does not assign element or key, the variable stays null and
                        // String.Format prints it as an empty string.
                        COMUtils.CallMethod(() => {element = mapData.GetElementAt(i).ToString();}, false);
                        string key = null;
                        COMUtils.CallMethod(() => { key = mapData.GetKeyAt(i).ToString(); }, false);
                        String elementTrace = String.Format("key: {0} value: {1}", key, element);

                        String outMsg = String.Format("'{3}' ------DEBUG INFO------ File: '{0}', Function: '{1}', Line: '{2}' \n",
                                                      filename, frame.GetMethod().Name, frame.GetFileLineNumber(), elementTrace);

                        System.Diagnostics.Trace.Write(outMsg);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns true only when the installation key opens and holds a value named by
        /// RegistryKeys.Debug; the value's content is not examined, so any data, even zero, turns
        /// tracing on. A missing key gives false.
        /// </summary>
        public static bool IsEnabled()
        {
            bool enabled = false;

            RegistryKey rk;
            // Chooses the registry path from the operating system's bitness, not the running
            // process's.
            if (Environment.Is64BitOperatingSystem)
                rk = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath64, false);
            else
                rk = Registry.LocalMachine.OpenSubKey(RegistryKeys.InstalationPath32, false);

            if (rk != null)
            {
                enabled = (rk.GetValue(RegistryKeys.Debug) != null);
            }
            return enabled;
        }

        /// <summary>
        /// Formats and writes one trace line. It must be reached only through TraceMessage: frame 2
        /// counted from here is the caller of TraceMessage, and any other call depth would report
        /// the wrong file, method and line.
        /// </summary>
        private void Trace(string trace, params object[] _params)
        {
            if (enabled == true)
            {
                try
                {
                    StackTrace st = new StackTrace(new StackFrame(2, true));
                    StackFrame frame = st.GetFrame(0);
                    String filename = Path.GetFileName(frame.GetFileName());
                    // A message whose placeholders don't match the arguments throws
                    // FormatException here; the catch below absorbs it, so that trace line is
                    // silently lost.
                    String firstMsg = String.Format(trace, _params);

                    String outMsg = String.Format("'{3}' ------DEBUG INFO------ File: '{0}', Function: '{1}', Line: '{2}' \n", 
                                                filename,frame.GetMethod().Name,frame.GetFileLineNumber(), firstMsg);

                    System.Diagnostics.Trace.Write(outMsg);
                    
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
