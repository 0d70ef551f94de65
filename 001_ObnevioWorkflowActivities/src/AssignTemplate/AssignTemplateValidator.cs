/*
 * Checks an assign-template activity's settings after the base token checks. A literal template
 * name is looked up through the validation cache, while a tokenized name is only token-checked.
 * Each configured field is looked up the same way and gets a warning when its stored definition
 * differs from the repository's. Its values are token-checked unless the field is set to be
 * cleared, and the parent token is always accepted.
 */
namespace Obnevio.Workflow.Activities.AssignTemplate
{
    using Obnevio.Connection.Lfso;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using System;

    /// <summary>
    /// Validator class for AssignTemplateTaskActivity.
    /// </summary>
    public class AssignTemplateValidator : TokenValidatorBase
    {
        /// <summary>
        /// Perform AssignTemplateTaskActivity-specific validation, additional to the base TokenValidatorBase class.
        /// </summary>
        /// <param name="context"></param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            AssignTemplateActivityProxy proxy = context.Proxy as AssignTemplateActivityProxy;

            if (proxy.Template.Action == AssignTemplateAction.AssignByName)
            {
                if (!TokenParser.HasTokens(proxy.Template.TemplateName))
                {
                    base.SetAction(context.Form, MetadataType.Template, proxy.Template.TemplateName);
                    // SetAction records which template is being checked before the lookup. A
                    // failed lookup returns a MetadataValidationError, which is reported as is.
                    object result = ValidationCacheHelper.GetTemplate(proxy.Template.TemplateName, context.ConnectionProfile, context.Proxy, context.Cache);
                    if (result is MetadataValidationError)
                    {
                        base.AddError((MetadataValidationError)result, context);
                    }
                }
                else
                {
                    // A name that contains tokens cannot be looked up until run time, so only its
                    // token syntax is checked, labelled with the template-name resource.
                    base.ValidateTokenString(context, proxy.Template.TemplateName, Resources.AssignTemplate_TemplateName1, null);
                }
            }

            if (proxy.FieldData != null)
            {
                foreach (FieldValue fieldData in proxy.FieldData)
                {
                    base.SetAction(context.Form, MetadataType.Field, fieldData.Field.Name);
                    object result = ValidationCacheHelper.GetField(fieldData.Field.Name, context.ConnectionProfile, context.Proxy, context.Cache);
                    if (result is MetadataValidationError)
                    {
                        base.AddError((MetadataValidationError)result, context);
                    }
                    else if (result is LFTemplateField && fieldData.Field.HasChanged((LFTemplateField)result))
                    {
                        // A field that still exists but whose definition has changed produces a
                        // warning, not an error, of type METADATA_Changed.
                        base.AddError(new MetadataValidationError(new Exception(Resources.AssignTemplateActivity_FieldDefinitionChanged), fieldData.Field.Name, proxy, ErrorLevel.Warning, context.ConnectionProfile.ConnectionProfile.ProfileName, ValidationErrorType.METADATA_Changed, false), context);
                    }

                    // Values are skipped when the field's multivalue handling is Clear; every
                    // other value is token-checked with IsTokenValid as the extra acceptance rule.
                    if (fieldData.Value != null && fieldData.MultivalueHandling != FieldValue.MultivalueFieldHandling.Clear)
                    {
                        foreach (string fieldValue in fieldData.Value)
                        {
                            base.ValidateTokenString(context, fieldValue, fieldData.Field.Name, IsTokenValid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether a token is valid in a field value regardless of the other tokens available.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="context">The validation context.</param>
        /// <returns>True if the token is the parent token.</returns>
        private static bool IsTokenValid(string tokenName, ValidationContext context)
        {
            // Does a case-insensitive ordinal match against the localized ParentToken name, so the
            // parent token is accepted in field values in any casing; every other name returns
            // false.
            if (string.Equals(tokenName, Resources.ParentToken, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
