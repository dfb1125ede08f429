/*
 * Collects a report as column names plus rows of string cells, and writes it to a file as aligned
 * text or as comma-separated lines. Callers fill ColumnsNames and Rows through the returned lists,
 * set SaveType, then call saveToFile. saveToFile opens the file and hands the writer to the
 * matching formatter. Column widths are recomputed from the current contents on every save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace BridaRex.Utils
{
    class SaveReports
    {

        public enum SaveFormat
        {
            TXT,
            CSV
        }


        /// <summary>
        /// The lists are exposed directly, so callers add names and rows in place; the class keeps
        /// no copy.
        /// </summary>
        List<string> columns = new List<string>();
        public List<string> ColumnsNames { get { return columns; } }

        List<List<string>> rows = new List<List<string>>();
        public List<List<string>> Rows { get { return rows; } }

        public SaveFormat SaveType = SaveFormat.TXT;

        /// <summary>
        /// The width is the longest text at this index across the header and all rows; rows shorter
        /// than the index are skipped. For header "Size" with cells "12" and "1024", the width is
        /// 4.
        /// </summary>
        private int getMaxColumWidth(int columnIndex)
        {
            int maxWidth = 0;

            if (ColumnsNames.Count > columnIndex)
                maxWidth = Math.Max(maxWidth, ColumnsNames[columnIndex].Length);

            foreach (List<string> row in rows)
            {
                if (row.Count > columnIndex)
                    maxWidth = Math.Max(maxWidth, row[columnIndex].Length);
            }

            return maxWidth;
        }

        /// <summary>
        /// Sums widths over the header columns only, so cells beyond the last header are not
        /// counted.
        /// </summary>
        private int getMaxLineWith()
        {
            int maxLenght = 0;

            for (int columnIndex = 0; columnIndex < ColumnsNames.Count; columnIndex++)
            {
                maxLenght += getMaxColumWidth(columnIndex);
            }

            return maxLenght;
        }



        public void saveToFile(String path)
        {
            try
            {
                // Overwrites any existing file and writes UTF-16 text.
                StreamWriter file = new StreamWriter(path, false, Encoding.Unicode);

                switch (SaveType)
                {
                    case SaveFormat.TXT:
                        saveAsTxt(file);
                        break;

                    case SaveFormat.CSV:
                        saveAsCsv(file);
                        break;

                }

                file.Close();
                   
            }
            catch (Exception e)
            {
                // Any failure, from opening the file to writing it, is logged and swallowed, so
                // callers get no signal.
                Logger.GetLogger().TraceMessage(LogConstants.GENERIC_AREA, Logger.LogLevel.Error, "Error saving report: " + e.ToString());
            }

           
        }

        private void saveAsTxt(StreamWriter file)
        {
            StringBuilder currentLine = new StringBuilder();


            //Save columns
            for (int columnIndex = 0; columnIndex < ColumnsNames.Count; columnIndex++)
            {
                int maxWidth = getMaxColumWidth(columnIndex);

                string columnName = columns[columnIndex];
                // Each cell is padded to its column width plus one space. For example, headers
                // "Name" and "Size" over the row "a.txt", "12" give widths 5 and 4, producing the
                // lines "Name  Size " and "a.txt 12   ".
                columnName = columnName.PadRight(maxWidth + 1, ' ');
                currentLine.Append(columnName);
            }

            currentLine.AppendLine();
            String headerSeparator = String.Empty;
            // The dash count is the total width plus the column count plus 1. In the example that
            // is 5 + 4 + 2 + 1 = 12 dashes, one more than the 11-character header line.
            headerSeparator = headerSeparator.PadLeft(getMaxLineWith() + ColumnsNames.Count + 1, '-');
            currentLine.Append(headerSeparator);

            currentLine.AppendLine();


            //Save rows
            for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
            {
                List<string> row = Rows[rowIndex];

                // Uses the row's own cell count, so a short row ends early. A long row prints
                // extra cells padded to widths measured from the rows alone.
                for (int columnIndex = 0; columnIndex < row.Count; columnIndex++)
                {
                    int maxWidth = getMaxColumWidth(columnIndex);

                    string rowValue = row[columnIndex];
                    rowValue = rowValue.PadRight(maxWidth + 1, ' ');
                    currentLine.Append(rowValue);
                }

                currentLine.AppendLine();
            }

            file.Write(currentLine);
        }

        private void saveAsCsv(StreamWriter file)
        {
            StringBuilder currentLine = new StringBuilder();

            // Only rows are written: column names do not appear in CSV output, and each cell is
            // written as it stands.
            foreach (List<string> row in rows)
            {
                foreach (string columnValue in row)
                {
                    currentLine.Append(columnValue);
                    currentLine.Append(',');
                }
                // Drops the trailing comma; an empty row becomes a blank line.
                if (row.Count > 0)
                    currentLine.Remove(currentLine.Length - 1, 1);
                currentLine.AppendLine();
            }



            file.Write(currentLine);
        }



    }
}
