/*
 * Builds the designer summary text for a move-page activity from the page location options it
 * decorates and the activity proxy that owns them. Source and target entries are first rendered
 * through an entry summary generator. One of twelve format strings is then picked by three
 * choices: copy or move, all pages or a page range, and prepend, append or insert. The range and
 * the insert index are passed only to the formats that use them, and a move that deletes emptied
 * documents gets a second line.
 */
namespace Obnevio.Workflow.Activities.MovePage
{
    using Obnevio.Workflow.Activities.Proxies;
    using Obnevio.Workflow.ComponentModel;
    using System;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Summary for Move Page Activity.
    /// </summary>
    public class MovePageSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Overriding to generate a summary.
        /// </summary>
        /// <param name="context">Summary context.</param>
        /// <returns>Resulting summary.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // Either cast failing, for example when the proxy is of another activity type, yields
            // an empty summary instead of an exception.
            MovePageLocationOptions locationOption = context.Value as MovePageLocationOptions;
            MovePageActivityProxy activity = context.Activity as MovePageActivityProxy;

            if (locationOption == null || activity == null)
            {
                return string.Empty;
            }

            // One generator serves both entries; only the property name passed in the context
            // differs, and the remaining context arguments are left null.
            var entrySummaryGenerator = new EntryInformationSummaryAttribute(true);

            string sourceSummarized = entrySummaryGenerator.GetSummary(new ActivitySummaryContext(context.Activity, "EntryInformation", null, null));
            string targetSummarized = entrySummaryGenerator.GetSummary(new ActivitySummaryContext(context.Activity, "TargetEntry", null, null));

            // Any action other than Copy falls to the move branch below.
            bool copy = activity.Action.MovePageAction == MovePageAction.Copy;
            // A null or empty range means the whole document, so these formats get no range
            // argument.
            bool noPageRange = string.IsNullOrEmpty(activity.PageRange);
            bool prepend = locationOption.PageLocation == MovePageLocation.Prepend;
            // A location that is neither Prepend nor Append is treated as insert, taking the index
            // as its last format argument.
            bool append = locationOption.PageLocation == MovePageLocation.Append;

            StringBuilder summary = new StringBuilder();

            if (copy)
            {
                if (noPageRange)
                {
                    // Copy all pages (prepend, append, or insert)
                    if (prepend)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_CopyAllPrepend, sourceSummarized, targetSummarized);
                    }
                    else if (append)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_CopyAllAppend, sourceSummarized, targetSummarized);
                    }
                    else
                    {
                        // With no range, the insert index is the third format argument, after
                        // source and target.
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_CopyAllInsert, sourceSummarized, targetSummarized, locationOption.PageInsertIndex);
                    }
                }
                else
                {
                    // Copy some pages (prepend, append, or insert)
                    if (prepend)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_CopySomePrepend, sourceSummarized, targetSummarized, activity.PageRange);
                    }
                    else if (append)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_CopySomeAppend, sourceSummarized, targetSummarized, activity.PageRange);
                    }
                    else
                    {
                        // With a range, the index moves to the fourth argument, e.g. range "1-3"
                        // and index "2" are passed in that order.
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_CopySomeInsert, sourceSummarized, targetSummarized, activity.PageRange, locationOption.PageInsertIndex);
                    }
                }
            }
            else  // Move
            {
                if (noPageRange)
                {
                    // Move all pages (prepend, append, or insert)
                    if (prepend)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_MoveAllPrepend, sourceSummarized, targetSummarized);
                    }
                    else if (append)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_MoveAllAppend, sourceSummarized, targetSummarized);
                    }
                    else
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_MoveAllInsert, sourceSummarized, targetSummarized, locationOption.PageInsertIndex);
                    }
                }
                else
                {
                    // Move some pages (prepend, append, or insert)
                    if (prepend)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_MoveSomePrepend, sourceSummarized, targetSummarized, activity.PageRange);
                    }
                    else if (append)
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_MoveSomeAppend, sourceSummarized, targetSummarized, activity.PageRange);
                    }
                    else
                    {
                        summary.AppendFormat(Summaries.MovePageActivity_Summary_MoveSomeInsert, sourceSummarized, targetSummarized, activity.PageRange, locationOption.PageInsertIndex);
                    }
                }

                // delete empty source documents
                if ((activity.Action.Flags & MovePageOptionFlags.DeleteEmptyDocs) == MovePageOptionFlags.DeleteEmptyDocs)
                {
                    // The flag is only checked for moves; the copy branch never adds this line,
                    // whatever its flags hold.
                    summary.AppendLine();
                    summary.Append(Summaries.MovePageActivity_Summary_DeleteEmptyDocs);
                }
            }

            // An unmatched format combination cannot occur, so the builder always holds exactly
            // one summary line plus the optional delete line.
            return summary.ToString();
        }
    }
}
