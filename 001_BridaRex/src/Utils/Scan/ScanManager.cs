/*
 * Builds scan requests from NDK proxy objects. Each method gets the shared application context,
 * initializing it from "BridaRex.dat" if that has not yet been done, then creates a second proxy.
 * From that proxy it fetches a list, an extended action, an action service, and analysis elements.
 * FULL and FAST each add one element, typed as a whole-computer scan or a quick scan. CUSTOM adds
 * one path-typed element for each entry in pathList. The list is then placed in an action tagged
 * "LaunchScan" with a console-ordered scan profile. LaunchScan stores that action in the service's
 * action cache and passes the returned key to ProcessUtils.LaunchThisProcess.
 * GetScanAnalysisElements returns the filled action without caching or launching anything.
 */
using System;
using System.Collections.Generic;
using PSCCGuiUtilsDefs;
using Microsoft.Threading.Tasks;
using NdkCoreApiLib;
using PSUAApiLib;

namespace BridaRex.Utils.Scan
{
    public class ScanManager
    {
        /// <summary>
        /// Chooses which analysis elements get built: one fixed-type element for FULL or FAST, or
        /// one element per path for CUSTOM.
        /// </summary>
        public enum SCAN_TYPE
        {
            FULL,
            FAST,
            CUSTOM
        }

        /// <summary>
        /// pathList is read only for CUSTOM, so FULL and FAST calls may pass null. The method
        /// returns nothing; a caching failure is logged, while the earlier exits are silent.
        /// </summary>
        public static void LaunchScan(SCAN_TYPE scanType, HashSet<string> pathList)
        {
            NDKProxy ndkApplicationContext = NDKProxy.getInstance();
            // The singleton context is initialized only when it reports not yet Initialized; later
            // calls reuse it.
            if (!ndkApplicationContext.Initialized) ndkApplicationContext.Initialize("BridaRex.dat");

            NDKProxy generalObjectManager = new NDKProxy();
            // The second proxy is initialized from the context's "UA.ServiceActions" object. If
            // that fails, the method returns without building, launching or logging anything.
            if (!generalObjectManager.InitializeWithApplicationContext(ndkApplicationContext.getObject("UA.ServiceActions")))
            {
                return;
            }
            INDKList listAnalyzeItems = generalObjectManager.getObject("Ndk.List") as INDKList;
            INDKExtendedAction extendAction = generalObjectManager.getObject("Ndk.ExtendedAction") as INDKExtendedAction;
            IUAAction actionObj = generalObjectManager.getObject("UA.Service.UAAction") as IUAAction;
            // If any of the three objects is missing, nothing is built or launched.
            if (listAnalyzeItems != null && extendAction != null && actionObj != null)
            {
                if (scanType == SCAN_TYPE.FULL)
                {
                    var analysisItem = generalObjectManager.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
                    if (analysisItem != null)
                    {
                        // COMUtils.CallMethod wraps each group of COM calls. Its result is not
                        // checked here, so a failure while adding an element does not stop the
                        // action from being cached and launched.
                        COMUtils.CallMethod(() =>
                        {
                            analysisItem.Insert("Type", analysis.ANALYSIS_DEMAND_TYPES.ANALYSISTYPE_MYCOMPUTER);
                            listAnalyzeItems.Add(analysisItem);
                        });
                    }
                }
                else if (scanType == SCAN_TYPE.FAST)
                {
                    var analysisItem = generalObjectManager.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
                    if (analysisItem != null)
                    {
                        COMUtils.CallMethod(() =>
                        {
                            analysisItem.Insert("Type", analysis.ANALYSIS_DEMAND_TYPES.ANALYSISTYPE_QUICK_SCAN);
                            listAnalyzeItems.Add(analysisItem);
                        });
                    }
                }
                else if (scanType == SCAN_TYPE.CUSTOM)
                {
                    // Each path gets its own new element. For example, two paths produce two
                    // ANALYSISTYPE_PATH elements whose AdditionalInfo holds the respective path.
                    // An empty set adds no elements, but the action is still cached and launched.
                    foreach (var item in pathList)
                    {
                        var analysisItem = generalObjectManager.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
                        if (analysisItem != null)
                        {
                            COMUtils.CallMethod(() =>
                            {
                                analysisItem.Insert("Type", analysis.ANALYSIS_DEMAND_TYPES.ANALYSISTYPE_PATH);
                                analysisItem.Insert("AdditionalInfo", item);
                                listAnalyzeItems.Add(analysisItem);
                            });
                        }
                    }
                }

                // The list is attached only after every element has been added, so the action
                // carries the complete set.
                COMUtils.CallMethod(() =>
                {
                    extendAction.Insert("ActionType", "LaunchScan");
                    extendAction.Insert("Info", listAnalyzeItems);
                    extendAction.Insert("ScanProfile", analysis.ANALYSIS_SOURCE.SCAN_ORDERED_BY_CONSOLE);

                });

                var scanGuid = "";
                // scanGuid is assigned inside the lambda, so it keeps its initial "" if the call
                // fails before the assignment completes.
                var result = COMUtils.CallMethod(() => { scanGuid = actionObj.AddToActionCache(extendAction); });
                // On success, the key is appended to "/App:Scan /action:" as the command line. On
                // failure, the result is logged in hex, where X4 gives at least four uppercase
                // digits.
                if (COMUtils.SUCCEEDED(result))
                    ProcessUtils.LaunchThisProcess("/App:Scan /action:" + scanGuid);
                else
                    Logger.GetLogger().TraceMessage("SCAN_AREA", Logger.LogLevel.Error, "Error 0x{0} launching scan action", result.ToString("X4"));
            }
        }

        /// <summary>
        /// Builds the same action as LaunchScan but hands it back to the caller. It returns null
        /// when any of the three required objects is missing.
        /// </summary>
        public static INDKExtendedAction GetScanAnalysisElements(SCAN_TYPE scanType, HashSet<string> pathList)
        {
            NDKProxy ndkApplicationContext = NDKProxy.getInstance();
            if (!ndkApplicationContext.Initialized) ndkApplicationContext.Initialize("BridaRex.dat");
            
            NDKProxy generalObjectManager = new NDKProxy();
            // This proxy is initialized from the data file itself, instead of from the context's
            // "UA.ServiceActions" object as in LaunchScan.
            if (!generalObjectManager.Initialized) generalObjectManager.Initialize("BridaRex.dat");

            INDKList listAnalyzeItems = generalObjectManager.getObject("Ndk.List") as INDKList;
            INDKExtendedAction extendAction = generalObjectManager.getObject("Ndk.ExtendedAction") as INDKExtendedAction;
            IUAAction actionObj = generalObjectManager.getObject("UA.Service.UAAction") as IUAAction;
            // All three objects must be present; otherwise the method skips to returning null.
            if (listAnalyzeItems != null && extendAction != null && actionObj != null)
            {
                if (scanType == SCAN_TYPE.FULL)
                {
                    var analysisItem = generalObjectManager.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
                    if (analysisItem != null)
                    {
                        COMUtils.CallMethod(() =>
                        {
                            analysisItem.Insert("Type", analysis.ANALYSIS_DEMAND_TYPES.ANALYSISTYPE_MYCOMPUTER);
                            listAnalyzeItems.Add(analysisItem);
                        });
                    }
                }
                else if (scanType == SCAN_TYPE.FAST)
                {
                    var analysisItem = generalObjectManager.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
                    if (analysisItem != null)
                    {
                        COMUtils.CallMethod(() =>
                        {
                            analysisItem.Insert("Type", analysis.ANALYSIS_DEMAND_TYPES.ANALYSISTYPE_QUICK_SCAN);
                            listAnalyzeItems.Add(analysisItem);
                        });
                    }
                }
                else if (scanType == SCAN_TYPE.CUSTOM)
                {
                    // As in LaunchScan, there is one element per path, and the loop assumes
                    // pathList is not null when scanType is CUSTOM.
                    foreach (var item in pathList)
                    {
                        var analysisItem = generalObjectManager.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
                        if (analysisItem != null)
                        {
                            COMUtils.CallMethod(() =>
                            {
                                analysisItem.Insert("Type", analysis.ANALYSIS_DEMAND_TYPES.ANALYSISTYPE_PATH);
                                analysisItem.Insert("AdditionalInfo", item);
                                listAnalyzeItems.Add(analysisItem);
                            });
                        }
                    }
                }

                COMUtils.CallMethod(() =>
                {
                    extendAction.Insert("ActionType", "LaunchScan");
                    extendAction.Insert("Info", listAnalyzeItems);
                    extendAction.Insert("ScanProfile", analysis.ANALYSIS_SOURCE.SCAN_ORDERED_BY_CONSOLE);

                });
                // The returned action already holds the list and the scan profile; nothing has
                // been cached or launched at this point.
                return extendAction;
            }
            return null;
        }
        

    }
}
