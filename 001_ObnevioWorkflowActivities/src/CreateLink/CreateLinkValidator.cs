/*
 * Validates a create-link proxy by recording the link action, then asking the validation cache to
 * look up the relationship by display value and the source/target name pair.
 */
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.CreateLink
{
    public class CreateLinkValidator:LFValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            if (!(context.Proxy is CreateLinkActivityProxy)) { return; }
            CreateLinkActivityProxy proxy = (CreateLinkActivityProxy)context.Proxy;
            this.SetAction(context.Form, MetadataType.Link, proxy.Link.LinkDisplayValue);
            object result = ValidationCacheHelper.GetLink(proxy.Link.LinkDisplayValue,
                new Pair<string, string>(proxy.Link.SourceName, proxy.Link.TargetName),
                context.ConnectionProfile, context.Proxy, context.Cache, false);
            // A lookup result that is a MetadataValidationError is reported. Any other result adds
            // nothing.
            if (result is MetadataValidationError)
            {
                this.AddError((MetadataValidationError)result, context);
                return;
            }
        }
    }
}
