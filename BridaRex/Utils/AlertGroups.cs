using System;
using System.Collections.Generic;
using NdkCoreApiLib;
using BridaRex.Utils.Alerts;

namespace BridaRex.Utils
{
    /// <summary>
    /// The alert groups the alert pool holds, read for the /App:Alerts mode the way the toast
    /// manager reads them: the "Ask" groups first, then the "Informative" ones. A group is a map
    /// with its "GUID" and its "Alerts" list.
    /// </summary>
    public class AlertGroups
    {
        public static List<INDKStringMap> Read(PSCCGUIUtilsLib.ICCGUIAlertPoolMgr alertPool)
        {
            List<INDKStringMap> groups = new List<INDKStringMap>();
            INDKStringMap alerts = null;
            if (alertPool == null || COMUtils.FAILED(COMUtils.CallMethod(() => alerts = alertPool.GetActionCenterAlerts() as INDKStringMap)))
                return groups;
            foreach (string kind in new[] { "Ask", "Informative" })
            {
                INDKList list = null;
                COMUtils.CallMethod(() => list = alerts.GetElement(kind) as INDKList);
                if (list != null)
                    foreach (INDKStringMap group in list)
                        groups.Add(group);
            }
            return groups;
        }

        public static string GetGuid(INDKStringMap group)
        {
            string guid = null;
            COMUtils.CallMethod(() => guid = group.GetElement("GUID") as string);
            return guid;
        }

        /// <summary>
        /// The FormType of the group's first alert, as the toast manager reads it.
        /// </summary>
        public static AlertsDefs.IdType GetFormType(INDKStringMap group)
        {
            AlertsDefs.IdType type = 0;
            COMUtils.CallMethod(() => type = (AlertsDefs.IdType)Convert.ToInt32(((group.GetElement("Alerts") as INDKList).GetAt(0) as INDKStringMap).GetElement(AlertsDefs.KEY_TYPE_ID)));
            return type;
        }
    }
}
