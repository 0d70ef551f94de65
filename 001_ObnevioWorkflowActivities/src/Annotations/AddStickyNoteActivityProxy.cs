using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Annotations;
using Obnevio.Workflow.Activities.Annotations.Runtime;
using Obnevio.Workflow.Activities.Annotations.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Resources = Obnevio.Workflow.Resources;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Annotations
{
    [SRDisplayName("AddStickyNoteActivity_Name")]
    [SRDescription("AddStickyNoteActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("AddStickyNote")]
    [DesignerVisible(true)]
    [DefaultProperty("AnnotationOptions")]
    [HelpTopic("Add Sticky Note")]
    [Designer(typeof(AnnotationValidator), typeof(LFValidatorBase))]
    [ProxyFor(typeof(AddAnnotationTaskActivity))]
    [CombinedPropertiesSummary]
    public class AddStickyNoteActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        protected internal const string AnnotationOptionsPropertyName = "AnnotationOptions";
        protected internal const string AnnotationProtectionPropertyName = "StickyNoteProtection";
        private AnnotationOptions options = new AnnotationOptions();

        /// <summary>
        /// Create a new AddStickyNoteActivityProxy.
        /// </summary>
        public AddStickyNoteActivityProxy()
        {
            // A new proxy starts as a yellow sticky note. AnnotationOptions defaults to StickyNote
            // already, so the type is set here to keep this activity's type explicit.
            this.options.Type = AnnotationType.StickyNote;
            this.options.Properties.Color = System.Drawing.Color.Yellow;
        }

        /// <summary>
        /// Options used to configure a new Sticky Note annotation.  Uses the <see cref="Obnevio.Workflow.Activities.Annotations.UI.AddStickyNoteEditControl"/>.
        /// </summary>
        [Sortable(11)]
        [SRDisplayName("AddStickyNoteActivity_StickyNoteOptions_Name")]
        [EditControl(typeof(AddStickyNoteEditControl), false)]
        public AnnotationOptions AnnotationOptions
        {
            get
            {
                return this.options;
            }
            set
            {
                // The change notification fires only when a different instance is assigned.
                // Changes made inside the same options object do not raise it.
                if (this.options != value)
                {
                    AnnotationOptions old = this.options;
                    this.options = value;
                    OnPropertyChanged(AddStickyNoteActivityProxy.AnnotationOptionsPropertyName, old, value);
                }
            }
        }

        /// <summary>
        /// This property specifies if the sticky note will be seen by everyone
        /// or only the audit trail administrator and the person that created the
        /// document. Can be updated by the Set Sticky Note Properties activity.
        /// </summary>
        [Sortable(13)]
        [SRDisplayName("AddStickyNoteActivity_StickyNoteProtection_Name")]
        [EditControl(typeof(EditRadioEnumControl), false, ConstructorArguments = new object[] { typeof(AnnotationSecurityType) })]
        public AnnotationSecurityType StickyNoteProtection
        {
            get
            {
                return this.options.Properties.SecurityType;
            }
            set
            {
                // Protection is stored inside the options' properties, not in a field of its own,
                // so this property and AnnotationOptions share one value.
                if (this.options.Properties.SecurityType != value)
                {
                    AnnotationSecurityType old = this.options.Properties.SecurityType;
                    this.options.Properties.SecurityType = value;
                    OnPropertyChanged(AddStickyNoteActivityProxy.AnnotationProtectionPropertyName, old, value);
                }
            }
        }

        /// <summary>
        /// EntryInformation property with EditControl and SingleEntrySummary attributes.
        /// <see cref="Obnevio.Workflow.UI.EntryInformationEditControl"/>
        /// </summary>
        [SRDisplayName("AddStickyNoteActivity_EntryInformation_Name")]
        [Sortable(80)]
        [BindingTarget(normalTokens: true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary]// required to show entry information
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return base.EntryInformation;
            }
            set
            {
                base.EntryInformation = value;
            }
        }

        /// <summary>
        /// Gets the runtime task Annotation object as an AnnotationInformation.
        /// <see href="Obnevio.Workflow.ComponentModel.AnnotationInformation"/>
        /// </summary>
        [TNPropertyToken("AnnotationToken", IsParentToken = true)]
        [TNPropertyToken("AnnotationLeftToken", BindingPath = "Annotation.GetLocationProperty(Left)", Type = typeof(int), MetaTypes = TokenMetaTypes.Output | TokenMetaTypes.NumberValues)]
        [TNPropertyToken("AnnotationTopToken", BindingPath = "Annotation.GetLocationProperty(Top)", Type = typeof(int), MetaTypes = TokenMetaTypes.Output | TokenMetaTypes.NumberValues)]
        [SRDisplayName("Annotation_Binding_Name")]
        [Browsable(false)]
        [BindingSource(normalTokens: true)]
        public AnnotationInformation Annotation { get { return null; } }

        /// <summary>
        /// Retrieves the value of the specified property.
        /// </summary>
        /// <param name="propertyName">
        /// A string that contains the name of the property to return.
        /// </param>
        /// <returns>
        /// An object that contains the value of the property specified.
        /// </returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == AddStickyNoteActivityProxy.AnnotationOptionsPropertyName)
            {
                return this.AnnotationOptions;
            }
            if (propertyName == AddStickyNoteActivityProxy.AnnotationProtectionPropertyName)
            {
                return this.StickyNoteProtection;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Determines whether the specific value is set to the specified property.
        /// </summary>
        /// <param name="propertyName">
        /// A string that contains the name of the property to return.
        /// </param>
        /// <param name="value">
        /// Object that contains the property value to set.
        /// </param>
        /// <returns>
        /// Boolean indicating whether the property can be set.
        /// </returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == AddStickyNoteActivityProxy.AnnotationOptionsPropertyName)
            {
                this.AnnotationOptions = (AnnotationOptions)value;
                return true;
            }
            if (propertyName == AddStickyNoteActivityProxy.AnnotationProtectionPropertyName)
            {
                this.StickyNoteProtection = (AnnotationSecurityType)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Retrieve the specified property names.
        /// </summary>
        /// <returns>
        /// A ReadOnlyCollection of property names.
        /// </returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> props = new List<string>(base.GetPropertyNames());
            props.Add(AddStickyNoteActivityProxy.AnnotationOptionsPropertyName);
            props.Add(AddStickyNoteActivityProxy.AnnotationProtectionPropertyName);
            return props.AsReadOnly();
        }

        /// <summary>
        /// Publish the specific AddStickyNoteActivity to the publisher.
        /// </summary>
        /// <param name="publisher">
        /// A publisher in charge of rendering proxy to activity code.
        /// </param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Options are published with numbers in the invariant culture, so the generated
            // activity does not depend on the designer's locale.
            AnnotationOptions publishOptions = AnnotationOptions.CloneToCulture(CultureInfo.InvariantCulture);
            publisher.AssignToProperty(this, "Options", publishOptions);
        }

        #region ITokenRenamedTarget Members
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            List<Obnevio.TokenParserMatch> tokenMatches = null;
            string str;
            bool wasUpdated = false;
            // Only the Text, the PageRange and the first custom point are scanned for renamed
            // tokens. Name and any later points are left unchanged.
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.Properties.Text, oldName, newName, part, data, out str, tokenMatches))
            {
                this.options.Properties.Text = str;
                wasUpdated = true;
            }
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.Placement.PageRange, oldName, newName, part, data, out str, tokenMatches))
            {
                this.options.Placement.PageRange = str;
                wasUpdated = true;
            }

            // The custom point is only checked when Custom placement is chosen, since it is
            // ignored for other page parts.
            if (this.options.Placement.PagePart == PagePart.Custom && this.options.Placement.CustomPoints.Count > 0)
            {
                AnnotationPoint firstPoint = this.options.Placement.CustomPoints[0];
                if (ActivityTokenUtil.UpdateNameOfTokens(firstPoint.X, oldName, newName, part, data, out str, tokenMatches))
                {
                    firstPoint.X = str;
                    wasUpdated = true;
                }
                if (ActivityTokenUtil.UpdateNameOfTokens(firstPoint.Y, oldName, newName, part, data, out str, tokenMatches))
                {
                    firstPoint.Y = str;
                    wasUpdated = true;
                }
            }

            if (wasUpdated)
            {
                // Runs once after all updates, so several renamed fields cause a single refresh.
                base.NotifyPropertyRefresh(AnnotationOptionsPropertyName, false, true, true);
                
                // Refresh the summary, and if on the  proxy editor then that will get updated.
                this.Description.RefreshSummary();
            }
        }
        #endregion

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            AnnotationOptions xmlOptions = new AnnotationOptions();
            xmlOptions.ReadXml(reader, null, this);
            // The XML holds numbers in the invariant culture. They are converted to the current
            // culture for display and editing, and WriteProperties converts them back.
            this.options = xmlOptions.CloneToCulture(CultureInfo.CurrentCulture);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            AnnotationOptions xmlOptions = this.options.CloneToCulture(CultureInfo.InvariantCulture);
            xmlOptions.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == AnnotationOptionsPropertyName)
            {
                if (this.AnnotationOptions == null)
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.AddStickyNoteActivity_StickyNoteOptions_Name);
                }
                else
                {
                    int verifyPageNumber;
                    // A page must be a non-empty token string or a whole number. For example "3"
                    // and a token pass, but "1-3" and "" fail, even though the field is named
                    // PageRange.
                    bool isValidPageNumber = !string.IsNullOrEmpty(this.AnnotationOptions.Placement.PageRange) &&
                                            (TokenParser.HasTokens(this.AnnotationOptions.Placement.PageRange) ||
                                            int.TryParse(this.AnnotationOptions.Placement.PageRange, out verifyPageNumber));
                    if (!isValidPageNumber)
                    {
                        collection.AddError(ActivityWarnings.Validation_Page_MustBeANumberOrAToken, 1);
                    }
                }
            }
        }
    }
}
