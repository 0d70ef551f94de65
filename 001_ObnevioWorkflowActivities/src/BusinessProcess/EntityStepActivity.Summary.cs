/*
 * Turns step property values into summary text. A due date appears only when enabled, and a
 * reporting id only when the pair's First flag is false. The step name comes from the activity's
 * display name when First is true, or from Second otherwise. Each attribute returns an empty
 * string when the value is null or of another type.
 */
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    internal class EntityStepDueDateSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            DueDateOptions options = context.Value as DueDateOptions;

            if (options != null && options.Enabled)
            {
                // Due date formatting is handed to a duration summary built over just the DueDate
                // value.
                DurationSummaryAttribute attribute = new DurationSummaryAttribute(null, null);
                string summary = attribute.GetSummary(new ActivitySummaryContext(context.Activity,
                            context.PropertyName, options.DueDate, null));

                return string.Format(Summaries.EntityStepActivity_DueDate, summary);
            }

            return string.Empty;
        }
    }

    internal class EntityStepReportingIdSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            Pair<bool, string> options = context.Value as Pair<bool, string>;
            if (options != null)
            {
                // When First is true, no reporting id text is produced.
                if (!options.First)
                {
                    return string.Format(Summaries.EntityStepActivity_ReportingId,
                        options.Second);
                }
            }

            return string.Empty;
        }
    }

    internal class EntityStepNameSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            Pair<bool, string> options = context.Value as Pair<bool, string>;
            if (options != null)
            {
                // For the pair (true, "x") this shows the display name; for (false, "x") it shows
                // x.
                return string.Format("{0}: {1}",
                    Resources.EntityStepActivity_StepName,
                    options.First ? context.Activity.DisplayName : options.Second);
            }

            return string.Empty;
        }
    }
}
