/*
 * Validates a set-document-owner activity. After the base token checks, it validates the new owner
 * name as a token string, but only when the options say the owner is set by name.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Objects.DirectoryServices;

namespace Obnevio.Workflow.Activities.SetDocOwner
{
    /// <summary>
    /// The validator for the SetDocOwnerActivity.
    /// </summary>
    public class SetDocOwnerValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validate the activity
        /// </summary>
        /// <param name="context">ValidationContext</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            SetDocOwnerActivityProxy proxy = context.Proxy as SetDocOwnerActivityProxy;
            // Other proxy types get only the base validation.
            if (proxy == null)
				return;

            //Validate Name
            if (proxy.Options.ByName)
            {
                ValidateTokenString(context, proxy.Options.Name, Resources.SetDocOwnerActivity_NewName_Name, null);
            }
        }        
    }
}
