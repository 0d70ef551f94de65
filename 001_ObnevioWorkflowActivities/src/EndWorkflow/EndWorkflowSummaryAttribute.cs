/*
 * Builds the designer summary text for an end-workflow activity from its EndWorkflowOptions. The
 * text depends on whether the workflow completes or terminates and whether that applies to this
 * workflow, its parent or both, with the reason added on a second line when one is set.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.EndWorkflow
{
  public class EndWorkflowSummaryAttribute : SummaryGenerationAttribute
  {
    public override string GetSummary(ActivitySummaryContext context)
    {
      EndWorkflowOptions endOptions = context.Value as EndWorkflowOptions;
      // Any value that is not EndWorkflowOptions, including null, gives an empty summary.
      if (endOptions != null)
      {
        bool runOnSelf = endOptions.RunOnSelf;
        bool runOnParent = endOptions.RunOnParent;
        string whichSummary = string.Empty;

        if (endOptions.IsCompleted)
        {
          if (runOnSelf && runOnParent)
            whichSummary = Summaries.EndWorkflowActivity_Summary_CompleteBoth;
          else if (runOnSelf)
            whichSummary = Summaries.EndWorkflowActivity_Summary_CompleteCurrent;
          else if (runOnParent)
            whichSummary = Summaries.EndWorkflowActivity_Summary_CompleteParent;
          else
            return string.Empty;
        }
        else
        {
          if (runOnSelf && runOnParent)
            whichSummary = Summaries.EndWorkflowActivity_Summary_TerminateBoth;
          else if (runOnSelf)
            whichSummary = Summaries.EndWorkflowActivity_Summary_TerminateCurrent;
          else if (runOnParent)
            whichSummary = Summaries.EndWorkflowActivity_Summary_TerminateParent;
          else
            return string.Empty;
        }

        if (string.IsNullOrEmpty(endOptions.Reason))
          return whichSummary;

        // Example: a completed run on both workflows with reason "Done" gives the CompleteBoth
        // text, a newline, then the reason label, a colon and "Done".
        string reason = string.Format("{0}: {1}", Summaries.EndWorkflowActivity_Summary_Reason, endOptions.Reason);
        return whichSummary + System.Environment.NewLine + reason;
      }

      return string.Empty;
    }
  }
}
