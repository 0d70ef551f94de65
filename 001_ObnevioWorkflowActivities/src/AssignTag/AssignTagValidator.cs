/*
 * Design-time validation for the tag-assignment proxy. After the base token checks, each tag to
 * set or remove is looked up through the validation cache for the connection profile, and a
 * MetadataValidationError result is reported as an error.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.AssignTag
{
    using Obnevio.Workflow;
    public class AssignTagValidator : TokenValidatorBase
    {
        #region Methods

        public override void Validate(
        ValidationContext context)
        {
            base.Validate(context);
            AssignTagActivityProxy proxy;
            proxy = context.Proxy as AssignTagActivityProxy;
            // Other proxy types get only the base validation.
            if (proxy == null)
            {
                return;
            }

            // Verify that the tags in the activity exist in the connection profile
            foreach (TagValue tag in proxy.SetTagData)
            {
                SetAction(context.Form, MetadataType.Tag, tag.Name);
                object obj = ValidationCacheHelper.GetTag(tag.Name, context.ConnectionProfile, context.Proxy, context.Cache);
                MetadataValidationError error = obj as MetadataValidationError;
                if (error != null)
                {
                    AddError(error, context);
                }

                // Comments are checked for token errors only on tags being set; comments on tags
                // to remove are not validated.
                ValidateTokenString(context, tag.Comment, tag.Name, null);
            }

            // Verify that the tags in the activity exist in the connection profile
            foreach (TagValue tag in proxy.RemoveTagData)
            {
                SetAction(context.Form, MetadataType.Tag, tag.Name);
                object obj = ValidationCacheHelper.GetTag(tag.Name, context.ConnectionProfile, context.Proxy, context.Cache);
                MetadataValidationError error = obj as MetadataValidationError;
                if (error != null)
                {
                    AddError(error, context);
                }
            }
        }
        #endregion Methods
    }
}
