/*
 * Design-time check for activities that carry an item description: after the base checks, every
 * value of every field in use is validated as a token string under the field's display name, and
 * each configured server attachment is matched against the attachments defined on the root
 * activity, reporting unparseable or unknown entries and any cached validation error for known
 * ones.
 */
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI.FieldControls;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Exchange
{
    public class ExchangeItemValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            // Proxies that do not implement IHasExchangeItem get only the base validation.
            if (context.Proxy is IHasExchangeItem)
            {
                ExchangeItem item = (context.Proxy as IHasExchangeItem).ExchangeItem;
                if (item != null)
                {
                    List<ExchangeItemFieldData> fields = item.GetFieldsInUse();
                    foreach (ExchangeItemFieldData field in fields)
                    {
                        if (field.Values.Length > 0)
                        {
                            foreach (string value in field.Values)
                            {
                                ValidateTokenString(context, value, field.GetDisplayName());
                            }
                        }
                    }
                }

                if (item != null && item.HasField(ExchangeItemField.ICalServerAttachments))
                {
                    // Attachment checks run only when the root activity is an attached-property
                    // container that defines attachments; otherwise no attachment errors are
                    // reported.
                    var container = context.Proxy.RootActivity as IAttachedPropertyContainer;
                    if (container != null)
                    {
                        var attachments = item.GetField(ExchangeItemField.ICalServerAttachments, true);
                        var definedAttachments = AttachedPropertyUtils.GetAttachments(container, false);
                        if (definedAttachments != null)
                        {
                            for (int i = 0; i < attachments.InvariantData.Length; i++)
                            {
                                WorkflowServerObjectField value = new WorkflowServerObjectField(attachments.InvariantData[i]);
                                // An entry whose parsed InternalId is empty cannot be looked up
                                // and gets the same parse-problem error used for unknown ids.
                                if (string.IsNullOrEmpty(value.InternalId))
                                {
                                    AddError(ActivityWarnings.Validation_ICalendarServerAttachmentParseProblem, context.Proxy, ErrorLevel.Error, false);
                                }
                                else
                                {
                                    // The action field name is set before the lookup, so a cached
                                    // error is shown against that attachment. An id missing from
                                    // the defined attachments is an error.
                                    var bookmark = definedAttachments.GetProperty(value.InternalId);
                                    if (bookmark == null)
                                    {
                                        AddError(ActivityWarnings.Validation_ICalendarServerAttachmentParseProblem, context.Proxy, ErrorLevel.Error, false);
                                        // Skips the cache lookup, so an unknown id produces only
                                        // this one error.
                                        continue;
                                    }
                                    SetAction(context.Form, MetadataType.ActionFieldName, value.DisplayName);
                                    var validationResult = ValidationCacheHelper.GetAttachment(bookmark.Name, bookmark.Id, context.Proxy, context.Cache);
                                    // Only a MetadataValidationError result is reported; any other
                                    // cached result adds nothing.
                                    if (validationResult is MetadataValidationError)
                                    {
                                        AddError((MetadataValidationError)validationResult, context);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
