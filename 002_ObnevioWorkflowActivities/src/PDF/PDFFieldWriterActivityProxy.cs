/*
 * Configures the activity that fills out PDF form fields. It adds FlattenFields and
 * AdvancedOptions as properties, but both are stored inside the shared options object and not in
 * fields of their own. It also offers one boolean match token. Validation requires at least one
 * selected field or group, and the severity of that rule depends on FlattenFields. Publishing
 * copies appearance, non-breaking-space and advanced settings onto the generated field activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Design;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.PDF.UI;
using Obnevio.Workflow.UI;
using ComponentModel = Obnevio.Workflow.ComponentModel;
using static Obnevio.Workflow.Resources;
using UI = Obnevio.Workflow.Activities.PDF.UI;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.PDF
{
    [SRDisplayName("PDFFieldWriterActivity_Name")]
    [SRDescription("PDFFieldWriterActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("pdfFieldWriter")]
    [HelpTopic("Fill Out PDF Form")]
    [DefaultProperty(OptionsPropertyName)]
    [CombinedPropertiesSummary(new string[] { nameof(ProfileId), nameof(EntryInformation), OptionsPropertyName })]
    public class PDFFieldWriterActivityProxy : PDFFieldActivityProxyBase
    {
        protected const string FlattenFieldsPropertyName = "FlattenFields";
        protected const string AdvancedOptionsPropertyName = "AdvancedOptions";

        #region Implements
        /// <summary>
        /// Gets or sets a collection of form fields that should be filled by this field writer activity.
        /// </summary>
        [Sortable(11)]
        [DefaultVisible(true)]
        [EditControl(typeof(PDFFormFieldsEditControl),
            ConstructorArguments = new object[] { PDFFormFieldEditMode.ForFieldWriter },
            UseDefaultEditControl = false)]
        [PDFFormFieldOptionsSummary]
        [SRDisplayName("PDFFieldActivity_SamplePDFForm_Name")]
        public override PDFFormFieldOptions Options
        {
            // Overridden only to attach the field-writer edit control and summary; storage and
            // notification stay in the base.
            get => base.Options;
            set => base.Options = value;
        }

        /// <summary>
        /// Gets or sets whether or not this activity should flatten the fields as part of the writing process.
        /// </summary>
        [Sortable(12)]
        [DefaultVisible(true)]
        [EditControl(typeof(EditCheckboxControl), false, ShowInstructions = false)]
        [SRDisplayName("PDFFieldActivity_Flatten_Name")]
        [SRInstructions("PDFFieldActivity_Flatten_Text")]
        public bool FlattenFields
        {
            // Reads and writes through base.Options, which must be non-null. The shared options
            // instance is edited in place, so only the FlattenFields change is raised, not an
            // Options change.
            get => base.Options.FlattenFields;
            set
            {
                if (FlattenFields != value)
                {
                    var oldValue = FlattenFields;
                    base.Options.FlattenFields = value;
                    OnPropertyChanged(FlattenFieldsPropertyName, oldValue, value);
                }
            }
        }
        /// <summary>
        /// Gets or sets whether options on how to fill out the PDF document.
        /// </summary>
        [Sortable(12)]
        [SRCategory("Advanced")]
        [EditControl(typeof(UI.PDFAdvancedPanelEditControl), UseDefaultEditControl = false)]
        [SRDisplayName("PDFAdvancedProperties_Name")]
        public PDFFieldActivityAdvancedOptions AdvancedOptions
        {
            get => base.Options.AdvancedOptions;
            set
            {
                // Calls Equals on the current value, so AdvancedOptions must already be non-null.
                // Assigning an equal value raises no change.
                if(!AdvancedOptions.Equals(value))
                {
                    var oldValue = AdvancedOptions;
                    base.Options.AdvancedOptions = value;
                    OnPropertyChanged(AdvancedOptionsPropertyName, oldValue, value);
                }
            }
        }
        protected override PDFFormFieldTaskType TaskType
        {
            get
            {
                return PDFFormFieldTaskType.FieldWriter;
            }
        }
        // Offers one boolean token named after SafeName whenever options exist. Its display name
        // comes from resources in the requested culture.
        public override IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            List<Token> tokens = new List<Token>();
            if (this.Options != null)
            {
                tokens.Add(new Token(this.SafeName, Obnevio.Workflow.Resources.ResourceManager.GetString("PDFMatchTokenName", cultureInfo), typeof(bool), null, false, TokenMetaTypes.TypeBoolean | TokenMetaTypes.OutputLevelError | TokenMetaTypes.MetadataLevelError | TokenMetaTypes.WorkflowLevelError));
            }
            return tokens;
        }

        /// <summary>
        /// Gets a collection of non-editable property names for this activity. 
        /// </summary>
        /// <returns>
        /// A ReadOnlyCollection of string names of all non-editable properties in this activity.
        /// </returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Listing both names lets generic GetProperty and SetProperty callers find them.
            return new List<string>(base.GetPropertyNames())
            {
                FlattenFieldsPropertyName, AdvancedOptionsPropertyName,
            }.AsReadOnly();
        }
        /// <summary>
        /// Gets the value of the non-editable property.
        /// </summary>
        /// <param name="propertyName">The name of the non-editable property to return.</param>
        /// <returns>
        /// The value of the property.
        /// </returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == FlattenFieldsPropertyName)
            {
                return this.FlattenFields;
            }
            if (propertyName == AdvancedOptionsPropertyName)
            {
                return this.AdvancedOptions;
            }
            return base.GetProperty(propertyName);
        }
        /// <summary>
        /// Sets the value of a non-editable property.
        /// </summary>
        /// <param name="propertyName">The name of the property to set.</param>
        /// <param name="value">The new value of the property.</param>
        /// <returns></returns>
        /// <remarks>Subclass should implement this method when there are read-only properties</remarks>
        public override bool SetProperty(string propertyName, object value)
        {
            // Casting null to bool throws, so a value must always be supplied for FlattenFields.
            if (propertyName == FlattenFieldsPropertyName)
            {
                this.FlattenFields = (bool)value;
                return true;
            }
            if (propertyName == AdvancedOptionsPropertyName)
            {
                this.AdvancedOptions = (PDFFieldActivityAdvancedOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }
        // This runs after the base checks, even if the base returned early for a missing
        // attachment. When no field is selected and there are no groups, it adds a warning if
        // flattening is on and an error otherwise.
        protected override void ValidatePDFProperty(IValidationErrorCollection collection)
        {
            base.ValidatePDFProperty(collection);
            if (this.Options != null)
            {
                if (!Options.PDFFields.Exists(delegate (PDFFieldProxy field) { return field.Selected; })
                && Options.PDFGroups.Count == 0)
                {
                    if (FlattenFields)
                    {
                        collection.AddWarning(Validation_PDFFieldRequired, PDFFieldActivity_SamplePDFForm_Name);
                    }
                    else
                    {
                        collection.AddError(Validation_PDFFieldRequired, PDFFieldActivity_SamplePDFForm_Name);
                    }
                }
            }
        }
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == FlattenFieldsPropertyName)
            {
                // The missing-field rule depends on FlattenFields, so changing it re-validates
                // Options and updates the severity of that message.
                RefreshPropertyValidationErrors(OptionsPropertyName);
            }
            else if (propertyName == AdvancedOptionsPropertyName)
            {
                // Embedding a custom font requires a font name; an empty or null name is an error.
                if (this.Options != null
                    && this.Options.EmbedCustomFont
                    && String.IsNullOrEmpty(this.Options.CustomFont))
                {
                    collection.AddError(Validation_MissingFontValue);
                }
            }
        }
        protected override void PublishPDFFieldActivityProperties(PDFFieldActivityProxy pdfActivityProxy)
        {
            // These settings are copied before the base hook runs. AdvancedOptions is assigned as
            // the same object, not a copy.
            pdfActivityProxy.Options.GenerateAppearances = this.Options.GenerateAppearances;
            pdfActivityProxy.Options.ReplaceNonBreakingSpaces = this.Options.ReplaceNonBreakingSpaces;
            pdfActivityProxy.Options.AdvancedOptions = this.Options.AdvancedOptions;
            base.PublishPDFFieldActivityProperties(pdfActivityProxy);
        }
        #endregion



    }
}
