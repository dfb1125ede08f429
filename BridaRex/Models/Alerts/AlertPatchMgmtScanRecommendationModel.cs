/*
 * Configures the alert model for a patch-management scan recommendation. After either base Refresh
 * overload runs, UpdateLayout sets fixed visibility flags, an image ID and left alignment. It then
 * reads the first entry of ListAlerts through COMUtils.CallMethod to fill the header, body text,
 * tooltip and primary action label. Title and action text are translated, while the body text is
 * stored as read. A separate static helper fills an expanded model from the Text2 and Option2 keys
 * instead.
 */
using NdkCoreApiLib;
using System;
using System.Windows;
using BridaRex.Utils;
using BridaRex.Views.Alerts;

namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Alert Model for Patch Management Scan Recommendation
    /// </summary>
    public class AlertPatchMgmtScanRecommendationModel : AlertGenericContentSimpleTextModel
    {
        /// <summary>
        /// Refresh the Model with data
        /// </summary>
        /// <param name="data">The data source</param>
        public override void Refresh(INDKStringMap data)
        {
            base.Refresh(data);
            // Runs after base.Refresh, so any property it assigns replaces what the base refresh
            // set.
            UpdateLayout();
        }

        /// <summary>
        /// Refresh the model with new data
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            UpdateLayout();
        }

        /// <summary>
        /// Update the Model Layout
        /// </summary>
        private void UpdateLayout()
        {
            // With no Data, nothing here changes and the base values stay in place.
            if (Data != null)
            {
                CircleTextVisible = false;
                CircleImageVisible = true;
                CircleImageID = "5059";
                EnabledActions = true;
                PrimaryActionVisible = true;
                SecondaryActionVisible = false;
                ContentTextAlignment = TextAlignment.Left;
                CloseActionVisible = true;
                LinkVisible = false;

                // The layout flags above are applied even when ListAlerts is null; only the text
                // fields depend on it.
                if (ListAlerts != null)
                {
                    FirstTextContentFontSize = Convert.ToInt32(Application.Current.Resources["FontSizeAlertsContentHigh"]);
                    SecondTextContentFontSize = Convert.ToInt32(Application.Current.Resources["FontSizeAlertsContentNormal"]);

                    // Get first Alert Data Source
                    INDKStringMap alertData = null;
                    // Only the entry at index 0 is read. A failed call or an element that is not
                    // an INDKStringMap leaves alertData null, so the text fields keep their
                    // previous values.
                    int hr = COMUtils.CallMethod(() => { alertData = ListAlerts.GetAt(0) as INDKStringMap; }, false);

                    if (COMUtils.SUCCEEDED(hr) && alertData != null)
                    {
                        // The view is created on the first refresh that has alert data and is
                        // reused afterwards.
                        if (ExtendView == null)
                            ExtendView = new AlertGenericContentSimpleTextView();

                        string title = "";
                        COMUtils.CallMethod(() => { title = alertData.GetElement("TitleText") as string; }, false);
                        PrimaryHeaderText = Translator.UATranslate(title);
                        COMUtils.CallMethod(() => { FirstTextContent = alertData.GetElement("Text1") as string; }, false);
                        // Must follow the FirstTextContent assignment, because the tooltip is
                        // derived from it with the HTML tags removed.
                        FirstTextContentTooltip = StringUtils.RemoveHTMLTags(FirstTextContent);
                        string actionText = "";
                        COMUtils.CallMethod(() => { actionText = alertData.GetElement("Option1") as string; }, false);
                        PrimaryActionText = Translator.UATranslate(actionText);
                    }
                }
            }
        }

        /// <summary>
        /// Method used to Update the Expanded Model from an Alert Model
        /// </summary>
        /// <param name="model">The Model to Update</param>
        /// <param name="alertData">The Alert Data</param>
        public static void UpdateModelFromAlert(AlertGenericContentSimpleTextModel model, INDKStringMap alertData)
        {
            // Each key is read in its own CallMethod call, and neither result code is checked.
            COMUtils.CallMethod(() =>
            {
                model.PrimaryHeaderText = Translator.UATranslate(
                    alertData.GetElement("Text2") as string);
            }, false);
            COMUtils.CallMethod(() =>
            {
                model.PrimaryActionText = Translator.UATranslate(
                    alertData.GetElement("Option2") as string);
            }, false);
        }
    }
}
