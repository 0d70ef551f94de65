/*
 * Validates a Create Entry activity. After the base checks, it checks the token strings of the
 * entry name and the parent path. When the volume is found by name, a literal name is resolved
 * through the validation cache. A tokenized name is instead checked as a token string, under a
 * label that depends on whether a folder or a document is created.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    /// <summary>
    /// Validator for the Create Entry activity.
    /// </summary>
    public class CreateEntryValidator : TokenValidatorBase
    {
        /// <summary>
        /// Validates the Create Entry Activity.
        /// </summary>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            CreateEntryActivityProxy proxy = context.Proxy as CreateEntryActivityProxy;
            if (proxy == null)
            {
                // Any other proxy type gets only the base validation.
                return;
            }
            ValidateTokenString(context, proxy.EntryName, Resources.CreateEntryActivity_EntryName_Name);
            ValidateTokenString(context, proxy.ParentPath.Path, Resources.CreateEntryActivity_ParentEntryInformation_Name);
            if (proxy.VolumeLookup.LookupType == VolumeLookupType.FindByName)
            {
                SetAction(context.Form, MetadataType.Volume, proxy.VolumeLookup.SearchValue);
                // Only a name without tokens is looked up; a tokenized name goes to the else
                // branch.
                if (!TokenParser.HasTokens(proxy.VolumeLookup.SearchValue))
                {
                    object volume = ValidationCacheHelper.GetVolume(proxy.VolumeLookup.SearchValue, context.ConnectionProfile, context.Proxy, context.Cache);
                    if (volume is MetadataValidationError)
                    {
                        AddError((MetadataValidationError)volume, context);
                        // A lookup error is reported and ends validation.
                        return;
                    }
                }
                else
                {
                    string name = proxy.EntryType == EntryCreateType.Folder ? Resources.CreateEntryActivity_DefaultVolume_Name : CommonWorkflowStrings.ObnevioVolume;
                    ValidateTokenString(context, proxy.VolumeLookup.SearchValue, name);
                }
            }
        }
    }
}
