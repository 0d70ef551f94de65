/*
 * Builds the designer summary text for WhileLoopOptions: a limit line only when the limit is
 * enabled, then always one evaluate-before or evaluate-after bullet, and a one-based bullet when
 * that option is set. Anything that is not WhileLoopOptions yields an empty string.
 */
using System.Text;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Condition
{
    public class WhileLoopOptionsSummary : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            var options = context.Value as WhileLoopOptions;
            if (options == null)
                return string.Empty;
            var sb = new StringBuilder();
            if (options.MaxIterationsEnabled)
            {
                sb.AppendPropertySummary(Summaries.WhileLoopOptions_LimitIterations, options.MaxIterations, ActivitySummaryFormatFlags.AllowCollapsedToOneLine);
            }
            // Any CheckType other than Before is summarized as evaluate-after.
            if (options.CheckType == LoopCheckType.Before)
            {
                sb.AppendBulletLine(Summaries.WhileLoopOptions_EvaluateBefore);
            }
            else
            {
                sb.AppendBulletLine(Summaries.WhileLoopOptions_EvaluateAfter);
            }

            if (options.OneBasedIteration)
            {
                sb.AppendBulletLine(Summaries.WhileLoopOptions_OneBasedIteration);
            }

            return sb.ToString();
        }
    }
}
