/*
 * Checks at design time that the field named in an AddListFieldValue activity exists and is a List
 * field, and adds an error to the validation context otherwise.
 */
using System;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.LfAdmin
{
    public class AddListFieldValueValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            AddListFieldValueTaskActivityProxy proxy = context.Proxy as AddListFieldValueTaskActivityProxy;

            // Returning here also skips base.Validate, which runs only for AddListFieldValue
            // proxies.
            if (proxy == null)
                return;

            string listFieldName = proxy.Options.FieldName;

            if (!string.IsNullOrEmpty(listFieldName))
            {
                SetAction(context.Form, Workflow.MetadataType.Field, listFieldName);

                // The cache lookup yields either the template field or a MetadataValidationError
                // saying why it could not be got, so both shapes are tested below.
                object field = ValidationCacheHelper.GetField(listFieldName, context.ConnectionProfile, context.Proxy, context.Cache);

                if (field is LFTemplateField && ((LFTemplateField)field).Type != LFFieldType.List)
                    AddError(new MetadataValidationError(WER.GetValidationError(WFErr.NotAListField, listFieldName), context.Proxy, ErrorLevel.Error), context);
                else if (field is MetadataValidationError)
                    AddError(((MetadataValidationError)field), context);
            }
            base.Validate(context);
        }
    }
}
