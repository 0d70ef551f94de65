/*
 * Builds the advanced-settings text shown for an ExportedEntryCollectionOptions value. It writes
 * one bullet line per applicable setting under an AdvancedSettings heading, and subclasses can
 * contribute their own lines first through SummarizeCustomOptions.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using System.Text;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// Represents a documentation attribute for a <see cref="ExportedEntryCollectionOptions"/> instance.
    /// </summary>
    public class ExportedEntryCollectionOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets the summary of the <see cref="ExportedEntryCollectionOptions"/> value.
        /// </summary>
        /// <param name="context">The context in which the value occurs.</param>
        /// <returns>
        /// The summary for the <see cref="ExportedEntryCollectionOptions"/> instance, or an empty string
        /// if the value does not fit <see cref="ExportedEntryCollectionOptions"/> criteria.
        /// </returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // A value of any other type, or null, yields an empty summary.
            ExportedEntryCollectionOptions option = context.Value as ExportedEntryCollectionOptions;
            if (option != null)
            {
                StringBuilder builder = new StringBuilder();
                // Runs before the built-in lines, so lines added by a subclass appear at the top
                // of the list.
                SummarizeCustomOptions(builder, context, option);
                if (option.UseZipFile)
                {
                    builder.AppendBulletLine(Summaries.EmailActivity_Summary_UseZipFile);
                }
                if (option.LimitEntrySize)
                {
                    // The limit is shown divided by 1024; for example, an EntrySizeLimit of 5120
                    // appears as 5.
                    builder.AppendBulletLine(Summaries.EmailActivity_Summary_LimitEntrySize, option.EntrySizeLimit / 1024);
                }
                if (option.ReplaceBigEntriesWithShortcut)
                {
                    builder.AppendBulletLine(Summaries.EmailActivity_Summary_ReplaceBigEntriesWithShortcut);
                }
                if (option.AttachShortcutForNoContentEntries)
                {
                    builder.AppendBulletLine(Summaries.EmailActivity_Summary_AttachShortcutForNoContentEntries);
                }
                // These two notify settings add a line when turned off, unlike the flags above,
                // which add one when turned on.
                if (!option.NotifyForEntriesFiles)
                {
                    builder.AppendBulletLine(Summaries.EmailActivity_Summary_DontNotifyForEntriesFiles);
                }
                if (!option.NotifyForNoContentEntries)
                {
                    builder.AppendBulletLine(Summaries.EmailActivity_Summary_DontNotifyForNoContentEntries);
                }

                // With no lines at all, the result is empty, so a heading is never shown on its
                // own. Otherwise the heading, a colon and CRLF precede the bullets.
                if (builder.Length > 0)
                {
                    return string.Format("{0}:\r\n{1}", CommonWorkflowStrings.AdvancedSettings, builder.ToString());
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Empty hook; a subclass overrides it to append extra bullet lines to summary before the
        /// built-in ones.
        /// </summary>
        protected virtual void SummarizeCustomOptions(StringBuilder summary, ActivitySummaryContext context, ExportedEntryCollectionOptions options)
        {
        }
    }
}
