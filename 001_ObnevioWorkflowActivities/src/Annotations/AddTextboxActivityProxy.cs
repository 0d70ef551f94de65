/*
 * Keeps the editable settings of a text-box annotation activity and hands them to the designer,
 * the published workflow and the saved XML. A single AnnotationOptions object holds all the
 * settings, and TextBoxProtection reads and writes its SecurityType rather than a field of its
 * own. GetProperty, SetProperty and GetPropertyNames expose both properties by name and pass all
 * other names to the base proxy. Publishing and writing always use an invariant-culture clone,
 * while reading converts back to the current culture. A token rename updates the token names
 * inside the text, page range and first custom point, then refreshes the summary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.Annotations.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;

namespace Obnevio.Workflow.Activities.Annotations
{
    /// <summary>
    /// A proxy of the Add Textbox Activity.
    /// </summary>
    /// <remarks>
    /// This proxy implements support for XML serialization, and has no XML
    /// schema as the schema defaults to the schema of the underlying
    /// activity type.
    /// </remarks>
    [Obnevio.Workflow.ComponentModel.ProxyForAttribute(typeof(AddAnnotationTaskActivity))]
    [CommonWorkflowCategory("CategoryObnevio")]
    [HelpTopic(@"Add Text Box")]
    [DesignerVisible(true)]
    [DefaultProperty("AnnotationOptions")]
    [System.ComponentModel.Designer(typeof(AnnotationValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummaryAttribute]
    [SRDescription("AddTextboxActivity_Desc")]
    [SRDisplayName("AddTextboxActivity_Name")]
    [SRBitmap("AddTextBox")]
        public class AddTextboxActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        /// <summary>
        /// These names are the keys matched in GetProperty and SetProperty, listed by
        /// GetPropertyNames and passed to change notifications, so each must stay equal to its
        /// property's name.
        /// </summary>
        protected internal const string AnnotationOptionsPropertyName = "AnnotationOptions";
        protected internal const string AnnotationProtectionPropertyName = "TextBoxProtection";

        /// <summary>
        /// Single store for all settings. Replacing this object through AnnotationOptions also
        /// changes what TextBoxProtection reports, because that property reads
        /// options.Properties.SecurityType.
        /// </summary>
        private AnnotationOptions options = new AnnotationOptions();

        /// <summary>
        /// Constructor for the AddTextboxActivity. Annotation default to the type Textbox, color Yellow.
        /// </summary>
        public AddTextboxActivityProxy()
        {
            // These defaults hold only until ReadProperties replaces the object with the one read
            // from XML.
            options.Type = AnnotationType.Textbox;
            options.Properties.Color = Color.Yellow;
            options.Properties.BorderColor = Color.Black;
        }

        /// <summary>
        /// Textbox options for the annotation.
        /// </summary>
        [Sortable(11)]
        [EditControl(typeof(AddTextboxEditControl), false)]
        [SRDisplayName("AddTextboxActivity_TextboxOptions_Name")]
        public AnnotationOptions AnnotationOptions
        {
            get { return this.options; }
            set
            {
                // Assigning a value that compares equal to the current one raises no change
                // notification.
                if (this.options != value)
                {
                    AnnotationOptions oldOptions = this.options;
                    this.options = value;

                    // Listeners receive both the replaced and the new object.
                    OnPropertyChanged(AnnotationOptionsPropertyName, oldOptions, value);
                }
            }
        }

        /// <summary>
        /// The protection applied to the textbox annotation.
        /// </summary>
        [Sortable(13)]
        [EditControl(
            typeof(EditRadioEnumControl),
            false,
            ConstructorArguments = new object[] { typeof(AnnotationSecurityType) })]
        [SRDisplayName("AddTextBoxActivity_TextBoxProtection_Name")]
        public AnnotationSecurityType TextBoxProtection
        {
            get
            {
                // No backing field: the value lives inside the current options object.
                return this.options.Properties.SecurityType;
            }
            set
            {
                if (this.options.Properties.SecurityType != value)
                {
                    // The old value is captured before the write so the notification can report
                    // it.
                    AnnotationSecurityType oldValue = this.options.Properties.SecurityType;
                    this.options.Properties.SecurityType = value;
                    OnPropertyChanged(AnnotationProtectionPropertyName, oldValue, value);
                }
            }
        }

        #region Properties

        [SRDisplayName("AddTextboxActivity_EntryInformation_Name")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControlAttribute(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary]
        public override EntryInformation82 EntryInformation
        {
            // Both accessors delegate to the base unchanged; the override exists to attach the
            // attributes above.
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        /// <summary>
        /// Information about the newly created textbox annotation. 
        /// </summary>
        [SRDisplayName("Annotation_Binding_Name")]
        [Browsable(false)]
        [BindingSource(true)]
        [TNPropertyToken("AnnotationToken", IsParentToken=true)]
        [TNPropertyToken("AnnotationLeftToken", BindingPath = "Annotation.GetLocationProperty(Left)", Type = typeof(int), MetaTypes = TokenMetaTypes.Array|TokenMetaTypes.Subscribable)]
        [TNPropertyToken("AnnotationTopToken", BindingPath = "Annotation.GetLocationProperty(Top)", Type = typeof(int), MetaTypes = TokenMetaTypes.Array|TokenMetaTypes.Subscribable)]
        public AnnotationInformation Annotation
        {
            // Binding token.
            get { return null; }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Names other than the two handled here fall through to the base proxy.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == AnnotationOptionsPropertyName)
            {
                return this.AnnotationOptions;
            }
            else if (propertyName == AnnotationProtectionPropertyName)
            {
                return this.TextBoxProtection;
            }

            return base.GetProperty(propertyName);
        }


        /// <summary>
        /// The value is cast directly, so an object of the wrong type throws InvalidCastException.
        /// Returns true for the two names handled here and the base result for any other.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == AnnotationOptionsPropertyName)
            {
                this.AnnotationOptions = (AnnotationOptions)value;
                return true;
            }
            else if (propertyName == AnnotationProtectionPropertyName)
            {
                this.TextBoxProtection = (AnnotationSecurityType)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base names come first and this proxy's two names are appended after them.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(AnnotationOptionsPropertyName);
            propertyNames.Add(AnnotationProtectionPropertyName);

            return propertyNames.AsReadOnly();
        }
        #endregion

        /// <summary>
        /// The base publishes first; then the runtime activity's Options property receives an
        /// invariant-culture clone, while the proxy's own copy stays in the current culture.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            AnnotationOptions optionsWorkflow = this.AnnotationOptions.CloneToCulture(CultureInfo.InvariantCulture);
            publisher.AssignToProperty(this, "Options", optionsWorkflow);
            
        }

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Each field is checked independently, and changed becomes true if any one of them was
        /// rewritten, so the refresh below runs at most once.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string result;
            bool changed = false;

            // Text
            if (ActivityTokenUtil.UpdateNameOfTokens(
                options.Properties.Text,
                oldName, newName, part, data,
                out result))
            {
                options.Properties.Text = result;
                changed = true;
            }

            //Page Range
            if (ActivityTokenUtil.UpdateNameOfTokens(
                options.Placement.PageRange,
                oldName, newName, part, data,
                out result))
            {
                options.Placement.PageRange = result;
                changed = true;
            }

            // Custom placement points
            if (options.Placement.PagePart == PagePart.Custom &&
                options.Placement.CustomPoints.Count > 0)
            {
                AnnotationPoint point = options.Placement.CustomPoints[0];

                if (ActivityTokenUtil.UpdateNameOfTokens(
                point.X,
                oldName, newName, part, data,
                out result))
                {
                    point.X = result;
                    changed = true;
                }

                if (ActivityTokenUtil.UpdateNameOfTokens(
                point.Y,
                oldName, newName, part, data,
                out result))
                {
                    point.Y = result;
                    changed = true;
                }
            }

            if (changed)
            {
                // The browser is not refreshed, but the root summary is, with a forced refresh.
                NotifyPropertyRefresh(
                    AnnotationOptionsPropertyName,
                    false, // refresh browser
                    true, // refresh root summary,
                    true); // force refresh

                Description.RefreshSummary();
            }
        }
        
        #endregion


        #region Serialization
        protected override void ReadProperties(XmlReader reader)
        {
            // The base properties are read first, matching the order in which WriteProperties
            // writes them.
            base.ReadProperties(reader);

            AnnotationOptions elem = new AnnotationOptions();
            elem.ReadXml(reader, null, this);

            // Values stored in invariant culture are converted to the current culture for editing.
            this.options = elem.CloneToCulture(CultureInfo.CurrentCulture);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Writes an invariant-culture clone so the saved XML does not depend on the culture of
            // the machine doing the save.
            AnnotationOptions optionsWorkflow = this.options.CloneToCulture(CultureInfo.InvariantCulture);
            optionsWorkflow.WriteXml(writer, null);
        }
        #endregion

        /// <summary>
        /// Adds no checks of its own; all validation comes from the base proxy.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection) {
            base.ValidateProperty(propertyName, collection);
    }
    }
}
