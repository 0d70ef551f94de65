/*
 * Design-time proxy for RetrieveFieldValueTaskActivity that holds the list of fields to retrieve.
 * The list lives inside a RetrieveFieldValueOptions object. Publish assigns that object to the
 * runtime activity's Options property, and ReadProperties and WriteProperties store it after the
 * base properties. GetProperty, SetProperty and GetPropertyNames expose the list under the name
 * FieldNames, and ValidateProperty requires it to be non-empty. GetManagedTokens derives one token
 * name per entry from the field name and its index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    [ProxyFor(typeof(RetrieveFieldValueTaskActivity))]
    [SRDisplayName(@"RetrieveFieldValueActivity_Name")]
    [SRDescription(@"RetrieveFieldValueActivity_Desc")]
    [CommonWorkflowCategory(@"CategoryInfoGathering")]
    [SRBitmap(@"fieldRetrieveValue")]
    [DefaultProperty("FieldNames")]
    [HelpTopic("Retrieve Field Values")]
    [Designer(typeof(RetrieveFieldValidator), typeof(LFValidatorBase))]
    [SRManagedToken(@"RetrieveFieldValueActivity_TemplateToken", typeof(string), true, MetaTypes = TokenMetaTypes.Document | TokenMetaTypes.Folder | TokenMetaTypes.Shortcut)]
    [CombinedPropertiesSummary("ProfileId", "EntryInformation", "FieldNames")]
    public class RetrieveFieldValueActivityProxy : SingleEntryActivityProxy, IManageTokens
    {
        #region Members

        /// <summary>
        /// Name used for the list by GetProperty, SetProperty, GetPropertyNames, validation and
        /// change notification.
        /// </summary>
        protected const string FieldNamesPropertyName = "FieldNames";
        /// <summary>
        /// Backing store for FieldNames; publishing and serialization both go through this object.
        /// </summary>
        private RetrieveFieldValueOptions options = new RetrieveFieldValueOptions();
        #endregion

        #region Properties

        [SRDisplayName("RetrieveFieldValueActivity_FieldName_Name")]
        [SRListSummary("RetrieveFieldValueActivity_Summary_Fields", UseBullets = true)]
        [Obnevio.UI.Properties.PropertyDependency("ProfileId", Obnevio.UI.Properties.PropertyDependencyRequirement.Set)]
        [TypeConverter(typeof(RetrieveFieldValueTypeConverter))]
        [EditControl(typeof(RetrieveFieldsEditControl2), false)]
        [Sortable(11)]
        public List<FieldNameInformation> FieldNames
        {
            get => options.FieldNames;
            set
            {
                // This is a reference comparison. Assigning a different list raises the change
                // notification with the old and new lists, while editing the current list in place
                // raises nothing.
                if (options.FieldNames != value)
                {
                    List<FieldNameInformation> oldValue = options.FieldNames;
                    options.FieldNames = value;
                    OnPropertyChanged(FieldNamesPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("RetrieveFieldValueActivity_EntryInformation_Name")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary]
        public override Workflow.ComponentModel.EntryInformation82 EntryInformation
        {
            get => base.EntryInformation;
            set => base.EntryInformation = value;
        }
        #endregion

        #region Publishing, reading and writing
        public override object GetProperty(string propertyName)
        {
            if (propertyName == FieldNamesPropertyName)
            {
                return FieldNames;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == FieldNamesPropertyName)
            {
                // A value of another type throws InvalidCastException. Null is stored and then
                // reported by ValidateProperty.
                FieldNames = (List<FieldNameInformation>)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base names are copied into a new list so FieldNames can be appended.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(FieldNamesPropertyName);
            return names.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Assigns the options object to the runtime activity's Options property, which
            // GetTaskOptions and ProcessResults read.
            publisher.AssignToProperty(this, "Options", options);
        }

        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Must mirror WriteProperties: base properties first, then the Options element.
            // Version and provider are passed as null.
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }
        #endregion

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // validate field names
            if (propertyName == FieldNamesPropertyName)
            {
                if (this.FieldNames == null || this.FieldNames.Count == 0)
                {
                    // A null or empty list adds an error for this property.
                    collection.AddError(ActivityWarnings.Validation_RetrieveFieldsRequired);
                }
            }
        }

        #region IManageTokens Members

        /// <summary>
        /// Builds one token per list entry, taking the system type and meta type from the field
        /// type. For field "Amount", Index null gives "Amount" and Index 2 gives "Amount_2". Index
        /// 0 gives "Amount_" plus the localized FieldsDialog_All string. Index -3 formats "3" with
        /// the localized FieldNameFromEndTokenFormat string and appends it after "Amount_". A null
        /// list yields no tokens.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            List<Token> tokens = new List<Token>();
            if (this.FieldNames != null)
            {
                foreach (var field in this.FieldNames)
                {
                    // Only Index 0 is flagged List, matching the whole array that SetTokenValue
                    // assigns for it at run time.
                    var tokenType = Obnevio.Workflow.ComponentModel.FieldTypeConverter.ToSystemType(field.FieldType);

                    // determine token flags
                    TokenMetaFlags flags = field.Index == 0
                        ? TokenMetaFlags.List
                        : TokenMetaFlags.None;

                    var tokenMetaType = Obnevio.Workflow.ComponentModel.FieldTypeConverter.ToMetaType(field.FieldType);

                    // determine token name
                    string name = null;
                    if (field.Index == 0)
                    {
                        name = string.Format("{0}_{1}", field.Field, Obnevio.Workflow.Resources.ResourceManager.GetString("FieldsDialog_All", cultureInfo));
                    }
                    else if (field.Index == null)
                    {
                        name = field.Field; // Unnamed token name for retrieving fields
                    }
                    else if (field.Index > 0)
                    {
                        var format = "{0}_{1}";
                        var fieldName = field.Field;
                        var index = field.Index.Value;
                        // The index is formatted with the invariant culture, so the digits don't
                        // depend on the display culture.
                        name = string.Format(format, fieldName, index.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        var format = Obnevio.Workflow.Resources.ResourceManager.GetString("FieldNameFromEndTokenFormat", cultureInfo);

                        // The sign is dropped because the from-end format carries that meaning, so
                        // -3 is shown as 3.
                        var index = Math.Abs(field.Index.Value);
                        var endIndex = string.Format(format, index.ToString(CultureInfo.InvariantCulture));

                        name = string.Format("{0}_{1}", field.Field, endIndex);
                    }

                    // Each token is registered under this activity's SafeName.
                    tokens.Add(new Token(this.SafeName, name, tokenType, null, false, tokenMetaType, flags));
                }
            }
            return tokens;
        }
        #endregion
    }
}
