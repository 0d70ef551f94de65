using System;
using System.Xml;
using System.Globalization;
using System.ComponentModel;
using System.Security.Permissions;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Obnevio.ComponentModel;
using Obnevio.Serialization;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Exchange;
using Obnevio.Workflow.Activities.Exchange.UI;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI.FieldControls;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Represents the designer proxy of an activity that creates an iCalendar file.
    /// </summary>
    [Designer(typeof(ExchangeItemValidator), typeof(LFValidatorBase))]
    [DefaultProperty("Options")]
    [HelpTopic("Create iCalendar File")]
    [ProxyFor(typeof(CreateICalItemActivity))]
    [SRDescription("CreateICalendarItemActivity_Desc")]
    [CommonWorkflowCategory("CategoryDatabase")]
    [SRBitmap("CreateICalFileActivity")]
    [SRDisplayName("CreateICalendarItemActivity_Name")]
    [CombinedPropertiesSummary("Options")]
    [DesignerVisible(true)]
    public class CreateICalItemActivityProxy
        : ActivityProxyEx
        , ITokenRenamedTarget
        , IManageTokens
        , IAdditionalAttachedProperty<WorkflowAttachmentFile>
        , IReassignAttachedProperties<WorkflowAttachmentFile>
        , IHasExchangeItem
    {
        /// <summary>
        /// Options property name.
        /// </summary>
        public const string OptionsPropertyName = "Options";

        /// <summary>
        /// A fresh options object is created per proxy, so instances never share field data; Clone
        /// paths below rely on replacing it rather than mutating a shared one.
        /// </summary>
        private CreateExchangeItemOptions options = new CreateExchangeItemOptions();

        /// <summary>
        /// Creates a blank proxy.
        /// </summary>
        public CreateICalItemActivityProxy()
        {
            // The action is fixed to Create before the item is built; this proxy only ever
            // produces a new iCalendar file.
            options.Action = ActivityAction.Create;

            // The item starts as an iCalendar event, so FieldIsApplicable and the sort order come
            // from that type until the options are replaced.
            options.ExchangeItem = ExchangeItem.CreateExchangeItemInstanceFromItemType(ExchangeItemType.ICalendarEvent);
        }

        /// <summary>Gets the result file obtained as a result of task completion.</summary>
        [Browsable(false)]
        [BindingSource(true)]
        [SRDisplayName("CreateICalItem_ResultFile")]
        [SRPropertyToken("CreateICalItem_ResultFile", IsParentToken = false, MetaTypes = TokenMetaTypes.LfDocument)]
        public virtual FileBookmark ResultFile
        {
            // Always null at design time; the property exists so the result file is offered as a
            // bindable token of LfDocument type.
            get { return null; }
        }

        /// <summary>
        /// Gets the Exchange Item
        /// </summary>
        [Browsable(false)]
        public ExchangeItem ExchangeItem
        {
            get
            {
                return options.ExchangeItem;
            }
        }

        /// <summary>
        /// Gets or Sets the options.
        /// </summary>
        [SRDisplayName("ICalItemProperty_Name")]
        [Sortable(11)]
        [EditControl(typeof(CreateICalItemEditControl), false)]
        public CreateExchangeItemOptions Options
        {
            get { return this.options; }
            set
            {
                // Compares by reference unless the options type overrides the operator, so
                // assigning an edited clone always raises the change notification.
                if (options != value)
                {
                    CreateExchangeItemOptions oldValue = options;
                    options = value;
                    // The old value is captured before the swap so listeners receive both the
                    // previous and the new options.
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets a list of all the ids of the additional attached properties.
        /// </summary>
        [Browsable(false)]
        public string[] AdditionalAttachedPropertyIds
        {
            get
            {
                List<string> ids = new List<string>();
                
                // Without the attachment field, or with no item at all, the result is an empty
                // array rather than null.
                if (Options.ExchangeItem != null && Options.ExchangeItem.HasField(ExchangeItemField.ICalServerAttachments))
                {
                    string[] workflowServerObjectFieldsAsXml = Options.ExchangeItem.GetField(ExchangeItemField.ICalServerAttachments).InvariantData;
                    foreach (string workflowServerObjectFieldAsXml in workflowServerObjectFieldsAsXml)
                    {
                        // Blank entries are skipped because they cannot be parsed as a server
                        // object field; a list like { xml, "", xml } yields two ids.
                        if (!String.IsNullOrWhiteSpace(workflowServerObjectFieldAsXml))
                        {
                            WorkflowServerObjectField workflowServerObjectField = new WorkflowServerObjectField(workflowServerObjectFieldAsXml);
                            ids.Add(workflowServerObjectField.InternalId);
                        }
                    }
                }

                return ids.ToArray();
            }
        }

        /// <summary>
        /// Updates the names of tokens.
        /// </summary>
        /// <param name="fieldValues">The list of fields containing the tokens that want to be renamed.</param>
        /// <param name="oldName">The old name of the token.</param>
        /// <param name="newName">The new name of the token.</param>
        /// <param name="part">The part of the token that was renamed (attribute or name).</param>
        /// <param name="data">The data of the renamed token.</param>
        /// <param name="newFieldValues">The list of fields after renaming; fields without renamed tokens are passed through unchanged.</param>
        /// <returns>True if tokens are updated, false otherwise.</returns>
        public static bool UpdateNameOfTokens(List<ExchangeItemFieldData> fieldValues, string oldName, string newName, TokenRenamedPart part, object data, out List<ExchangeItemFieldData> newFieldValues)
        {
            // Becomes true as soon as any single value in any field had a token renamed.
            bool updated = false;
            newFieldValues = new List<ExchangeItemFieldData>();

            // Output order matches input order, one entry per input field, so callers can map
            // results back by position or by field name.
            foreach (ExchangeItemFieldData fieldValue in fieldValues)
            {
                bool updatedFieldValue = false;
                List<string> newValues = new List<string>();

                string newValue;
                // Every value is carried into newValues, renamed or not, so the field keeps its
                // length; for 3 values with 1 renamed the clone still holds 3.
                foreach (string value in fieldValue.InvariantData)
                {
                    if (ActivityTokenUtil.UpdateNameOfTokens(value, oldName, newName, part, data, out newValue))
                    {
                        newValues.Add(newValue);
                        updatedFieldValue = true;
                    }
                    else
                    {
                        newValues.Add(value);
                    }
                }

                if (updatedFieldValue)
                {
                    // Only changed fields are cloned; unchanged ones are passed by reference, so
                    // callers must not mutate the returned list entries expecting isolation.
                    ExchangeItemFieldData updatedField = fieldValue.Clone();
                    updatedField.InvariantData = newValues.ToArray();
                    newFieldValues.Add(updatedField);
                    updated = true;
                }
                else
                {
                    newFieldValues.Add(fieldValue);
                }
            }

            return updated;
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            List<ExchangeItemFieldData> updatedFields;
            // The fields are copied into a new list so the dictionary is not enumerated while it
            // is updated below.
            if (UpdateNameOfTokens(new List<ExchangeItemFieldData>(options.ExchangeItem.Fields.Values), oldName, newName, part, data, out updatedFields))
            {
                // The options are cloned before writing back, so any holder of the previous
                // options object keeps the old token names.
                options = options.Clone();
                foreach (ExchangeItemFieldData field in updatedFields)
                {
                    // Fields not applicable to the current item type are dropped here rather than
                    // re-added.
                    options.ExchangeItem.SetFieldDataIfApplicable(field);
                }
                // The field is assigned directly instead of through the Options setter, so a
                // refresh and summary rebuild are raised by hand.
                NotifyPropertyRefresh(CreateICalItemActivityProxy.OptionsPropertyName, false, false, true);
                this.Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Returns the value of the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property to return a value for.</param>
        /// <returns>The value of the specified property.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Allows proxy-derived classes to remap validation properties for validation.
        /// </summary>
        /// <param name="propertyName">The name of the property to remap.</param>
        /// <returns>The property name after remapping.</returns>
        protected override string RemapValidationPropertyName(string propertyName)
        {
            // Validation errors reported against an attachment id are shown on the Options
            // property, which is where attachments are edited.
            if (propertyName == "AttachmentId")
            {
                return OptionsPropertyName;
            }

            return base.RemapValidationPropertyName(propertyName);
        }

        /// <summary>
        /// Sets the value of the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property to set the value for.</param>
        /// <param name="value">The value to set.</param>
        /// <returns>true if the value was successfully set; otherwise false.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // The cast throws InvalidCastException for a value of another type rather than
                // returning false.
                Options = (CreateExchangeItemOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets an array containing the names of all the properties for this instance.
        /// </summary>
        /// <returns>An array containing the names of all the properties for this instance.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Options is appended after the base names, so the base list order is preserved.
            return new List<string>(base.GetPropertyNames())
            {
                OptionsPropertyName
            }.AsReadOnly();
        }

        /// <summary>
        /// Writes the current proxy's state to its runtime activity object via the publisher.
        /// </summary>
        /// <param name="publisher">An object oriented interface for setting properties in the loaded workflow using .NET reflection with the default binding.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Base properties are published first; the options are then written to the runtime
            // activity under its own property name.
            base.Publish(publisher);

            publisher.AssignToProperty(
                this,
                CreateExchangeItemActivity.OptionsPropertyName, Options);
        }

        /// <summary>
        /// Writes the properties of a proxy object as XML to the specified Extensible Markup Language (XML) writer.
        /// </summary>
        /// <param name="writer">The writer used for writing properties.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Options are written after the base properties; ReadProperties must read in the same
            // order.
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Reads the properties of a proxy object from the specified Extensible Markup Language (XML) reader.
        /// </summary>
        /// <param name="reader">The reader used for reading properties.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Reads into the existing options object instead of replacing it, so no change
            // notification is raised on load.
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Responds to changes in property values in proxy-derived classes.
        /// </summary>
        /// <param name="property">The name of the modified property.</param>
        /// <param name="oldValue">The old, unvalidated value of the property.</param>
        /// <param name="newValue">The new, unvalidated value of the property.</param>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            if (property == OptionsPropertyName)
            {
                // Raising a refresh lets the editor and summary pick up a wholly replaced options
                // object.
                NotifyPropertyRefresh(CreateICalItemActivityProxy.OptionsPropertyName, false, true);
            }
        }

        /// <summary>
        /// Validates one of the properties of this proxy.
        /// </summary>
        /// <param name="propertyName">The name of the property to validate.</param>
        /// <param name="collection">A collection of errors to which to add errors that occur during validation.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == OptionsPropertyName)
            {
                if (options.ExchangeItem != null)
                {
                    IExchangeFieldValidator validator = new ExchangeFieldValidator();
                    List<ExchangeItemFieldData> fields = options.ExchangeItem.GetFieldsInUse();

                    // An item with no fields at all is one error and stops validation, so no
                    // per-field messages follow.
                    if(fields.Count == 0)
                    {
                        collection.AddError(WER.GetErrorMessage(WerCode.ICalendar_Fields_Empty));
                        return;
                    }

                    foreach (ExchangeItemFieldData field in fields)
                    {
                        // Hidden fields are never validated, even if they hold values.
                        if (!field.IsNotVisibleInUI)
                        {
                            string validationResult = null;

                            if (field.Values.Length > 0)
                            {
                                foreach (string value in field.Values)
                                {
                                    // Only the first failing value of a field is reported, to
                                    // avoid one error per value.
                                    if (!validator.ValidateField(field, value, out validationResult))
                                    {
                                        collection.AddError(validationResult);
                                        break;
                                    }
                                }

                                // Each attachment reference must resolve in the root's attachment
                                // collection and have a positive id; otherwise an error is added
                                // per value.
                                if (field.FieldType == ExchangeItemFieldType.MultipleServerAttachments)
                                {
                                    IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                                    if (container != null)
                                    {
                                        WorkflowAttachmentFileCollection attachments = AttachedPropertyUtils.GetAttachments(container);
                                        if(collection != null)
                                        {
                                            foreach (string value in field.Values)
                                            {
                                                WorkflowServerObjectField workflowServerObjectFieldAsXml = new WorkflowServerObjectField(value);

                                                WorkflowAttachmentFile textReplacement = attachments.GetProperty(workflowServerObjectFieldAsXml.InternalId);

                                                // A missing attachment and one with an id of zero or
                                                // less give different messages; the second names the
                                                // attachment.
                                                if (textReplacement == null)
                                                {
                                                    collection.AddError(WER.FormatErrorMessage(WerCode.TRProperty_InternalID));
                                                }
                                                else if (textReplacement != null && textReplacement.Id <= 0)
                                                {                                      
                                                    collection.AddError(WER.FormatErrorMessage(WerCode.TRProperty_Id, new object[] { textReplacement.Name }));
                                                }
                                            }
                                        }                          
                                    }
                                }
                            }
                            else if(field.Values.Length == 0)
                            {
                                // A field with no values is checked as an empty string, so
                                // required fields report their error.
                                if (!validator.ValidateField(field, String.Empty, out validationResult))
                                {
                                    collection.AddError(validationResult);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A missing item is reported with the same message as an item with no fields.
                    collection.AddError(WER.GetErrorMessage(WerCode.ICalendar_Fields_Empty));
                }
            }
        }

        /// <summary>
        /// Returns tokens that are managed by the current instance.
        /// </summary>
        /// <param name="culture">The culture that is used when generating tokens.</param>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            List<Token> tokens = new List<Token>();

            if(this.Options.ExchangeItem != null)
            {
                // The item-type token is always offered once an item exists, whatever fields are
                // in use.
                tokens.Add(new Token(SafeName, Obnevio.Workflow.Resources.ExchangeItem_TokenName_ItemType, typeof(String), null, false, TokenMetaTypes.String));

                // adding all multi sets of an email address
                foreach (ExchangeItemFieldData field in Options.ExchangeItem.GetFieldsInUse())
                {
                    // Multi-address fields become array tokens, allowing one value per address.
                    if(field.FieldType == ExchangeItemFieldType.MultipleSmtp)
                    {
                        Token token = new Token(SafeName, field.FieldName.ToString(), field.GetFieldObjectType(), null);
                        token.MetaFlags |= TokenMetaFlags.ArrayType;
                        token.SetMetaTypes(TokenMetaTypes.ArrayOfString | TokenMetaTypes.String, true);
                        tokens.Add(token);
                    }

                    if(field.FieldName == ExchangeItemField.ICalSummary)
                    {
                        // The summary field is exposed under the token name "Subject", not its
                        // field name.
                        Token token = new Token(SafeName, "Subject", field.GetFieldObjectType(), null);
                        token.SetMetaTypes(TokenMetaTypes.String, true);
                        tokens.Add(token);
                    }

                    if(field.FieldName == ExchangeItemField.ICalFileName)
                    {
                        // The file name token is also a bookmark, so it can be used where a
                        // document reference is expected.
                        Token token = new Token(SafeName, "File Name", field.GetFieldObjectType(), null);
                        token.SetMetaTypes(TokenMetaTypes.String | TokenMetaTypes.Bookmark, true);
                        tokens.Add(token);
                    }
                }
            }

            return tokens;
        }

        /// <summary>
        /// Reassigns the attached property and returns true if a property reassigned.
        /// </summary>
        /// <param name="oldPropertyId">The internal id of the old attached property.</param>
        /// <param name="newPropertyId">The internal id of the new attached property.</param>
        public bool ReassignProperty(string oldPropertyId, string newPropertyId)
        {
            // Without a root attachment container, nothing can be resolved and the method returns
            // false.
            IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
            WorkflowAttachmentFileCollection attachments = null;
            if (container != null)
            {
                attachments = AttachedPropertyUtils.GetAttachments(container);
            }

            if (attachments != null && Options.ExchangeItem != null && Options.ExchangeItem.HasField(ExchangeItemField.ICalServerAttachments))
            {
                string[] icalServerAttachments = Options.ExchangeItem.GetFieldValuesOrNull(ExchangeItemField.ICalServerAttachments);

                if(icalServerAttachments != null)
                {
                    bool replaceOccured = false;
                    List<string> workflowServerObjectFields = new List<string>();
                
                    for (int i = 0; i < icalServerAttachments.Length; i++)
                    {
                        string workflowServerObjectFieldAsXml = icalServerAttachments[i];
                        // Blank entries are dropped from the rebuilt list, so a successful
                        // reassignment also removes them.
                        if (!String.IsNullOrWhiteSpace(workflowServerObjectFieldAsXml))
                        {
                            WorkflowServerObjectField workflowServerObjectField = new WorkflowServerObjectField(workflowServerObjectFieldAsXml);
                            if (workflowServerObjectField.InternalId == oldPropertyId)
                            {
                                WorkflowAttachmentFile replacedAttachmentFile = attachments.GetProperty(newPropertyId);
                                // If the new id does not resolve, the matching entry is dropped
                                // from the list, yet the list is only applied when some other
                                // match succeeded.
                                if (replacedAttachmentFile != null)
                                {
                                    // replace old workflow file with id of new one
                                    replaceOccured = true;

                                    workflowServerObjectField.InternalId = newPropertyId;
                                    workflowServerObjectField.DisplayName = replacedAttachmentFile.Name;
                                    workflowServerObjectField.Id = replacedAttachmentFile.Id;

                                    workflowServerObjectFields.Add(workflowServerObjectField.GetAsXml());
                                }
                            }
                            else
                            {
                                workflowServerObjectFields.Add(workflowServerObjectField.GetAsXml());
                            }
                        }
                    }

                    // The field is only rewritten when at least one entry was replaced; otherwise
                    // the options stay untouched.
                    if (replaceOccured)
                    {
                        // A clone is edited and assigned through the setter so the change
                        // notification fires and the old options stay intact.
                        CreateExchangeItemOptions ops = options.Clone();
                        ops.ExchangeItem.SetField(ExchangeItemField.ICalServerAttachments, workflowServerObjectFields.ToArray());
                        this.Options = ops;
                    
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
