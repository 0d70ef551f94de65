/*
 * Writes the visible columns of a DataGridView to a CSV file that the user picks in a save dialog.
 * The file holds a header line of column header texts, then one line per grid row with each cell's
 * formatted value. Nothing is written if the dialog is cancelled.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Obnevio.Workflow.Utilities
{
    /// <summary>
    /// Provides methods for exporting object properties to CSV.
    /// </summary>
    public static class ExportUtils
    {
        /// <summary>
        /// Exports a <see cref="DataGridView"/> rows and columns to csv
        /// </summary>
        /// <param name="dataGrid">The dataGrid whose contents are exported</param>
        /// <param name="defaultFileName">Default file name.</param>
        /// <param name="title">Title for the window</param>
        public static void ExportToCsv(this DataGridView dataGrid, string defaultFileName = null, string title = null)
        {
            // A null or empty title falls back to the shared resource string.
            if (string.IsNullOrEmpty(title))
            {
                title = CommonWorkflowStrings.Exporting_SaveFile_Title;
            }
            using (SaveFileDialog sfdFileSave = new SaveFileDialog())
            {
                sfdFileSave.Filter = CommonWorkflowSR.Files.CsvFileFilter;
                sfdFileSave.FilterIndex = 1;
                sfdFileSave.RestoreDirectory = true;
                sfdFileSave.FileName = defaultFileName;
                if (sfdFileSave.ShowDialog(dataGrid) == DialogResult.OK)
                {
                    // This StreamWriter constructor overwrites an existing file of that name
                    // rather than appending to it.
                    using (StreamWriter writer = new StreamWriter(sfdFileSave.FileName))
                    {
                        // Every field, including the last, is followed by a comma, so each line
                        // ends with a trailing comma; for example, visible headers Name and Age
                        // give "Name,Age,".
                        foreach (DataGridViewColumn column in dataGrid.Columns)
                        {
                            if (column.Visible == true)
                            {
                                //write the column names
                                writer.Write(column.HeaderText + ",");
                            }
                        }
                        //line break written
                        writer.WriteLine();
                        foreach (DataGridViewRow row in dataGrid.Rows)
                        {
                            // Columns are walked by index, and hidden ones are skipped with the
                            // same Visible test as the header loop, so each value lands under its
                            // header.
                            for (int i = 0; i < dataGrid.Columns.Count; i++)
                            {
                                if (dataGrid.Columns[i].Visible)
                                {
                                    string rowValue = row.Cells[i].FormattedValue.ToString();
                                    // Example: the value Smith, J is written inside double quotes
                                    // and followed by a comma, while 42 is written as 42 plus a
                                    // comma; only a comma triggers the quoting.
                                    if (rowValue.Contains(","))
                                    {
                                        //the comma is used to seperate fields' values
                                        //so any value containing commas should be placed in quotation marks
                                        writer.Write(string.Format("\"{0}\",", rowValue));
                                    }
                                    else
                                    {
                                        writer.Write(rowValue + ",");
                                    }
                                }
                            }
                            writer.WriteLine();
                        }
                        writer.Flush();
                    }
                }
            }
        }
    }
}
