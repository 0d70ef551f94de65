/*
 * Editable proxy for a workflow step that places a stamp annotation on an entry. It holds one
 * AnnotationOptions object; the constructor sets it to the stamp type with black color and full
 * opacity, and StampProtection reads and writes that same object's security type. Name-based
 * property access, XML load and save, and publishing all go through this object. Values are kept
 * in the current culture while editing and converted to the invariant culture for storage and
 * publishing. Token renames are written into the options' name, page range and first custom point,
 * and ValidateProperty checks the page range and the name.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Annotations;
using Obnevio.Workflow.Activities.Annotations.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.Proxies;

namespace Obnevio.Workflow.Activities
{
    [ProxyForAttribute(typeof(AddAnnotationTaskActivity))]
    [SRDisplayNameAttribute("AddStampActivity_Name")]
    [SRDescription("AddStampActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("ApplyStamp")]
    [DesignerVisibleAttribute(true)]
    [DefaultProperty("AnnotationOptions")]
    [HelpTopic("Apply Stamp")]
    [System.ComponentModel.Designer(typeof(AddStampValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummaryAttribute()]
    public class AddStampActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        #region Property Names

        /// <summary>
        /// Keys for GetProperty, SetProperty and GetPropertyNames and for change notifications;
        /// name-based callers must pass exactly these strings.
        /// </summary>
        protected internal const string AnnotationOptionsPropertyName = "AnnotationOptions";
        protected internal const string AnnotationProtectionPropertyName = "StampProtection";

        #endregion

        /// <summary>
        /// Created at declaration so the constructor can set defaults on it. Every stamp setting,
        /// StampProtection included, lives in this one object, and ReadProperties replaces it as a
        /// whole.
        /// </summary>
        private AnnotationOptions options = new AnnotationOptions();

        public AddStampActivityProxy()
        {
            // Opacity 100 is stored as an explicit entry and overrides the default of 80 that
            // AnnotationProperties reports when no entry exists.
            options.Type = AnnotationType.Stamp;
            options.Properties.Color = System.Drawing.Color.Black;
            options.Properties.Opacity = 100;
        }

        [SortableAttribute(11)]
        [SRDisplayNameAttribute("AddStampActivity_StampOptions_Name")]
        [EditControl(typeof(AddStampEditControl), false)]
        public AnnotationOptions AnnotationOptions
        {
            get
            {
                return options;
            }
            set
            {
                // Raises OnPropertyChanged with the old and new values only when they differ. The
                // setter accepts null, and ValidateProperty reports null as missing.
                if (options != value)
                {
                    AnnotationOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(AnnotationOptionsPropertyName, oldValue, value);
                }
            }
        } 

        [SortableAttribute(13)]
        [SRDisplayNameAttribute("AddStampActivity_StampProtection_Name")]        
        [EditControl(typeof(Obnevio.UI.EditPanel.EditRadioEnumControl), false, ConstructorArguments = new object[] { typeof(Obnevio.Workflow.Activities.Annotations.AnnotationSecurityType) })]
        public AnnotationSecurityType StampProtection
        {
            get
            {
                // Has no field of its own, so assigning a new AnnotationOptions also changes what
                // this returns.
                return options.Properties.SecurityType;
            }
            set
            {
                if (options.Properties.SecurityType != value)
                {
                    AnnotationSecurityType oldValue = options.Properties.SecurityType;
                    // Assigning Public removes the stored entry, because Public is what the getter
                    // returns when nothing is stored.
                    options.Properties.SecurityType = value;
                    OnPropertyChanged(AnnotationProtectionPropertyName, oldValue, value);
                }
            }
        }
        [SRDisplayNameAttribute("AddStampActivity_EntryInformation_Name")]
        [SortableAttribute(80)]
        [BindingTargetAttribute(true)]
        [EditControlAttribute(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary()]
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
        /// Hidden from the grid. The attributes declare a parent annotation token and Int32 Left
        /// and Top tokens bound through BindingPath expressions; the getter itself returns null.
        /// </summary>
        [SRDisplayNameAttribute("Annotation_Binding_Name")]
        [TNPropertyToken("AnnotationToken", IsParentToken = true)]
        [TNPropertyToken("AnnotationLeftToken", BindingPath = "Annotation.GetLocationProperty(Left)", Type = typeof(Int32), MetaTypes = TokenMetaTypes.Tracker | TokenMetaTypes.Logging)]
        [TNPropertyToken("AnnotationTopToken", BindingPath = "Annotation.GetLocationProperty(Top)", Type = typeof(Int32), MetaTypes = TokenMetaTypes.Tracker | TokenMetaTypes.Logging)]
        [Browsable(false)]
        [BindingSource(true)]
        public AnnotationInformation Annotation
        {
            get
            {
                return null;
            }
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == AnnotationOptionsPropertyName)
            {
                return this.AnnotationOptions;
            }
            else if (propertyName == AnnotationProtectionPropertyName)
            {
                return this.StampProtection;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        /// <summary>
        /// Returns true once a stamp key is handled. The value must have the matching type, since
        /// the casts throw otherwise; routing through the property setters keeps change
        /// notification in one place.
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
                this.StampProtection = (AnnotationSecurityType)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first, then the two stamp keys, collected in a new list that is
            // returned read-only.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(AnnotationOptionsPropertyName);
            propertyNames.Add(AnnotationProtectionPropertyName);
            return propertyNames.AsReadOnly();
        }

        /// <summary>
        /// Base publishing runs first. The proxy's own options stay in the editing culture, and
        /// only an invariant copy is assigned to the target's Options property.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            AnnotationOptions publishedOptions = this.AnnotationOptions.CloneToCulture(System.Globalization.CultureInfo.InvariantCulture);
            publisher.AssignToProperty(this, "Options", publishedOptions);
        }

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Rewrites references to a renamed token in the name, in the page range and, when
        /// placement is custom and at least one point exists, in the X and Y of the first point
        /// only. Each UpdateNameOfTokens call returns true when it has put a new string in
        /// updatedString.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string updatedString;
            bool changed = false;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.Properties.Name, oldName, newName, part, data, out updatedString, null))
            {
                options.Properties.Name = updatedString;
                changed = true;
            }
            if (ActivityTokenUtil.UpdateNameOfTokens(options.Placement.PageRange, oldName, newName, part, data, out updatedString, null))
            {
                options.Placement.PageRange = updatedString;
                changed = true;
            }
            if (options.Placement.PagePart == PagePart.Custom && options.Placement.CustomPoints.Count > 0)
            {
                AnnotationPoint point = options.Placement.CustomPoints[0];
                if (ActivityTokenUtil.UpdateNameOfTokens(point.X, oldName, newName, part, data, out updatedString, null))
                {
                    point.X = updatedString;
                    changed = true;
                }
                if (ActivityTokenUtil.UpdateNameOfTokens(point.Y, oldName, newName, part, data, out updatedString, null))
                {
                    point.Y = updatedString;
                    changed = true;
                }
            }
            // Refresh runs once, after all fields are done, and only if something changed.
            if (changed)
            {
                this.NotifyPropertyRefresh(AnnotationOptionsPropertyName, false, true, true);
                this.Description.RefreshSummary();
            }
        }

        #endregion

        /// <summary>
        /// Base properties are read first, in the same order WriteProperties writes them, so the
        /// reader is on the options element when loadOptions reads.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            //read
            AnnotationOptions loadOptions = new AnnotationOptions();
            // Loaded values are converted from storage to the current culture. The field is set
            // directly rather than through the setter, so loading raises no change notification.
            loadOptions.ReadXml(reader, null, this);
            //convert
            this.options = loadOptions.CloneToCulture(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A converted copy is written, and the live options keep their editing-culture values.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            //convert
            AnnotationOptions saveOptions = this.options.CloneToCulture(System.Globalization.CultureInfo.InvariantCulture);
            //write
            saveOptions.WriteXml(writer, null);
        }

        /// <summary>
        /// Only the AnnotationOptions key gets extra checks. The page range passes if it contains a
        /// token or parses as an int: "3" passes, while "1-3" or "abc" without a token fails.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == AnnotationOptionsPropertyName)
            {
                if (this.AnnotationOptions == null)
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.AddStampActivity_StampOptions_Name);
                }
                else
                {
                    int pageNo;
                    if (string.IsNullOrEmpty(this.AnnotationOptions.Placement.PageRange)
                        || ((!TokenParser.HasTokens(this.AnnotationOptions.Placement.PageRange))
                        && (!int.TryParse(this.AnnotationOptions.Placement.PageRange, out pageNo))))
                    {
                        // Returning here means a bad page range reports only the page error and
                        // skips the name check.
                        collection.AddError(ActivityWarnings.Validation_Page_MustBeANumberOrAToken, 1);
                        return;
                    }

                    if (string.IsNullOrEmpty(this.AnnotationOptions.Properties.Name))
                    {
                        collection.AddError(ActivityWarnings.Track_NoName);
                    }
                }
            }
        }
    }
}
