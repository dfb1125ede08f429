/*
 * Computes panel grid sizes and loads panel names for the home screen. Setting the full height or
 * width derives the one-cell and two-cell sizes as a third and two thirds of it, truncated to
 * whole units. Refresh rebuilds PanelList from a comma-separated file whose path comes from
 * ProductPaths. InitializeEx runs Refresh after base initialization, so the list is filled when
 * the model starts.
 */
using BridaRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BridaRex.Models
{
    public class HomePanelsModel : ModelBase
    {
        /// <summary>
        /// Derived sizes start at zero, and PanelHeightFull treats zero as not yet set.
        /// </summary>
        private double panelHeightOneCell = 0;
        private double panelHeightTwoCell = 0;
        private double panelHeightFull = 0;

        private double panelWidthOneCell = 0;
        private double panelWidthTwoCell = 0;
        private double panelWidthFull = 0;

        private FastObservableCollection<String> panelList = new FastObservableCollection<string>();

        public HomePanelsModel()
        {
        }

        public override void InitializeEx()
        {
            // Base initialization runs first, then Refresh loads the panel names.
            base.InitializeEx();
            Refresh();
        }

        public double PanelHeightOneCell
        {
            get
            {
                return panelHeightOneCell;
            }
            set
            {
                Set(() => this.PanelHeightOneCell, ref panelHeightOneCell, value);
            }
        }

        public double PanelHeightTwoCell
        {
            get
            {
                return panelHeightTwoCell;
            }
            set
            {
                Set(() => this.PanelHeightTwoCell, ref panelHeightTwoCell, value);
            }
        }

        public double PanelHeightFull
        {
            get
            {
                return panelHeightFull;
            }
            set
            {
                // Only the first nonzero height is accepted and later sets are ignored, while
                // assigning zero leaves the field open. A negative value would be stored and lock
                // the field without deriving cell heights.
                if (panelHeightFull == 0)
                {
                    Set(() => this.PanelHeightFull, ref panelHeightFull, value);

                    if (value > 0)
                    {
                        // Example: 700 gives Truncate(233.33) = 233, so one cell is 233 and two
                        // cells are 466. Three cells can fall short of the full size by the
                        // truncated remainder.
                        double estimated = Math.Truncate(value / 3);
                        this.PanelHeightOneCell = estimated;
                        this.PanelHeightTwoCell = estimated * 2;
                    }
                }
            }
        }

        public double PanelWidthOneCell
        {
            get
            {
                return panelWidthOneCell;
            }
            set
            {
                Set(() => this.PanelWidthOneCell, ref panelWidthOneCell, value);
            }
        }

        public double PanelWidthTwoCell
        {
            get
            {
                return panelWidthTwoCell;
            }
            set
            {
                Set(() => this.PanelWidthTwoCell, ref panelWidthTwoCell, value);
            }
        }

        public double PanelWidthFull
        {
            get
            {
                return panelWidthFull;
            }
            set
            {
                // Unlike the height, the width is re-derived on every change; for example, 1000
                // gives cells of 333 and 666.
                if (value!=panelWidthFull)
                {
                    Set(() => this.PanelWidthFull, ref panelWidthFull, value);

                    if (value > 0)
                    {
                        double estimated = Math.Truncate(value / 3);
                        this.PanelWidthOneCell = estimated;
                        this.PanelWidthTwoCell = estimated * 2;
                    }
                }
            }
        }

        public FastObservableCollection<string> PanelList
        {
            get
            {
                return panelList;
            }
            set
            {
                Set(() => this.PanelList, ref panelList, value);
            }
        }

        public override void Refresh()
        {
            // Clearing first means a failed read leaves the list empty rather than stale.
            if (this.PanelList.Count > 0)
            {
                this.PanelList.Clear();
            }

            string fileSource = ProductPaths.getPanelsPath();
            // An empty path skips loading entirely.
            if (fileSource.Length > 0)
            {
                // Any exception from reading the file is caught and ignored, so a missing or
                // unreadable file also leaves the list empty.
                try
                {
                    String textContent = File.ReadAllText(fileSource);

                    if (textContent.Length > 0)
                    {
                        // Empty entries are kept, so "a,,b" or a trailing comma puts empty strings
                        // in the list.
                        List<string> list = textContent.Split(',').ToList<string>();

                        for (int i = 0; i < list.Count; i++)
                        {
                            list[i] = list[i].Trim();
                        }

                        if (list != null && list.Count > 0)
                        {
                            this.PanelList.AddItems(list);
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

    }
}
