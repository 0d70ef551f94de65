using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Annotations;

namespace Obnevio.Workflow.Activities.Annotations
{
    /// <summary>
    /// The AddStampValidator validates a AddStamp activity.
    /// </summary>
    public class AddStampValidator : Workflow.Activities.Annotations.AnnotationValidator
    {
        /// <summary>
        /// Provides validation for Metadata properties.
        /// </summary>
        /// <param name="context">
        /// The form context that contain form information, cache and various activity
        /// proxies.
        /// </param>
        public override void Validate(ValidationContext context)
        {
            // from where validation is triggered, the form and the proxy are the same instance.
            AddStampActivityProxy proxy = context.Proxy as AddStampActivityProxy;
            if (proxy == null)
            {
                return;
            }

            string name = proxy.AnnotationOptions.Properties.Name;
            // A stamp can only be looked up when its name holds no tokens; a tokenized name is
            // resolved at run time, so here only its token syntax is checked.
            if (!TokenParser.HasTokens(name))
            {
                // set form current activity & action & select
                this.SetAction(context.Form, MetadataType.Stamp, name);

                object stamp = ValidationCacheHelper.GetStamp(name,
                    context.ConnectionProfile,
                    context.Proxy,
                    context.Cache);

                // The cache helper returns either a validation error or the stamp itself, so the
                // type of the result decides which branch runs.
                if (stamp is MetadataValidationError)
                {
                    this.AddError((MetadataValidationError)stamp, context);
                }
                else if (stamp is LFCommonStamp)
                {
                    LFCommonStamp commonStamp = (LFCommonStamp)stamp;
                    // Custom public stamps produce a warning, not an error, so the workflow can
                    // still be published.
                    if (commonStamp.IsCustom)
                    {
                        this.AddError(new MetadataValidationError(ActivityWarnings.CustomPublicStampsAreNotSupported, proxy, ErrorLevel.Warning, null), context);
                    }
                }
            }
            else
            {
                this.ValidateTokenString(context, name, CommonWorkflowStrings.StampName, null);
            }

            base.Validate(context);
        }
    }
}
