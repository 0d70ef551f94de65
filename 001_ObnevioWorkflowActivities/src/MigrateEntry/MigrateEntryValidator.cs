/*
 * Metadata validator for the migrate-entry proxy that checks a volume looked up by name. A literal
 * name is resolved through the validation cache, and any lookup error is added; a name containing
 * tokens is checked as a token string instead. Other lookup types and other proxy types get only
 * the base checks.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.MigrateEntry
{
    public class MigrateEntryValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            MigrateEntryActivityProxy proxy = context.Proxy as MigrateEntryActivityProxy;
            if (proxy == null)
                return;

            if (proxy.TargetVolume.LookupType == VolumeLookupType.FindByName)
            {
                SetAction(context.Form, MetadataType.Volume, proxy.TargetVolume.SearchValue);

                if (!TokenParser.HasTokens(proxy.TargetVolume.SearchValue))
                {
                    object result = ValidationCacheHelper.GetVolume(proxy.TargetVolume.SearchValue, context.ConnectionProfile, context.Proxy, context.Cache);
                    if (result is MetadataValidationError)
                        AddError((MetadataValidationError)result, context);
                }
                else
                    ValidateTokenString(context, proxy.TargetVolume.SearchValue, Resources.MigrateEntryActivity_TargetVolume_Name);
            }
        }
    }
}
