/*
 * Builds a scan request out of NDK objects and either submits it or hands it back. Both methods
 * bind a new NDKProxy to the "UA.ServiceActions" object from the shared loader instance and obtain
 * a list, an extended action and a UAAction from it. They add one analysis element per target to
 * the list, then write ActionType, Info and ScanProfile into the extended action. LaunchScan then
 * adds that action to the action cache and, on a successful status, starts this program again with
 * the returned id. GetScanAnalysisElements stops before the cache step and returns the filled
 * action.
 */
using NdkCoreApiLib;
using static BridaRex.Utils.PSCCGuiUtilsDefs;
using ALNEROApiLib;
using BridaRex.Controls;
using ALNEROWsLib;
using System;
using System.Collections.Generic;

namespace BridaRex.Utils.Scan
{
    public class ScanManager
    {
        /// <summary>
        /// Values are fixed at 0, 1 and 2. Both methods branch on them, and any other value adds no
        /// elements at all.
        /// </summary>
        public enum SCAN_TYPE
        {
            FULL = 0,
            FAST = 1,
            CUSTOM = 2
        }

        /// <summary>
        /// pathList is read only for CUSTOM, so FULL and FAST accept null. For CUSTOM, a null
        /// pathList throws at the foreach. An empty set leaves the Info list empty, yet the action
        /// is still submitted. The method returns silently when binding fails or an object is
        /// missing.
        /// </summary>
        public static void LaunchScan(SCAN_TYPE scanType, HashSet<string> pathList)
        {
            NDKProxy consoleNDKLoaderInstance = NDKProxy.getInstance("BridaRex.dat");
            NDKProxy appActionsDataCollector = new NDKProxy();
            // Nothing is built, logged or launched unless the proxy binds to the context object.
            if (appActionsDataCollector.InitializeWithApplicationContext(consoleNDKLoaderInstance.getObject("UA.ServiceActions"))) 
            {
                INDKList listAnalyzeItems = appActionsDataCollector.getObject("Ndk.List") as INDKList;
                INDKExtendedAction extendAction = appActionsDataCollector.getObject("Ndk.ExtendedAction") as INDKExtendedAction;
                global::ALNEROApiLib.IUAAction actionObj = appActionsDataCollector.getObject("UA.Service.UAAction")
                                                                        as global::ALNEROApiLib.IUAAction;
                // All three objects are required up front, even though actionObj is first used
                // when the action is submitted.
                if (listAnalyzeItems != null && extendAction != null && actionObj != null)
                {
                    if (scanType == SCAN_TYPE.FULL)
                    {
                        // A null element is skipped without logging, which leaves the list empty.
                        INDKAnalysisElement analysisItem = appActionsDataCollector.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
                        if(analysisItem != null) 
                        {
                            COMUtils.CallMethod(() =>
                            {
                                analysisItem.Insert("Type",analysis.ANALYSIS_DEMAND_TYPES.ANALYSISTYPE_MYCOMPUTER);
                                listAnalyzeItems.Add(analysisItem);
                            });
                        }
                    }
                    else if (scanType == SCAN_TYPE.FAST)
                    {
                        INDKAnalysisElement analysisItem = appActionsDataCollector.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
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
                        // The HashSet has already merged duplicate paths. For {"C:\a", "D:\b"},
                        // two elements are added, each with Type PATH and its own path as
                        // AdditionalInfo.
                        foreach (var item in pathList)
                        {
                            // A fresh element is fetched on each pass so that each path gets its
                            // own element.
                            INDKAnalysisElement analysisItem = appActionsDataCollector.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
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

                    // The list must be complete before this point, because it is inserted as Info
                    // here.
                    COMUtils.CallMethod(() =>
                    {
                        extendAction.Insert("ActionType", "LaunchScan");
                        extendAction.Insert("Info", listAnalyzeItems);
                        extendAction.Insert("ScanProfile", analysis.ANALYSIS_SOURCE.SCAN_ORDERED_BY_CONSOLE);
                    });

                    // Stays empty when the cache call fails. It is used only on the success
                    // branch.
                    string scanGuid = "";
                    // The int returned by COMUtils.CallMethod is the status that
                    // COMUtils.SUCCEEDED checks below.
                    int err = COMUtils.CallMethod(() => 
                    { 
                        scanGuid = actionObj.AddToActionCache(extendAction); 
                    });

                    if(COMUtils.SUCCEEDED(err))
                    {
                        // For a returned id "abc", the argument string is "/App:Scan /action:abc".
                        ProcessUtils.LaunchThisProcess("/App:Scan /action:" + scanGuid);
                    }
                    else
                    {
                        // "X4" prints at least four hex digits, so 255 is logged as 0x00FF.
                        Logger.GetLogger().TraceMessage("SCAN_AREA", Logger.LogLevel.Error, 
                                                        "Error 0x{0} launching scan action", new object[] { err.ToString("X4") });
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same action as LaunchScan without adding it to the cache or starting a
        /// process. Unlike LaunchScan, it calls getObject whatever InitializeWithApplicationContext
        /// returns, and it returns null when any of the three objects is missing. For CUSTOM,
        /// pathList must not be null.
        /// </summary>
        public static INDKExtendedAction GetScanAnalysisElements(SCAN_TYPE scanType, HashSet<string> pathList)
        {
            NDKProxy consoleNDKLoaderInstance = NDKProxy.getInstance("BridaRex.dat");
            NDKProxy appActionsDataCollector = new NDKProxy();
            appActionsDataCollector.InitializeWithApplicationContext(consoleNDKLoaderInstance.getObject("UA.ServiceActions"));

            INDKList listAnalyzeItems = appActionsDataCollector.getObject("Ndk.List") as INDKList;
            INDKExtendedAction extendAction = appActionsDataCollector.getObject("Ndk.ExtendedAction") as INDKExtendedAction;
            global::ALNEROApiLib.IUAAction actionObj = appActionsDataCollector.getObject("UA.Service.UAAction")
                                                                    as global::ALNEROApiLib.IUAAction;
            if (listAnalyzeItems != null && extendAction != null && actionObj != null)
            {
                if (scanType == SCAN_TYPE.FULL)
                {
                    INDKAnalysisElement analysisItem = appActionsDataCollector.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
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
                    INDKAnalysisElement analysisItem = appActionsDataCollector.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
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
                    foreach (var item in pathList)
                    {
                        INDKAnalysisElement analysisItem = appActionsDataCollector.getObject("Ndk.AnalysisElement") as INDKAnalysisElement;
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
                // The returned action has ActionType, Info and ScanProfile set; submitting it is
                // left to the caller.
                return extendAction;
            }
            return null;
        }
    }
}
