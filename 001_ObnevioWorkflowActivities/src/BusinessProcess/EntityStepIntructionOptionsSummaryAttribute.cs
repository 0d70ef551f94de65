using System.Text;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Provides a type for associating a summary generator with a "sub-property" of an activity proxy via (<see cref="AdditionalPropertyDescriptorAttribute" />).
    /// </summary>
    public class EntityStepIntructionOptionsSummaryAttribute: SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets the summary.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The summary text.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // Any value that is not EntityStepIntructionOptions yields an empty summary.
            EntityStepIntructionOptions options = context.Value as EntityStepIntructionOptions;

            if (options != null)
            {
                // When a due date is enabled, the resolution expands into two summaries,
                // one for before the due date and one for after it.

                StringBuilder builder = new StringBuilder();

                // Headings are always written; text follows only when it is not empty, giving for
                // example "Instructions:" with nothing under it.
                builder.AppendFormat("{0}:", Summaries.EntityStepActivity_Instructions);
                if (!string.IsNullOrEmpty(options.Instructions))
                {
                    builder.AppendLine();
                    builder.Append(options.Instructions);
                }

                bool dueDateEnabled = false;
                if (context.Activity is EntityStepActivityProxy)
                {
                    // Activities other than entity steps are treated as having no due date, so
                    // they get a single Resolution heading.
                    dueDateEnabled = ((EntityStepActivityProxy)context.Activity).DueDate.Enabled;
                }

                builder.AppendLine();
                builder.AppendFormat("{0}:", dueDateEnabled ? Summaries.EntityStepActivity_ResolutionBefore : Summaries.EntityStepActivity_Resolution);
                if (!string.IsNullOrEmpty(options.Resolution))
                {
                    builder.AppendLine();
                    builder.Append(options.Resolution);
                }

                if (dueDateEnabled)
                {
                    builder.AppendLine();
                    builder.AppendFormat("{0}:", Summaries.EntityStepActivity_ResolutionAfter);
                    if (!string.IsNullOrEmpty(options.OverDueResolution))
                    {
                        builder.AppendLine();
                        builder.Append(options.OverDueResolution);
                    }
                }

                return builder.ToString();
            }

            return string.Empty;
        }
    }
}
