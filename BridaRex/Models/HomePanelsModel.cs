/*
 * Holds the home screen's panel names and the cell sizes for a grid that is three cells wide and
 * three cells high. Setting a full width or height derives the one-cell and two-cell sizes as one
 * third and two thirds of it, truncated to whole units. InitializeEx runs the base setup and then
 * Refresh, which reloads the names from a comma-separated file at the path ProductPaths supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using BridaRex.Utils;
using System.IO;

namespace BridaRex.Models
{
    public class HomePanelsModel : ModelBase
    {
        double panelHeightOneCell = 0;
        double panelHeightTwoCell = 0;
        double panelHeightFull = 0;
        double panelWidthOneCell = 0;
        double panelWidthTwoCell = 0;
        double panelWidthFull = 0;

        FastObservableCollection<String> panelList = new FastObservableCollection<String>();

        #region Constructors

        public HomePanelsModel()
        { 
        }
        public override void InitializeEx()
        {
            base.InitializeEx();

            Refresh();
        }

        #endregion

        #region Properteis
        public Double PanelHeightOneCell
        {
            get
            {
                return panelHeightOneCell;
            }
            set
            {
                Set(() => PanelHeightOneCell, ref panelHeightOneCell, value);
            }
        }

        public Double PanelHeightTwoCell
        {
            get
            {
                return panelHeightTwoCell;
            }
            set
            {
                Set(() => PanelHeightTwoCell, ref panelHeightTwoCell, value);
            }
        }

        public Double PanelHeightFull
        {
            get
            {
                return panelHeightFull;
            }
            set
            {
                // Only the first nonzero assignment takes effect: once panelHeightFull is nonzero,
                // every later set is ignored.
                if (panelHeightFull == 0)
                {
                    Set(() => PanelHeightFull, ref panelHeightFull, value);
                    // Zero or negative values are stored but leave the cell heights unchanged.
                    if (value > 0)
                    {
                        // For 700 this gives 233 for one cell and 466 for two, leaving a remainder
                        // of 1 that no cell uses.
                        Double fullPanel = Math.Truncate(value/3);
                        PanelHeightOneCell = fullPanel;
                        PanelHeightTwoCell = 2 * fullPanel;
                    }
                }
            }
        }

        public Double PanelWidthOneCell
        {
            get
            {
                return panelWidthOneCell;
            }
            set
            {
                Set(() => PanelWidthOneCell, ref panelWidthOneCell, value);
            }
        }

        public Double PanelWidthTwoCell
        {
            get
            {
                return panelWidthTwoCell;
            }
            set
            {
                Set(() => PanelWidthTwoCell, ref panelWidthTwoCell, value);
            }
        }

        public Double PanelWidthFull
        {
            get
            {
                return panelWidthFull;
            }
            set
            {
                // Unlike the height, the width is recomputed on every new value, so the cell
                // widths follow resizing.
                if (value != panelWidthFull)
                {
                    Set(() => PanelWidthFull, ref panelWidthFull, value);
                    if (value > 0)
                    {
                        Double fullPanel = Math.Truncate(value / 3);
                        PanelWidthOneCell = fullPanel;
                        PanelWidthTwoCell = 2 * fullPanel;
                    }
                }
            }
        }

        public FastObservableCollection<String> PanelList
        {
            get { return panelList; }
            set
            {
                Set(() => PanelList, ref panelList, value);
            }
        }
        #endregion

        #region Public
        public override void Refresh()
        {
            // Clearing first means a failed read below leaves the list empty rather than stale.
            if (PanelList.Count > 0)
                PanelList.Clear();

            string panelsCfg = ProductPaths.getPanelsPath(null);
            // An empty path skips reading and leaves the list empty.
            if (panelsCfg.Length > 0)
            {
                // Any exception from reading the file or adding the names is swallowed, so a
                // missing or unreadable file results in an empty list.
                try
                {
                    string panels = File.ReadAllText(panelsCfg);
                    if (panels.Length > 0)
                    {
                        // This local list shadows the field, while PanelList still refers to the
                        // bound collection. Entries are trimmed, so "A, B" yields "A" and "B", and
                        // empty entries such as those from "A,,B" are kept as empty strings.
                        List<string> panelList = panels.Split(',').ToList();
                        for (int i = 0; i < panelList.Count; i++)
                            panelList[i] = panelList[i].Trim();

                        if (panelList != null && panelList.Count > 0) PanelList.AddItems(panelList);
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion
    }
}
