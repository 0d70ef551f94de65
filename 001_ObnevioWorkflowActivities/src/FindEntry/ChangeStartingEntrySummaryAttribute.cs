namespace Obnevio.Workflow.Activities.FindEntry;

using Obnevio.Workflow.ComponentModel;

/// <summary>
/// When the activity in in "Entry" mode, displays a summary for change the starting entry.
/// </summary>
public class ChangeStartingEntrySummaryAttribute : Obnevio.Workflow.Activities.Proxies.EntryInformationSummaryAttribute
{
    /// <summary>
    /// Overridden method will get the summary for the binding that is passed through the context.
    /// </summary>
    /// <param name="context">The context in which the summary is being viewed.</param>
    public override string GetSummary(ActivitySummaryContext context)
    {
        ActivityBindingProxy entryBinding = context.Activity.GetBinding(context.PropertyName);
        // With no binding on the property, a fixed refresh summary is shown instead of the
        // formatted entry summary.
        if (entryBinding == null)
            return Obnevio.Workflow.Summaries.RefreshStartingEntry;

        // The base entry summary is inserted into the ChangeStartingEntry format string.
        return string.Format(Obnevio.Workflow.Summaries.ChangeStartingEntry_Summary, base.GetSummary(context));
    }
}
