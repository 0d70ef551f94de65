/*
 * Validates the text-retrieval activity without requiring a profile; after the base checks, it
 * validates the PageRange token string only when the proxy is a RetrieveTextActivityProxy.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.RetrieveText
{
    public class RetrieveTextValidator : TokenValidatorBase
    {
        public override bool RequiresProfile()
        {
            return false;
        }
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            RetrieveTextActivityProxy proxy = context.Proxy as RetrieveTextActivityProxy;
            // Other proxy types get only the base validation.
            if (proxy == null)
            {
                return;
            }
            ValidateTokenString(context, proxy.PageRange, CommonWorkflowStrings.PageRange, null);
        }
    }
}
