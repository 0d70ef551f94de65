/*
 * Builds an activity's summary from the binding of its "Entries" property. When that property is
 * unbound, a parenthesized starting-entry label is used instead. Both cases fill the same
 * localized summary format.
 */
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Used to determine what part of the proxy class and its properties are used for summary generation.
    /// </summary>
    public class SingleMultiEntrySummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Property whose binding supplies the entry text in the summary.
        /// </summary>
        private const string EntriesPropertyName = "Entries";
        public override string GetSummary(ActivitySummaryContext context)
        {
            return GetDifferentEntrySummaryString(context.Activity);
        }

        private string GetDifferentEntrySummaryString(IActivityProxyEx activity)
        {
            ActivityBindingProxy entriesBinding = activity.GetBinding(EntriesPropertyName);
            if (entriesBinding == null)
            {
                // The fallback label joins the "Entry" and "Starting entry" strings with a colon
                // and then wraps the result in parentheses.
                string startingEntryText = string.Format("{0}: {1}", CommonWorkflowStrings.Entry, CommonWorkflowStrings.StartingEntry);
                startingEntryText = string.Format("({0})", startingEntryText);
                return string.Format(Obnevio.Workflow.Summaries.SingleMultiEntry_Summary, startingEntryText);
            }
            else
            {
                return string.Format(Obnevio.Workflow.Summaries.SingleMultiEntry_Summary, entriesBinding.GetSummary());
            }
        }
    }
}
