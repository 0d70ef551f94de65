/*
 * Builds the display summary for a lookup activity's folder options, and returns an empty string
 * when the summarized value is not a LookupTrusteeProxyFolderOptions. Mapping text comes first and
 * custom folder text second; either, both or neither may appear.
 */
using System.Text;
using Obnevio.Workflow.ComponentModel;

#pragma warning disable 1591
namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// Generates the summary text for the folder options of a lookup activity.
    /// </summary>
    public class FolderOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Override of the summary
        /// </summary>
        public override string GetSummary(ActivitySummaryContext context)
        {
            LookupTrusteeProxyFolderOptions folderOptions = context.Value as LookupTrusteeProxyFolderOptions;
            if (folderOptions != null)
            {
                StringBuilder summaryBuilder = new StringBuilder();

                if (folderOptions.FolderMapOptions != null && !string.IsNullOrEmpty(folderOptions.FolderMapOptions.CustomMappingId))
                {
                    // Format and localize
                    string mapName = folderOptions.FolderMapOptions.CustomMappingName ?? folderOptions.FolderMapOptions.CustomMappingId;
                    // Added only when a custom mapping ID is set. When the mapping name is null,
                    // the ID is shown in its place.
                    summaryBuilder.AppendFormat(Obnevio.Workflow.Summaries.LookupTrustee_FolderOptions2, mapName);
                }

                if (!string.IsNullOrEmpty(folderOptions.CustomFolderValue))
                {
                    // Added only when a custom folder value is present, and always after any
                    // mapping text.
                    summaryBuilder.AppendSummaryLine(Obnevio.Workflow.Summaries.LookupTrustee_FolderOptions, folderOptions.CustomFolderValue);
                }

                return summaryBuilder.ToString();
            }

            return string.Empty;
        }
    }
}
#pragma warning restore 1591
