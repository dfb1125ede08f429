/*
 * Builds a report from header names and rows of string cells, which callers fill through
 * ColumnsNames and Rows, and writes it to a UTF-16 file. saveToFile picks text or CSV by SaveType,
 * which starts as TXT because that is the first enum value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace BridaRex.Utils
{
    class SaveReports
    {
		private List<String> columns = new List<string>();
		private List<List<String>> rows = new List<List<String>>();

        public enum SaveFormat
        {
            TXT,
            CSV
        }

        public SaveFormat SaveType;

        public List<String> ColumnsNames
        {
            get { return columns; }
        }

        public List<List<String>> Rows
        {
            get { return rows; }
        }

		/// <summary>
		/// Widest entry at columnIndex across the header and all rows; rows too short for that
		/// index are skipped.
		/// </summary>
		private int getMaxColumWidth(int columnIndex)
		{
			int maxWidth = 0;

			if (ColumnsNames.Count > columnIndex)
			{
				maxWidth = Math.Max(maxWidth, ColumnsNames[columnIndex].Length);
			}

			foreach (List<String> rowValues in rows)
			{
				if (rowValues.Count > columnIndex)
				{
					maxWidth = Math.Max(maxWidth, rowValues[columnIndex].Length);
				}
			}

			return maxWidth;
		}

		/// <summary>
		/// Sums the widths of the header's columns only, so cells past the header count don't
		/// lengthen the separator.
		/// </summary>
		private int getMaxLineWith()
		{
			int maxWidth = 0;

			for (int i = 0; i < ColumnsNames.Count; ++i)
			{
				maxWidth += getMaxColumWidth(i);
			}

			return maxWidth;
		}

		public void saveToFile(String path)
		{
			try
			{
				// Passing false overwrites any existing file. Any failure is logged and swallowed,
				// so callers get no error.
				StreamWriter file = new StreamWriter(path, false, Encoding.Unicode);

				switch (this.SaveType)
				{
					case SaveFormat.TXT:
						saveAsTxt(file);
						break;
					case SaveFormat.CSV:
						saveAsCsv(file);
						break;
					default:
						break;
				}

				file.Close();
			}
			catch (Exception e)
			{
				Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Error, "Error saving report: " + e.ToString());
				return;
			}
		}

		private void saveAsTxt(StreamWriter file)
		{
			StringBuilder line = new StringBuilder();

			for (int i = 0; i < ColumnsNames.Count; ++i)
			{
				int fillWith = getMaxColumWidth(i);

				String value = columns[i];
				// Each cell is padded to its column width plus one. For header "Id","Name" and row
				// "1","Alice" the widths are 2 and 5, giving "Id " and "Name  ".
				value = value.PadRight(fillWith + 1, ' ');
				line.Append(value);
			}

			line.AppendLine();

			String lineSeparator = String.Empty;
			// The separator length is the sum of widths plus one per column plus 1; for that
			// example 7 + 2 + 1 = 10 dashes.
			lineSeparator = lineSeparator.PadLeft(getMaxLineWith() + ColumnsNames.Count + 1, '-');

			line.Append(lineSeparator);
			line.AppendLine();

			for (int i = 0; i < Rows.Count; ++i)
			{
				List<String> rowValues = rows[i];

				for (int j = 0; j < rowValues.Count; ++j)
				{
					int fillWith = getMaxColumWidth(j);
					String value = rowValues[j];
					value = value.PadRight(fillWith + 1, ' ');
					line.Append(value);
				}

				line.AppendLine();
			}

			file.Write(line);
		}

		private void saveAsCsv(StreamWriter file)
		{
			StringBuilder line = new StringBuilder();

			// CSV output holds only the rows, with no header, and writes each value as-is with no
			// quoting.
			foreach (List<String> rowValues in rows)
			{
				foreach (String value in rowValues)
				{
					line.Append(value);
					line.Append(',');
				}

				// Drops the trailing comma; an empty row has none.
				if (rowValues.Count > 0)
					line.Remove(line.Length - 1, 1);
				line.AppendLine();
			}

			file.Write(line);
		}
	}
}
