/*
 * Produces the summary text for a move-entry action value: it picks a format string for Move, Copy
 * or CreateShortcut and fills its placeholder with the summary of the same activity's
 * EntryInformation property.
 */
namespace Obnevio.Workflow.Activities.MoveEntry
{
    using Obnevio.Workflow.Activities.Proxies;
    using Obnevio.Workflow.ComponentModel;

    public class MoveEntryActionSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Value is MoveEntryAction)
            {
                MoveEntryAction action = (MoveEntryAction)context.Value;
                string format = null;
                if (action == MoveEntryAction.Move)
                {
                    format = Summaries.MoveEntry_Move;
                }
                else if (action == MoveEntryAction.Copy)
                {
                    format = Summaries.MoveEntry_Copy;
                }
                else if (action == MoveEntryAction.CreateShortcut)
                {
                    format = Summaries.MoveEntry_Shortcut;
                }

                EntryInformationSummaryAttribute entryInformationAttribute = new EntryInformationSummaryAttribute(true);
                // A fresh context points at the EntryInformation property of the same activity, so
                // the wording for the entry comes from that property's own summary attribute.
                string entryInformation = entryInformationAttribute.GetSummary(new ActivitySummaryContext(context.Activity, nameof(MoveEntryTaskActivityProxy.EntryInformation), null, null));

                return string.Format(format, entryInformation);
            }

            // Any value that is not a MoveEntryAction yields an empty summary.
            return string.Empty;
        }
    }
}
