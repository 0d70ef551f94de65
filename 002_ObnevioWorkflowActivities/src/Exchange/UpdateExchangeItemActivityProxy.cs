/*
 * Design-time counterpart of UpdateExchangeItemActivity. It holds editable
 * CreateExchangeItemOptions with Action set to Update, exposes them and AssignTo through
 * GetProperty and SetProperty, writes and reads them as XML, and publishes Options into the
 * runtime activity. The item's field set follows the activity that the ExchangeItemReference
 * binding points to: reading ExchangeItemReference rebuilds options.ExchangeItem for the bound
 * item type and carries over the fields that fit. Token renames rewrite field data, and
 * display-name changes of the bound activity refresh the summary. ValidateProperty checks the
 * binding, each visible field in use, and AssignTo.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.Activities.Exchange.UI;
    using Obnevio.Workflow.Activities.UI;
    using Obnevio.Workflow.Common;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// The summary combines the bound target's name with the options.
    /// </summary>
    [CombinedPropertiesSummary(new string[] { ExchangeItemTargetPropertyName, OptionsPropertyName })]
    [ProxyFor(typeof(UpdateExchangeItemActivity))]
    [SRDisplayName("UpdateExchangeItemActivity_Name")]
    [SRCategory("CategoryExchange")]
    [SRDescription("UpdateExchangeItemActivity_Desc")]
    [SRBitmap("UpdateExchangeItemActivity")]
    [DefaultProperty(OptionsPropertyName), HelpTopic("Update Exchange Item"), DesignerVisible(true)]
    [Designer(typeof(ExchangeItemValidator), typeof(LFValidatorBase))]
    public class UpdateExchangeItemActivityProxy : 
        ActivityProxyEx, ISupportBindingValidation, ITokenRenamedTarget, IManageTokens, IHasExchangeItem
    {
        public const string ExchangeItemReferencePropertyName = "ExchangeItemReference";
        public const string OptionsPropertyName = "Options";
        public const string ExchangeItemTargetPropertyName = "ExchangeItemTarget";
        public const string AssignToPropertyName = "AssignTo";

        // Never replaced with null by this class's own code paths, but its ExchangeItem stays null
        // until a binding to an activity with an item is read.
        private CreateExchangeItemOptions options = new CreateExchangeItemOptions();

        public UpdateExchangeItemActivityProxy() : base()
        {
            // Required so that OnAnyActivityDisplayNameChanged is raised when other activities are
            // renamed.
            this.SubscribeToAnyActivityDisplayNameChanged = true;
            options.Action = ActivityAction.Update;
        }

        [Browsable(false)]
        public ExchangeItem ExchangeItem
        {
            get
            {
                return options.ExchangeItem;
            }
        }

        [SRDisplayName("UpdateExchangeItem_Item_Name")]
        [EditControl(typeof(BindingEditControl), new object[] { typeof(ExchangeItemReference) }, false)]
        [BindingTarget(true), Sortable(11)]
        [SRPropertyToken(null, IsParentToken = true, UseParentTokenName = false)]
        public ExchangeItemReference ExchangeItemReference
        {
            // Reading this property never yields a reference; it returns null. Its work is to
            // bring options.ExchangeItem in line with the options of the bound activity.
            get
            {
                ActivityBindingProxy binding = GetBinding(ExchangeItemReferencePropertyName);
                if (binding != null && binding.BoundActivityProxy != null)
                {
                    CreateExchangeItemOptions boundOptions = binding.BoundActivityProxy.GetProperty(OptionsPropertyName) as CreateExchangeItemOptions;
                    if (boundOptions != null && boundOptions.ExchangeItem != null)
                    {
                        ExchangeItemType exchangeType = boundOptions.ExchangeItem.ItemType;
                        // The item is rebuilt only when it is missing or its type differs from the
                        // bound item's type. An item of the same type keeps its current fields
                        // untouched.
                        if (options.ExchangeItem == null || options.ExchangeItem.ItemType != exchangeType)
                        {
                            ExchangeItem newOptions = ExchangeItem.CreateExchangeItemInstanceFromItemType(exchangeType);

                            if (options.ExchangeItem != null)
                            {
                                // Each field in use is offered to the new item, and
                                // SetFieldDataIfApplicable decides which fields the new type
                                // accepts.
                                foreach (ExchangeItemFieldData fieldData in options.ExchangeItem.GetFieldsInUse())
                                {
                                    newOptions.SetFieldDataIfApplicable(fieldData);
                                }
                            }
                            options.ExchangeItem = newOptions;
                            this.NotifyPropertyRefresh(OptionsPropertyName, refreshSummary: true, refreshBindings: false, refreshUI: true);
                        }
                        // This return skips the clearing below, so a matching item stays as it is.
                        return null;
                    }
                }
                // With no binding, no resolved bound proxy, or bound options without an item, the
                // item is cleared. Options validation then reports ExchangeItemNotSpecified.
                options.ExchangeItem = null;
                return null;
            }
        }

        [SRDisplayName("Exchange_Item")]
        [EditControl(typeof(UpdateExchangeItemEditControl), false)]
        [Sortable(13)]
        public CreateExchangeItemOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                // The comparison is by instance: assigning the current object again raises no
                // change event.
                if (this.options != value)
                {
                    CreateExchangeItemOptions oldValue = this.options;
                    this.options = value;
                    this.OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        [EditControl(typeof(AssignToEditControl), false)]
        [Sortable(15)]
        [SRDisplayName("ExchangeItemAssignTo_Property_Name")]
        [SRInstructions("ExchangeItemAssignTo_Property_Instructions")]
        public string AssignTo
        {
            get
            {
                // AssignTo lives on the options object, so replacing Options also replaces the
                // AssignTo value.
                return options.AssignToProperty;
            }
            set
            {
                if (options.AssignToProperty != value)
                {
                    string oldValue = options.AssignToProperty;
                    // Options and options refer to the same object, so this writes into the field
                    // shown above.
                    this.Options.AssignToProperty = value;
                    this.OnPropertyChanged(AssignToPropertyName, oldValue, value);
                    RefreshRootSummary();
                }
            }
        }

        [Browsable(false)]
        public string ExchangeItemTarget
        {
            // Gives the proxy's display name when the bound activity is resolved, and otherwise
            // the raw BoundActivity value. It gives an empty string when there is no binding.
            get
            {
                ActivityBindingProxy binding = GetBinding(ExchangeItemReferencePropertyName);
                if (binding != null)
                {
                    if (binding.BoundActivityProxy == null)
                    {
                        return binding.BoundActivity;
                    }
                    return binding.BoundActivityProxy.DisplayName;
                }
                return string.Empty;
            }
        }
        // Asking for ExchangeItemReference by name also runs that getter's re-sync and returns
        // null.
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            else if (propertyName == ExchangeItemReferencePropertyName)
            {
                return this.ExchangeItemReference;
            }
            else if (propertyName == AssignToPropertyName)
            {
                return AssignTo;
            }
            else if (propertyName == ExchangeItemTargetPropertyName)
            {
                return ExchangeItemTarget;
            }

            return base.GetProperty(propertyName);
        }


        // Only Options and AssignTo can be set here; other names go to the base. A value of the
        // wrong type throws InvalidCastException from the cast.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                this.Options = (CreateExchangeItemOptions)value;
                return true;
            }
            if (propertyName == AssignToPropertyName)
            {
                this.AssignTo = (string)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            return new List<string>(base.GetPropertyNames()) { OptionsPropertyName, 
                                                               ExchangeItemReferencePropertyName, AssignToPropertyName }.AsReadOnly();
        }

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[] { ExchangeItemReferencePropertyName };
        }

        // The array holds the binding even when GetBinding returned null.
        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == ExchangeItemReferencePropertyName)
            {
                ActivityBindingProxy binding = GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == ExchangeItemReferencePropertyName)
            {
                return new Type[] { typeof(ExchangeItemReference) };
            }
            return null;
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Copies Options into the runtime activity's Options property, whose registered name
            // is the same "Options" string.
            publisher.AssignToProperty(this, UpdateExchangeItemActivity.OptionsPropertyName, Options);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // The options XML follows the base properties, and ReadProperties reads them in the
            // same order, so both methods must keep that order.
            this.options.WriteXml(writer);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads into the existing options instance without replacing it, so no
            // property-changed event is raised.
            this.Options.ReadXml(reader, null, null);
        }

        // Rewrites token references in each field's InvariantData and returns true if any entry
        // changed. The input list and its fields are left unchanged. A changed field is cloned
        // with its new data, and an unchanged field is passed on as the same instance. For
        // example, with fields A and B where only A's second entry names the renamed token, the
        // result is a clone of A carrying the new data plus the original B, and the method returns
        // true.
        public static bool UpdateNameOfTokens(List<ExchangeItemFieldData> fieldValues, string oldName, string newName, TokenRenamedPart part, object data, out List<ExchangeItemFieldData> newFieldValues)
        {
            bool modified = false;
            newFieldValues = new List<ExchangeItemFieldData>();

            foreach (ExchangeItemFieldData fieldValue in fieldValues)
            {
                bool wasModified = false;
                List<string> invariantNewData = new List<string>();
                foreach (string data_old in fieldValue.InvariantData)
                { 
                    string data_new;
                    if (ActivityTokenUtil.UpdateNameOfTokens(data_old, oldName, newName, part, data, out data_new))
                    {
                        invariantNewData.Add(data_new);
                        wasModified = true;
                        continue;
                    }
                    invariantNewData.Add(data_old);
                }

                if (wasModified)
                {
                    ExchangeItemFieldData newFieldValue = fieldValue.Clone();
                    newFieldValue.InvariantData = invariantNewData.ToArray();
                    newFieldValues.Add(newFieldValue);
                    modified = true;
                    continue;
                }
                newFieldValues.Add(fieldValue);
            }
            return modified;
        }
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            List<ExchangeItemFieldData> newFieldValues;
           
            // Nothing happens when there is no item or no field refers to the renamed token.
            if (options.ExchangeItem != null && UpdateNameOfTokens(new List<ExchangeItemFieldData>(options.ExchangeItem.Fields.Values), oldName, newName, part, data, out newFieldValues))
            {
                // The field is replaced by a clone and not assigned through the Options setter.
                // That is why NotifyPropertyRefresh is called below instead of OnPropertyChanged.
                options = options.Clone();
                foreach (ExchangeItemFieldData fieldValues in newFieldValues)
                {
                    // Every field is written back, not only the changed ones, since the list holds
                    // them all.
                    options.ExchangeItem.SetFieldDataIfApplicable(fieldValues);
                }
                NotifyPropertyRefresh(OptionsPropertyName, false, false, true);

                Description.RefreshSummary();
            }
        }
    
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
       

            if (propertyName == ExchangeItemReferencePropertyName)
            {
                // Without a binding, only the not-selected error is added and the binding checks
                // are skipped.
                if (GetBinding(ExchangeItemReferencePropertyName) == null)
                {
                    collection.AddError(Resources.Exchange_ReferenceItem_NotSelected);
                    return;
                }

                IEnumerable<string> bindingErrors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.None);
                collection.AddErrors(bindingErrors);
            }

            if (propertyName == OptionsPropertyName)
            {
                if (options.ExchangeItem != null)
                {
                    IExchangeFieldValidator fieldValidator = new ExchangeFieldValidator();
                    // EditMode is set for the field checks here, but not for the AssignTo check
                    // below.
                    fieldValidator.EditMode = true;
                    foreach (ExchangeItemFieldData fieldValue in options.ExchangeItem.GetFieldsInUse())
                    {
                        // Fields hidden in the UI are not validated.
                        if (fieldValue.IsNotVisibleInUI)
                        {
                            continue;
                        }
                  
                        string message = null;
                        // A single value is checked once. With several values, checking stops at
                        // the first failure, so each field adds at most one error. With no values,
                        // the empty string is checked, so an empty field still goes through the
                        // validator.
                        if (fieldValue.Values.Length == 1 )
                        {
                            if (!fieldValidator.ValidateField(fieldValue, fieldValue.Values[0], out message))
                            {
                                collection.AddError(message);
                            }
                        }
                        else if (fieldValue.Values.Length > 1)
                        {
                            foreach (string value in fieldValue.Values)
                            {
                                if (!fieldValidator.ValidateField(fieldValue, value, out message))
                                {
                                    collection.AddError(message);
                                    break;
                                }
                            }

                        }
                        else if (fieldValue.Values.Length == 0)
                        {
                            if (!fieldValidator.ValidateField(fieldValue, string.Empty, out message))
                            {
                                collection.AddError(message);
                            }
                        }
                    }
                }
                else
                {
                      // With no item, the field checks cannot run, and this is the only error
                      // added for Options.
                      collection.AddError(WER.GetErrorMessage(WER.Error.ExchangeItemNotSpecified));
                      return;
                }
            }
            
            else if (propertyName == AssignToPropertyName)
            {
                IExchangeFieldValidator fieldValidator = new ExchangeFieldValidator();
                // AssignTo is checked only when it is non-empty and an item exists. The check is
                // against the item's AssignTo field.
                if (!string.IsNullOrEmpty(this.AssignTo) && options != null && options.ExchangeItem != null)
                {
                    string message;
                    ExchangeItemFieldData assignToField = options.ExchangeItem.GetField(ExchangeItemField.AssignTo, true);

                    if (!fieldValidator.ValidateField(assignToField, this.AssignTo, out message))
                    {
                        collection.AddError(message);
                    }
                }
            }

        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, Obnevio.ChangedEventArgs<string> e)
        {
            ActivityBindingProxy bindingProxy = GetBinding(ExchangeItemReferencePropertyName);
            // Only a rename of the activity that the reference is bound to refreshes the reference
            // and the summary. The base handler runs in every case.
            if (bindingProxy != null && bindingProxy.BoundActivityProxy == activity)
            {
                NotifyPropertyRefresh(ExchangeItemReferencePropertyName, true, false, false);
                Description.RefreshSummary();
            }

            base.OnAnyActivityDisplayNameChanged(activity, e);
        }

        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            // The name "was updated" must match the string
            // UpdateExchangeItemActivity.ProcessResults uses when it sets the token.
            return new List<Token>() { new Token(base.SafeName, "was updated", typeof(bool)) };
        }
    }
}
