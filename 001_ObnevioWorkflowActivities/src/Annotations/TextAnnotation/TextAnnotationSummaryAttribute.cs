/*
 * Builds the summary text for a text annotation activity from its TextAnnotationOptions:
 * annotation type, color, each pattern with its match-case flag, whether annotations are inflated,
 * and the protection level. Every value becomes a labelled line, and pattern lines are indented
 * under a Patterns heading.
 */
using System;
using System.Text;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    public class TextAnnotationSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            // The context value may be null or another type; the as-cast then yields null, and an
            // empty string is returned instead of a partial summary.
            TextAnnotationOptions options = context.Value as TextAnnotationOptions;
            StringBuilder summary = new StringBuilder();
            if (options != null)
            {
                summary.AppendPropertySummary(CommonWorkflowStrings.Type,
                    AttributeHelper.GetDisplayName<TextAnnotationType>(options.AnnotationProperties.AnnotationType),
                    ActivitySummaryFormatFlags.None);
                summary.AppendPropertySummary(CommonWorkflowStrings.Color,
                    ColorHelper.GetColorName(options.AnnotationProperties.Color),
                    ActivitySummaryFormatFlags.None);
                summary.AppendSummaryLine(CommonWorkflowStrings.Patterns + ":", false);
                // With no patterns, only the Patterns heading is written, followed directly by the
                // inflate and protection lines.
                foreach (TextAnnotationPattern pattern in options.Patterns)
                {
                    summary.AppendPropertySummary(pattern.Name, pattern.Pattern, ActivitySummaryFormatFlags.Indent);
                    summary.AppendPropertySummary(CommonWorkflowStrings.MatchCase,
                        pattern.MatchCase ? CommonWorkflowStrings.True : CommonWorkflowStrings.False,
                        ActivitySummaryFormatFlags.Indent);
                }
                summary.AppendPropertySummary(Obnevio.Workflow.Resources.TextAnnotationActivity_InflateProperty_Inst,
                    options.InflateAnnotation ? CommonWorkflowStrings.True : CommonWorkflowStrings.False,
                    ActivitySummaryFormatFlags.None);
                summary.AppendPropertySummary(Obnevio.Workflow.Resources.TextAnnotation_AnnotationProtection_Name,
                    AttributeHelper.GetDisplayName<AnnotationSecurityType>(options.SecurityType),
                    ActivitySummaryFormatFlags.None);
                return summary.ToString();
            }
            return string.Empty;
        }
    }
}
