/*
 * Builds the display data for a dialog that offers two kinds of update search: an in-depth search
 * and a search for critical updates only. InitializeEx calls Refresh, which fills two ScanTypeData
 * objects with an image id, a title, a description and, for the critical search, a recommended
 * flag. Each property setter passes its backing field to the inherited Set helper.
 */
using BridaRex.Utils;

namespace BridaRex.Models.Dialogs
{
    /// ----------------------------------------------------------
    public class DialogPatchManagementScanSelectorModel : ModelBase
    {
        /// ------------------------------------------------------
        public override void InitializeEx()
        {
            // Initialization only delegates to Refresh, so calling Refresh again later rewrites
            // the same values.
            Refresh();
        }
        /// ------------------------------------------------------
        public override void Refresh()
        {
            {
                // Refresh edits the existing FullScanData and FastScanData objects in place, so
                // their own setters are not called; only the inner property setters run.
                FullScanData.ImageId = 5050;
                FullScanData.Title = Utils.Translator.UANoTranslate("En profundidad");
                FullScanData.Description = Utils.Translator.UANoTranslate("Búsqueda de actualizaciones en profundidad");
            }

            {
                FastScanData.ImageId = 5046;
                // Only the critical option is marked as recommended; the in-depth option keeps the
                // false default from its field.
                FastScanData.IsRecommend = true;
                FastScanData.Title = Utils.Translator.UANoTranslate("Críticas");
                FastScanData.Description = Utils.Translator.UANoTranslate("Búsqueda de actualizaciones críticas");
            }
        }
        /// ------------------------------------------------------
        public class ScanTypeData : ModelBase
        {
            private int imageId;
            private bool isRecommend = false;
            private string title;
            private string description;
            /// --------------------------------------------------
            public int ImageId
            {
                get { return imageId; }
                set { Set(() => ImageId, ref imageId, value); }
            }
            public bool IsRecommend
            {
                get { return isRecommend; }
                set { Set(() => IsRecommend, ref isRecommend, value); }
            }
            public string Title
            {
                get { return title; }
                set { Set(() => Title, ref title, value); }
            }
            public string Description
            {
                get { return description; }
                set { Set(() => Description, ref description, value); }
            }
        }

        /// ------------------------------------------------------
        public ScanTypeData FullScanData
        {
            get { return fullScanData; }
            set { Set(() => FullScanData, ref fullScanData, value); }
        }
        public ScanTypeData FastScanData
        {
            get { return fastScanData; }
            set { Set(() => FastScanData, ref fastScanData, value); }
        }
        /// ------------------------------------------------------
        public enum SCAN_TYPE
        {
            /// <summary>
            /// The explicit numbers keep each member's integer value fixed even if the members are
            /// reordered.
            /// </summary>
            FULL = 0,
            CRITICAL = 1,
        }
        /// ------------------------------------------------------
        private ScanTypeData fullScanData = new ScanTypeData();
        /// <summary>
        /// Both objects are created with the model, so Refresh can write into them without a null
        /// check.
        /// </summary>
        private ScanTypeData fastScanData = new ScanTypeData();
    }
}
