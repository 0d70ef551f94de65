/*
 * Retrieves the version history of one repository document. It builds a map from column name to
 * values for each column flag set in the options. Versions are read from the end of the history
 * list backwards and reading stops after the requested count; each selected column gets one value
 * per version. The map feeds both GeneratePlaintextSummary and GenerateHtmlSummary, which share
 * GetColumnsValuesByLine to turn columns into rows and measure widths. A result is added to
 * results even when reading the history throws, and the error becomes a warning instead.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using Obnevio.Collections;
using Obnevio.Connection.Lfso;
using System.Linq;
using System.Net;
using System.Text;

namespace Obnevio.Workflow.Activities.Versioning.Runtime
{
    class RetrieveVersionHistoryTaskModule : ObnevioTaskModuleImpl<RetrieveVersionHistoryTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            RetrieveVersionHistoryTaskResult taskResult = new RetrieveVersionHistoryTaskResult();
            // Both formats start as empty strings, so the failure path still returns non-null
            // summary text.
            MultiFormatText summary = new MultiFormatText() {Plaintext = string.Empty, Html = string.Empty};
            using (var entry = GetEntryById(Options.Entry.Id, true))
            {
                if (entry.EntryType != LFEntryType.Document)
                {
                    // A folder id produces only a warning. Unlike a history failure, this path
                    // adds nothing to results.
                    Warnings.Add(WER.NewInvalidOperationException(WER.TaskMsg.ObjectIdRepresentsAFolder,
                        Options.Entry.FullPath));
                    return;
                }

                ILFDocument doc = (ILFDocument) entry;
                Dictionary<string, List<string>> documentVersionsByColumn =
                    new Dictionary<string, List<string>>();
                DocumentVersionColumns whichColumns = (DocumentVersionColumns) Options.Options.WhichColumnsToShow;

                // Creating every selected column up front means the map carries all chosen column
                // names, even when the history is empty or cannot be read.
                foreach (DocumentVersionColumns block in Enum.GetValues(typeof(DocumentVersionColumns)))
                {
                    if (block != DocumentVersionColumns.None)
                    {
                        if (whichColumns.HasFlag(block))
                        {
                            documentVersionsByColumn[GetColumnName(block)] = new List<string>();
                        }
                    }
                }

                try
                {
                    var history = doc.GetVersionHistory();

                    int? maxVersionsToReturn = null;
                    var versionCountString = Options.Options.NumberOfVersionsToGet;
                    int versionCount;
                    // Null or non-integer text leaves the limit unset, so every version is
                    // returned. For example, "3" stops after three versions, while "0" or "-1"
                    // return none because the check below is true at once.
                    if (versionCountString != null && int.TryParse(versionCountString,out versionCount))
                    {
                        maxVersionsToReturn = versionCount;
                    }

                    int versionCounter = 0;
                    // Walks from the last history entry back to the first.
                    for (int i = history.Count - 1; i >= 0; i--)
                    {
                        // The limit is checked before each read. With a limit of 3 and 10 entries,
                        // this reads indices 9, 8 and 7 and then stops.
                        if (maxVersionsToReturn.HasValue && versionCounter >= maxVersionsToReturn.Value)
                        {
                            break;
                        }
                        var version = history[i];

                        foreach (DocumentVersionColumns block in Enum.GetValues(typeof(DocumentVersionColumns)))
                        {
                            if (block != DocumentVersionColumns.None)
                            {
                                if (whichColumns.HasFlag(block))
                                {
                                    // Uses the same filter as the column set-up loop, so each
                                    // selected column receives exactly one value per version.
                                    AddToCategorizedListing(documentVersionsByColumn, block,
                                        GetPropertyByColumnType(version, block));
                                }
                            }
                        }

                        versionCounter++;
                    }

                    summary.Plaintext = GeneratePlaintextSummary(documentVersionsByColumn);
                    summary.Html = GenerateHtmlSummary(documentVersionsByColumn);

                    taskResult.Summary = summary;
                    taskResult.ResultsByColumn = documentVersionsByColumn;
                    results.Add(taskResult);
                }
                catch (Exception ex)
                {
                    //There was a version history error; return without throwing exception, just as warning 
                    AddWarning(ex);
                    // Any values gathered before the exception are returned with the empty
                    // summary.
                    taskResult.Summary = summary;
                    taskResult.ResultsByColumn = documentVersionsByColumn;
                    results.Add(taskResult);
                }
            }
        }

        /// <summary>
        /// Recreates a missing or null list before adding. It stores null values as empty strings,
        /// so the width and summary code always get a string.
        /// </summary>
        private void AddToCategorizedListing(Dictionary<string, List<string>> listing, DocumentVersionColumns column,
            string value)
        {
            string columnName = GetColumnName(column);

            if (!listing.ContainsKey(columnName) || listing[columnName] == null)
            {
                listing[columnName] = new List<string>();
            }

            listing[columnName].Add(value ?? string.Empty);
        }

        /// <summary>
        /// Appends the value, one separator space, and enough padding to reach the column's longest
        /// width. For example, with a width of 10 and the value "1.2", the output is "1.2" followed
        /// by 1 + 7 spaces.
        /// </summary>
        private void AddValueToTextSummaryLine(StringBuilder summary, Dictionary<string, int> longestWidthByColumn,
            string column, string value)
        {
            const char space = ' ';
            int longestWidth = longestWidthByColumn.GetValueOrDefault(column);
            var paddingWidth = Math.Max(0, longestWidth - value.Length);

            // Line breaks become "|" so that a multi-line value stays on one text row. "\r\n" and
            // "\n\r" are replaced before single characters, so each pair turns into one bar and
            // not two.
            value = value.Replace("\r\n", "|");
            value = value.Replace("\n\r", "|");
            value = value.Replace("\r", "|");
            value = value.Replace("\n", "|");

            summary.Append($"{value} ");
            summary.Append(space, paddingWidth);
        }

        private string GenerateHtmlSummary(Dictionary<string, List<string>> documentVersionsByColumn)
        {
            // If no columns were selected, there is nothing to render.
            if (documentVersionsByColumn.Keys.Count == 0)
            {
                return string.Empty;
            }

            Dictionary<string, int> longestWidthByColumn;
            var columnsValuesByLine = GetColumnsValuesByLine(documentVersionsByColumn, out longestWidthByColumn);

            // If there are no versions, there are no rows, so an empty string is returned instead
            // of a table with only a header row.
            if (columnsValuesByLine.Count == 0)
            {
                return string.Empty;
            }

            var summary = new StringBuilder();
            summary.Append("<table>");
            summary.Append("<tr>");
            foreach (var key in documentVersionsByColumn.Keys)
            {
                // The header cells follow the dictionary's key order, and each data row below
                // iterates the keys the same way.
                summary.Append($"<th style=\"padding: 8px; color: #669;\">{key}</th>");
            }

            summary.Append("</tr>");

            int index = 0;

            // populate values by line in html
            foreach (var line in columnsValuesByLine)
            {
                // start holistic row
                summary.Append(
                    $"<tr {(index % 2 == 0 ? "style = \"background: #e8edff;\"" : string.Empty)}>");
                foreach (var key in documentVersionsByColumn.Keys)
                {
                    // Values are HTML-encoded, so characters such as "<" in a comment are shown
                    // literally. A cell missing from the row dictionary renders empty.
                    var value = WebUtility.HtmlEncode(line.GetValueOrDefault(key) ?? string.Empty);
                    // start column value
                    summary.Append($"<td align=\"center\" valign=\"center\">{value}</td>");
                    // end column value
                }

                // end holistic row
                summary.Append("</tr>");
                // The row counter drives alternating shading: rows 0, 2, 4 and so on get the
                // background style.
                index++;
            }

            summary.Append("</table>");

            return summary.ToString();
        }

        private string GeneratePlaintextSummary(Dictionary<string, List<string>> documentVersionsByColumn)
        {
            if (documentVersionsByColumn.Keys.Count == 0)
            {
                return string.Empty;
            }

            Dictionary<string, int> longestWidthByColumn;
            var columnsValuesByLine = GetColumnsValuesByLine(documentVersionsByColumn, out longestWidthByColumn);

            if (columnsValuesByLine.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder summary = new StringBuilder();

            #region Generate header

            foreach (var key in documentVersionsByColumn.Keys)
            {
                // The header row passes each column name as its own value, so it is padded exactly
                // like the data below it.
                AddValueToTextSummaryLine(summary, longestWidthByColumn, key, key);
            }

            summary.AppendLine();

            #endregion

            #region Generate values by line

            // populate values by line in summary
            foreach (var line in columnsValuesByLine)
            {
                foreach (var key in documentVersionsByColumn.Keys)
                {
                    AddValueToTextSummaryLine(summary, longestWidthByColumn, key, line.GetValueOrDefault(key));
                }

                // append end of data line
                summary.AppendLine();
            }

            #endregion

            return summary.ToString();
        }

        List<Dictionary<string, string>> GetColumnsValuesByLine(
            Dictionary<string, List<string>> documentVersionsByColumn, out Dictionary<string, int> longestWidthByColumn)
        {
            List<Dictionary<string, string>> columnsValuesByLine = new List<Dictionary<string, string>>();

            // The row count comes from the first column's list. For an empty map, FirstOrDefault
            // yields a null Value and therefore 0 rows. A column with fewer entries leaves its
            // cell out of later rows, and entries past the first column's count are not shown.
            int lineCount = (documentVersionsByColumn.FirstOrDefault().Value ?? new List<string>()).Count;
            longestWidthByColumn = new Dictionary<string, int>();
            for (int i = 0; i < lineCount; i++)
            {
                Dictionary<string, string> columnValues = new Dictionary<string, string>();

                foreach (var key in documentVersionsByColumn.Keys)
                {
                    // Widths start at the header's length, so the header always fits. Because this
                    // happens inside the row loop, zero rows leaves the width map empty, and both
                    // callers return before they use it.
                    if (!longestWidthByColumn.ContainsKey(key))
                    {
                        longestWidthByColumn[key] = key.Length;
                    }

                    if (documentVersionsByColumn[key].Count > i)
                    {
                        var value = documentVersionsByColumn[key][i];
                        columnValues[key] = value;

                        // set the max value by column
                        if (longestWidthByColumn[key] < value.Length)
                        {
                            // For example, a "Version" column (7 characters) holding "1" and "12"
                            // stays at width 7, while a 20-character comment raises its column to
                            // 20.
                            longestWidthByColumn[key] = value.Length;
                        }
                    }
                }

                columnsValuesByLine.Add(columnValues);
            }

            return columnsValuesByLine;
        }

        private string GetColumnName(DocumentVersionColumns column)
        {
            // Uses the name from the enum value's UnlocalizedTokenInfoAttribute when it is present
            // and non-empty; otherwise it uses the enum member name.
            var tokenInfo = AttributeHelper.GetEnumValueAttribute<UnlocalizedTokenInfoAttribute>(column);
            return tokenInfo != null && !string.IsNullOrEmpty(tokenInfo.Name) ? tokenInfo.Name : column.ToString();
        }

        private string GetPropertyByColumnType(LFDocumentVersion documentVersion, DocumentVersionColumns column)
        {
            switch (column)
            {
                case DocumentVersionColumns.Version:
                    return documentVersion.Version.ToString();
                case DocumentVersionColumns.CreatedBy:
                    return documentVersion.Creator;
                case DocumentVersionColumns.CreationDate:
                    // Combines the date and the time using the current culture's short formats.
                    return
                        $"{documentVersion.CreateDate.ToShortDateString()} {documentVersion.CreateDate.ToShortTimeString()}";
                case DocumentVersionColumns.Comments:
                    return documentVersion.Comment;
                case DocumentVersionColumns.Labels:
                    // Joined with ";", the same separator VersionControlTaskModule splits labels
                    // on.
                    return string.Join(";", documentVersion.Labels);
                case DocumentVersionColumns.Changes:
                    return GetChangesAsString(documentVersion);
                case DocumentVersionColumns.Signatures:
                    return string.Join(";", documentVersion.SignerSubjects);
                // A flag that has no case here produces an empty cell instead of an error.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Adds each kind of change at most once, in a fixed order, by testing flags or nonzero
        /// counts. For example, 2 fields added and 1 page deleted gives the field text followed by
        /// the pages text.
        /// </summary>
        private string GetChangesAsString(LFDocumentVersion documentVersion)
        {
            List<string> changes = new List<string>();
            if (documentVersion.ChangeReport.AlternateEdocsChanged)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_AlternateEdocsChanged);
            }

            if (documentVersion.ChangeReport.EdocChanged)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_EdocChanged);
            }

            if (documentVersion.ChangeReport.AnnotationAddedCount > 0
                || documentVersion.ChangeReport.AnnotationChangedCount > 0
                || documentVersion.ChangeReport.AnnotationDeletedCount > 0)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_AnnotationsModified);
            }

            if (documentVersion.ChangeReport.FieldAddedCount > 0
                || documentVersion.ChangeReport.FieldChangedCount > 0
                || documentVersion.ChangeReport.FieldDeletedCount > 0)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_FieldModified);
            }

            if (documentVersion.ChangeReport.ImagePageChangedCount > 0)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_ImagePageModified);
            }

            if (documentVersion.ChangeReport.PagesAdded > 0 || documentVersion.ChangeReport.PagesDeleted > 0)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_PagesModified);
            }

            if (documentVersion.ChangeReport.TextPageChangedCount > 0)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_TextPageModified);
            }

            if (documentVersion.ChangeReport.TemplateChanged)
            {
                changes.Add(Resources.RetrieveVersionHistory_Changes_TemplateModified);
            }

            // With no changes, this returns an empty string.
            return string.Join(";", changes.ToArray());
        }
    }
}
