/*
 * After the base token checks, validates the tokens in the trustee string, reported under the
 * trustee label. Proxies of any other type are ignored, and no profile is required.
 */
namespace Obnevio.Workflow.Activities.AssignRights
{
    public class AssignRightsValidator : Obnevio.Workflow.ComponentModel.TokenValidatorBase
    {
        public override bool RequiresProfile()
        {
            return false;
        }
        
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            AssignRightsActivityProxy proxy = context.Proxy as AssignRightsActivityProxy;
            if (proxy == null)
                return;

            ValidateTokenString(context, proxy.Options.Trustee, CommonWorkflowStrings.Trustee, null);
        }
    }
}
