/*
 * Builds a rethrow activity's summary from the display name of its nearest enclosing fault
 * handler, found by the same upward walk over Parent that RethrowProxy uses. It returns an empty
 * string when there is no such handler.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Exceptions
{
    public class RethrowSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            IActivityProxyEx faultHandler;
            for (faultHandler = context.Activity.Parent; faultHandler != null; faultHandler = faultHandler.Parent)
            {
                if (faultHandler is FaultHandlerActivityProxy)
                {
                    break;
                }
            }

            return faultHandler != null ? string.Format(Summaries.Rethrow_Summary, faultHandler.DisplayName) : string.Empty;
        }
    }
}
