/*
 * Turns a RecordsManagementOptions value into a short display summary: one line naming the action,
 * then, for most actions, a line with the setting that action uses. Any other value type yields an
 * empty string. Each line is built by the AppendSummaryLine helper from a label in the Summaries
 * resources and a value.
 */
using Obnevio.Workflow.ComponentModel;
using System.Text;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Defines a custom attribute for summaries relating to Records Management.
    /// </summary>
    public class RecordsManagementOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <inheritdoc />
        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Value is RecordsManagementOptions rmOptions)
            {
                StringBuilder summaryBuilder = new StringBuilder();

                // The first line always carries the action's display name; the switch below adds
                // at most one more line.
                summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_Action, AttributeHelper.GetDisplayName(rmOptions.Action));
                switch (rmOptions.Action)
                {
                    // Add and delete freeze actions show the reason from their own half of
                    // FreezeOptions, so FreezeOptions and that half must be set.
                    case RecordsManagementAction.AddFreeze:
                        summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_AddFreeze, rmOptions.FreezeOptions.AddFreezeOptions.Reason);
                        break;
                    case RecordsManagementAction.AssignCutoffInstruction:
                        // A missing cutoff instruction, like a missing retention schedule below,
                        // still produces its line, with an empty value in place of the name.
                        if (rmOptions.CutoffInstructionOptions == null)
                        {
                            summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_AssignCutoffInstruction, "");
                        }
                        else
                        {
                            summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_AssignCutoffInstruction, rmOptions.CutoffInstructionOptions.Name);
                        }
                        break;
                    case RecordsManagementAction.DeleteFreeze:
                        summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_DeleteFreeze, rmOptions.FreezeOptions.RemoveFreezeOptions.Reason);
                        break;
                    case RecordsManagementAction.SetEventDates:
                        // Each event date becomes "(Name: Date)" followed by ", ", and the
                        // trailing delimiter is removed afterwards. For dates A/1 and B/2 the
                        // builder holds "(A: 1), (B: 2), ", which trims to "(A: 1), (B: 2)". With
                        // no event dates nothing is removed, and the line gets an empty value.
                        StringBuilder eventDatesBuilder = new StringBuilder();
                        foreach (RecordsManagementEventDate eventDate in rmOptions.EventDates)
                        {
                            string formattedEventDateName = $"{eventDate.Name}: {eventDate.Date}";
                            formattedEventDateName = $"({formattedEventDateName})";
                            eventDatesBuilder.Append(formattedEventDateName);
                            eventDatesBuilder.Append(", ");
                        }

                        if (eventDatesBuilder.Length > 0)
                        {
                            int delimiterLength = ", ".Length;
                            eventDatesBuilder.Remove(eventDatesBuilder.Length - delimiterLength, delimiterLength);
                        }

                        summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_SetEventDate, eventDatesBuilder.ToString());
                        break;
                    case RecordsManagementAction.SetFilingDate:
                        summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_SetFilingDate, rmOptions.FilingDate);
                        break;
                    case RecordsManagementAction.SetRetentionSchedule:
                        if (rmOptions.RetentionScheduleOptions == null)
                        {
                            summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_SetRetentionSchedule, "");
                        }
                        else
                        {
                            summaryBuilder.AppendSummaryLine(Summaries.RecordsManagement_SetRetentionSchedule, rmOptions.RetentionScheduleOptions.Name);
                        }
                        break;
                    // UnCutoff, like any action not listed, adds nothing beyond the action line.
                    case RecordsManagementAction.UnCutoff:
                        break;
                }
                return summaryBuilder.ToString();
            }

            return string.Empty;
        }
    }
}
