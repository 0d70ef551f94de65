/*
 * Checks an end-workflow activity's settings without needing a profile; after the base checks,
 * only the Reason text is checked as a token string.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.EndWorkflow
{
  public class EndWorkflowValidator : TokenValidatorBase
  {
    public override bool RequiresProfile()
    {
      return false;
    }

    public override void Validate(ValidationContext context)
    {
      base.Validate(context);

      EndWorkflowActivityProxy proxy = context.Proxy as EndWorkflowActivityProxy;
      // Other proxy types get only the base validation.
      if (proxy == null)
        return;

      base.ValidateTokenString(
        context,
        proxy.Reason,
        Resources.EndWorkflowActivity_Reason_Name,
        null);
    }
  }
}
