/*
 * Produces a summary for a for-each-file source only when that source comes from a token value. A
 * folder collection gets a one-line format holding the token. A Windows directory gets a recursive
 * or flat format plus an optional filter bullet. Every other case yields an empty string.
 */
using Obnevio.Workflow.Activities.ForEach;
using static Obnevio.Workflow.Summaries;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public class ForEachFileSummaryAttribute : Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute
    {
        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            ForEachFileOptions forEachFileOptions = context.Value as ForEachFileOptions;
            if (forEachFileOptions == null || !forEachFileOptions.FromTokenValue)
            {
                return string.Empty;
            }
            if (forEachFileOptions.TokenObjectType == ForEachFileObjectType.FolderCollection)
            {
                return string.Format(ForEachFile_FolderCollection, forEachFileOptions.TokenValue);
            }
            if (forEachFileOptions.TokenObjectType != ForEachFileObjectType.WindowsDirectory)
            {
                return string.Empty;
            }
            System.Text.StringBuilder summary = new System.Text.StringBuilder();
            if (forEachFileOptions.Flags.HasFlag(ForEachFileFlags.IncludeSubFolders))
            {
                summary.AppendFormat(ForEachFile_DirectoryRecursive, forEachFileOptions.TokenValue);
            }
            else
            {
                summary.AppendFormat(ForEachFile_Directory, forEachFileOptions.TokenValue);
            }
            // The filter line appears only when filtering is switched on and the filter text is
            // not blank, so an enabled but empty filter adds nothing.
            if (forEachFileOptions.ApplyFilter && !string.IsNullOrWhiteSpace(forEachFileOptions.Filter))
            {
                summary.AppendBulletLine(ForEachFile_Filter, forEachFileOptions.Filter);
            }
            return summary.ToString();
        }
    }
}
