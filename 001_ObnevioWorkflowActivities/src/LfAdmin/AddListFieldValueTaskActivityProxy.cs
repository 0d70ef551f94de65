/*
 * Design-time proxy for AddListFieldValueTaskActivity that holds one AddListFieldValueOptions
 * instance and exposes it as the single extra property "Options". That property takes part in
 * name-based get and set, in XML persistence after the base properties, in publishing to the
 * runtime activity, and in validation. When a token is renamed elsewhere in the workflow, the
 * proxy rewrites the matching token names inside the value list and refreshes its property view
 * and summary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.LfAdmin.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.LfAdmin
{
    [DesignerVisible(true)]
    [SRDescription("AddListFieldValue_Desc")]
    [SRDisplayName("AddListFieldValue_Name")]
    [SRBitmap("AddListFieldValue")]
    [ProxyFor(typeof(AddListFieldValueTaskActivity))]
    [HelpTopic("Append List Field Choices")]
    [DefaultProperty("Options")]
    [Designer(typeof(AddListFieldValueValidator), typeof(LFValidatorBase))]
    [CommonWorkflowCategory("CategoryMetadata")]
    [CombinedPropertiesSummary("Options")]
    public class AddListFieldValueTaskActivityProxy: ProfileActivityProxy, ITokenRenamedTarget
    {				
		protected const string OptionsPropertyName = "Options";

        public AddListFieldValueTaskActivityProxy()
        {
            // A new proxy starts with an empty field name and no values, so validation reports
            // both errors until the user fills them in.
            this.options.FieldName = String.Empty;
            this.options.NewValues = new List<string>();
        }

        private AddListFieldValueOptions options = new AddListFieldValueOptions();
		[SRDisplayName("AddListFieldValue_Options_Name")]
		[Sortable(12), EditControl(typeof(AddListFieldValueEditControl), false)]
		public AddListFieldValueOptions Options
		{
			get
			{
				return this.options;
			}
			set
			{
				// The class has no equality operator, so this is a reference comparison. Assigning
				// the same instance again, or changing the current instance in place, raises no
				// change notification.
				if (this.options != value)
				{
					AddListFieldValueOptions oldValue = this.options;
					this.options = value;
					OnPropertyChanged(OptionsPropertyName, oldValue, value);
				}
			}
		}

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, 
            TokenRenamedPart part, object data)
        {
            // The flag keeps the list untouched, and avoids a refresh, when no value referred to
            // the renamed token.
            bool isNameOfPropertyChanged = false;
            List<string> newStrings = new List<string>();
            foreach (string item in this.options.NewValues)
            {
                string newString;
                // Each value is checked on its own. Changed values are replaced and unchanged ones
                // are copied as they are, so the new list keeps the original order and length.
                bool isNameOfStringChanged = ActivityTokenUtil.UpdateNameOfTokens(
                    item
                    ,oldName
                    ,newName
                    ,part
                    ,data
                    ,out newString);

                if (isNameOfStringChanged)
                {
                    newStrings.Add(newString);
                    isNameOfPropertyChanged = true;
                }
                else
                {
                    newStrings.Add(item);
                }
            }

            if (isNameOfPropertyChanged)
            {
                // This changes the existing options object directly and does not go through the
                // Options setter, so the refresh and summary update below stand in for its change
                // notification.
                this.options.NewValues = newStrings;

                this.NotifyPropertyRefresh(OptionsPropertyName, false, false, true);
                this.Description.RefreshSummary();
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base property names come first, and Options is added after them.
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(OptionsPropertyName);
            return list.AsReadOnly();
        }

        public override object GetProperty(string propertyName)
		{
			if (propertyName == OptionsPropertyName)
			{
				return Options;
			}
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // A value of another type makes the cast throw, while null is accepted and stored.
                Options = (AddListFieldValueOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
		{
			base.Publish(publisher);
			publisher.AssignToProperty(this, OptionsPropertyName, Options);
		}
		
        protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);
            // This must stay in step with WriteProperties: base properties first, then the options
            // element. The version and provider are passed as null.
            options.ReadXml(reader, null, null);
        }
		
        protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
			 options.WriteXml(writer, null);
		}

		protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
		{
			// Base validation runs for every property; the options rules below run only when
			// Options is the property being validated.
			base.ValidateProperty(propertyName, collection);
			
			if (propertyName == OptionsPropertyName)
			{
				ValidateProperty_Options(collection);
			}
		}

		protected virtual void ValidateProperty_Options(IValidationErrorCollection collection)
		{
            if (String.IsNullOrEmpty(Options.FieldName))
            {
                collection.AddError(ActivityWarnings.Validation_FieldNotSelected);
            }

            // An empty list counts as all blank. For example, values "" and "  " raise the error,
            // while "" and "A" pass because "A" is not whitespace.
            bool areAllNewValuesBlank = true;
            foreach (string item in Options.NewValues)
	        {
                if (!String.IsNullOrWhiteSpace(item))
                {
                    areAllNewValuesBlank = false;
                    break;
                }
	        }
            if (areAllNewValuesBlank)
            {
                collection.AddError(ActivityWarnings.Validation_NoValuesSpecified);
            }
		}
    }
}
