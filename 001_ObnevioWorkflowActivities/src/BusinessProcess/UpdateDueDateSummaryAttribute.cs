/*
 * Produces the designer summary for an update-due-date setting. It gives the step target plus a
 * formatted due date when the due date is enabled, a not-enabled message otherwise, and an empty
 * string when the value is not UpdateStepDueDateOptions.
 */
using Obnevio.Workflow.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public class UpdateDueDateSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            var options = context.Value as UpdateStepDueDateOptions;
            if (options != null)
            {
                string step = ((UpdateStepDueDateActivityProxy)context.Activity).StepTarget;

                if (options.DueDate.Enabled)
                {
                    DurationSummaryAttribute dueDateSummary = new DurationSummaryAttribute(null, null);
                    // Formatting of the due date value is delegated to DurationSummaryAttribute,
                    // through a summary context for the DueDate property.
                    string dueDateString = dueDateSummary.GetSummary(new ActivitySummaryContext(context.Activity, "DueDate", options.DueDate.DueDate, null));
                    return string.Format(Summaries.UpdateDueDate_StepTarget_Summary, step, dueDateString);
                }
                return string.Format(Summaries.UpdateDueDate_NotEnabled, step);
            }
            return string.Empty;
        }
    }
}
