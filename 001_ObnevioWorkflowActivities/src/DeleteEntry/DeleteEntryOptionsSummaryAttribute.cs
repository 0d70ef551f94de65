/*
 * Builds the designer summary text for delete options: GetSummary takes the value from the summary
 * context and, when it is a DeleteEntryOptions, appends one summary line for each option that is
 * switched on.
 */
using System.Text;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;

namespace Obnevio.Workflow.Activities.DeleteEntry
{
    /// <summary>
    /// Defines <see cref="SummaryGenerationAttribute"/> for <see cref="DeleteEntryOptions"/>.
    /// </summary>
    public class DeleteEntryOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets the summary for <see cref="DeleteEntryTaskActivity"/> options.
        /// </summary>
        /// <param name="context">Activity summary context.</param>
        /// <returns>The generated summary.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // The as cast yields null for a value of any other type, which falls through to the
            // empty result below.
            DeleteEntryOptions options = context.Value as DeleteEntryOptions;

            if (options != null)
            {
                StringBuilder summaryBuilder = new StringBuilder();

                // With both options false the builder stays empty, so the result is an empty
                // string, the same as the null case; with both true, the purge line comes first.
                if (options.PurgeEntry)
                {
                    summaryBuilder.AppendSummaryLine(Summaries.DeleteEntryOptionsSummary_Purge);
                }

                if (options.EmptyFoldersOnly)
                {
                    summaryBuilder.AppendSummaryLine(Summaries.DeleteEntryOptionsSummary_OnlyDeleteEmpty);
                }

                return summaryBuilder.ToString();
            }

            return string.Empty;
        }
    }
}
