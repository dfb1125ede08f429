/*
 * Refreshes a grid-style alert by reading the first entry of ListAlerts and copying its fields
 * onto the model's header, icon, action and grid properties. Both Refresh overloads call the base
 * refresh and then UpdateLayout. UpdateLayout first resets the visuals to fixed defaults and then
 * overwrites them from the entry. Each read goes through COMUtils.CallMethod, and the returned
 * code is checked with SUCCEEDED or FAILED wherever the code branches on it. The grid gets rows
 * for file name, folder, publisher and launching source, plus a date row when one is available.
 */
using NdkCoreApiLib;
using BridaRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace BridaRex.Models.Alerts
{
    public class AlertZeroTrustModel : AlertPCOPGridFormatModel
    {
        public override void Refresh(INDKStringMap data)
        {
            // The base refresh runs first so that UpdateLayout works on the state left by the base
            // refresh.
            base.Refresh(data);
            UpdateLayout();
        }

        public override void Refresh()
        {
            base.Refresh();
            UpdateLayout();
        }

        /// <summary>
        /// Does nothing when Data is null. When ListAlerts is null, only the defaults in the first
        /// block are applied.
        /// </summary>
        private void UpdateLayout()
        {
            if (Data != null)
            {
                // These defaults show an image circle and hide every action; later steps switch
                // actions back on only when option text exists.
                CircleTextVisible = false;
                CircleImageVisible = true;

                // This is only a fallback icon, replaced below when MainIconID is read.
                CircleImageID = "3173"; // VaultIcon
                EnabledActions = false;
                PrimaryActionVisible = false;
                SecondaryActionVisible = false;

                // visual configuration for this model
                CriticalMode = false;
                SecondaryHeaderTextVisible = false;
                ArrowsCollapsed = true;

                if (ListAlerts != null)
                {
                    INDKStringMap alertData = null;
                    // Only element 0 is read. CurrentIndex is set to one above Index whether or
                    // not that read succeeds.
                    int e = COMUtils.CallMethod(() => alertData = ListAlerts.GetAt(0) as INDKStringMap);
                    CurrentIndex = Index + 1;

                    if (COMUtils.SUCCEEDED(e) && alertData != null)
                    {
                        // The view is created once and reused on later refreshes.
                        if (ExtendView == null)
                            ExtendView = new BridaRex.Views.Alerts.AlertPCOPGridFormatView();

                        COMUtils.CallMethod(() => PrimaryHeaderText = alertData.GetElement("TitleText") as string);
                        COMUtils.CallMethod(() => CircleImageID = Convert.ToString(alertData.GetElement("MainIconID")));

                        COMUtils.CallMethod(() => TextHeader = alertData.GetElement("Text1") as string);
                        COMUtils.CallMethod(() => TextFooter = alertData.GetElement("Text7") as string);

                        COMUtils.CallMethod(() => PrimaryActionText = alertData.GetElement("Option1") as string);
                        COMUtils.CallMethod(() => SecondaryActionText = alertData.GetElement("Option2") as string);

                        List<GridInfo> infoList = new List<GridInfo>();

                        GridInfo filename = new GridInfo();
                        GridInfo location = new GridInfo();
                        GridInfo publisher = new GridInfo();
                        GridInfo locationSource = new GridInfo();

                        COMUtils.CallMethod(() => filename.FieldName = alertData.GetElement("Text2") as string);
                        COMUtils.CallMethod(() => location.FieldName = alertData.GetElement("Text3") as string);
                        COMUtils.CallMethod(() => publisher.FieldName = alertData.GetElement("Text4") as string);
                        COMUtils.CallMethod(() => locationSource.FieldName = alertData.GetElement("Text5") as string);

                        // Visibility follows non-blank option text. For example, Option1 "Allow"
                        // with an empty Option2 shows only the primary action, so EnabledActions
                        // and IsAskAlert become true and the close action is hidden.
                        if (!String.IsNullOrWhiteSpace(PrimaryActionText))
                            PrimaryActionVisible = true;

                        if (!String.IsNullOrWhiteSpace(SecondaryActionText))
                            SecondaryActionVisible = true;

                        EnabledActions = PrimaryActionVisible || SecondaryActionVisible;
                        IsAskAlert = EnabledActions;
                        CloseActionVisible = !IsAskAlert;

                        string path = "";
                        COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string);

                        // this is a case were we need to the hack to check on the path 
                        try
                        {
                            // Splits the full path into folder and file name. For example,
                            // C:\Apps\tool.exe gives C:\Apps and tool.exe. If either call throws,
                            // the empty catch leaves these values unset and the location is not
                            // marked linkable.
                            location.FieldValue = System.IO.Path.GetDirectoryName(path);
                            filename.FieldValue = System.IO.Path.GetFileName(path);
                            location.IsLinkable = true;
                        }
                        catch { }

                        COMUtils.CallMethod(() => publisher.FieldValue = alertData.GetElement("Publisher") as string);

                        // ExecutedBy is read only when reading ParentProcessPath reports failure.
                        if (COMUtils.FAILED(COMUtils.CallMethod(() => locationSource.FieldValue = alertData.GetElement("ParentProcessPath") as string)))
                        {
                            COMUtils.CallMethod(() => locationSource.FieldValue = alertData.GetElement("ExecutedBy") as string);
                        }
                        
                        // The row order is fixed: file name, location, publisher, source, then the
                        // optional date.
                        infoList.Add(filename);

                        infoList.Add(location);
                        infoList.Add(publisher);
                        infoList.Add(locationSource);

                        // date obtained using the formating coming from the API
                        uint dateCreation = 0;
                        string dateField = null;
                        COMUtils.CallMethod(() => dateField = alertData.GetElement("Text6") as string);
                        // The date row is added only when its label text is non-empty and
                        // CreationUnixTime is read and converted successfully.
                        if (!String.IsNullOrEmpty(dateField) &&
                            COMUtils.SUCCEEDED(COMUtils.CallMethod(() => dateCreation = Convert.ToUInt32(alertData.GetElement("CreationUnixTime")))))
                        {
                            GridInfo date = new GridInfo();
                            date.FieldName = dateField;
                            // CreationUnixTime is seconds since the Unix epoch in UTC; for example
                            // 86400 gives 2 January 1970 00:00 UTC. The value is converted to local
                            // time before formatting.
                            DateTime dt1 = new DateTime(1970, 01, 01, 0, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(dateCreation).ToLocalTime();
                            date.FieldValue = dt1.ToShortDateString() + " " + dt1.ToShortTimeString();
                            infoList.Add(date);
                        }
                        // The grid is updated even when the date row was skipped.
                        ListGrid.SetItems(infoList, true);
                    }
                }
            }
        }

    }
}
