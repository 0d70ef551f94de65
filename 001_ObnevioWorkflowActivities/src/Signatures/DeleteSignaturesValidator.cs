/*
 * Adds checks for the delete-signatures activity on top of the base token validation. When the
 * target uses signature IDs, each ID string is validated as a token string, and problems are
 * reported under the target's display name.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Signatures;
using Obnevio.Workflow.Activities.Signatures.Runtime;
using Obnevio.Workflow.ComponentModel;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.Signatures
{
    class DeleteSignaturesValidator : TokenValidatorBase
    {
        public override void Validate(Obnevio.Workflow.ValidationContext context)
        {
            base.Validate(context);

            DeleteSignaturesActivityProxy proxy = context.Proxy as DeleteSignaturesActivityProxy;
            // Contexts for other proxy types get only the base validation.
            if (proxy == null)
            {
                return;
            }
            
            if (proxy.Options.Target.IncludeSignatureIds)
            {
                foreach (var signatureId in proxy.Options.Target.TargetSignatureIds)
                {
                    this.ValidateTokenString(context, signatureId, Resources.DeleteSignature_Target_Name, null);
                }
            }
        }
    }
}
