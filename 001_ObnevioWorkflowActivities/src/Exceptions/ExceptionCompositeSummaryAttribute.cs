/*
 * Builds the text summary of a try/catch exceptions block from its child activities. The first
 * child contributes the try line, and each later child that is enabled adds one catch line naming
 * its fault type. That name comes from FaultTypeSummaryAttribute, given the catch proxy and its
 * FaultTypeUI value as context.
 */
using System;
using System.Linq;
using System.Text;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Exceptions
{
    public class ExceptionCompositeSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            var activity = context.Activity as Obnevio.Workflow.Activities.Exceptions.ExceptionCompositeProxy;

            if (activity != null)
            {
                var summary = new System.Text.StringBuilder();

                var children = activity.Children;

                var faultTypeAttribute = new FaultTypeSummaryAttribute();

                for (int i = 0; i < children.Count; i++)
                {
                    if (i == 0)
                    {
                        summary.Append(Obnevio.Workflow.Summaries.ExceptionCompositeProxy_Summary_Try);
                    }
                    else
                    {
                        // Disabled catch branches are left out: with children try, catch A
                        // (disabled) and catch B, the summary holds the try line and one catch
                        // line for B.
                        if (children[i].Enabled)
                        {
                            var cp = (ExceptionCatchProxy)children[i];

                            var faultType = faultTypeAttribute.GetSummary(new ActivitySummaryContext(cp, "FaultTypeUI", cp.FaultTypeUI));

                            summary.AppendLine();
                            summary.AppendFormat(Obnevio.Workflow.Summaries.ExceptionCatchProxy_Summary, faultType);
                        }
                    }
                }

                return summary.ToString();

            }

            // Any other activity type yields an empty summary.
            return String.Empty;
        }
    }
}
