/*
 * Proxy for MoveEntryTaskActivity that exposes destination, action, subject and indirection level
 * as properties, all backed by one MoveEntryOptions object. The string-keyed GetProperty and
 * SetProperty send these names to those properties and pass any other name to the base proxy. The
 * same options object is written and read as XML after the base proxy's properties, and handed
 * whole to the publisher. It is also rewritten when a token it uses is renamed on another
 * activity. Validation requires a non-empty destination path, and MoveEntryValidator is attached
 * as the designer validator.
 */
namespace Obnevio.Workflow.Activities.MoveEntry
{
    using Obnevio.Workflow.Activities;
    using Obnevio.Workflow.Activities.Proxies;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Besides display and help metadata, these attributes make NewPath the default property,
    /// combine profile, action and destination into one summary, declare the
    /// EntryPath_CreatedFolder token for folders or documents, and register MoveEntryValidator.
    /// </summary>
    [SRDisplayName("MoveEntryActivity_Name")]
    [SRDescription("MoveEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("moveEntry")]
    [Obnevio.ComponentModel.DesignerVisible(true)]
    [DefaultProperty(NewPathPropertyName)]
    [Obnevio.ComponentModel.HelpTopic("Move Entry")]
    [ProxyFor(typeof(MoveEntryTaskActivity))]
    [SRManagedToken("EntryPath_CreatedFolder", typeof(string), true, MetaTypes = TokenMetaTypes.Folder | TokenMetaTypes.Document)]
    [CombinedPropertiesSummary(ProfileIdPropertyName, ActionPropertyName, NewPathPropertyName)]
    [System.ComponentModel.Designer(typeof(MoveEntryValidator), typeof(LFValidatorBase))]
    public class MoveEntryTaskActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        /// <summary>
        /// Property names used by GetPropertyNames, GetProperty, SetProperty and change
        /// notifications; each equals the name of the property it stands for, and DefaultProperty
        /// and CombinedPropertiesSummary receive these strings as property names.
        /// </summary>
        protected const string NewPathPropertyName = "NewPath";
        protected const string OutputEntryPropertyName = "OutputEntry";
        protected const string ActionPropertyName = "Action";
        protected const string SubjectPropertyName = "Subject";
        protected const string SubjectLevelPropertyName = "SubjectLevel";

        private const string OptionsPropertyName = "moveEntryOptions";
        /// <summary>
        /// Single backing store for NewPath, Action, Subject and SubjectLevel; serialization,
        /// publishing and token renaming all work on this object, so replacing it through Options
        /// changes every one of those properties at once.
        /// </summary>
        private MoveEntryOptions options = new MoveEntryOptions();

        public MoveEntryTaskActivityProxy()
        {
        }

        [SRDisplayName("MoveEntryActivity_NewPath_Name")]
        [Obnevio.ComponentModel.EditControl(typeof(EntryPathEditControl), false)]
        [Obnevio.ComponentModel.HelpTopic("Destination")]
        [Obnevio.UI.Properties.PropertyDependency(ProfileIdPropertyName)]
        [Obnevio.ComponentModel.Sortable(13)]
        public EntryPath NewPath
        {
            get { return options.Destination; }

            set
            {
                // The check is by reference, so assigning a new EntryPath with the same path still
                // counts as a change and raises the notification.
                if (!object.ReferenceEquals(options.Destination, value))
                {
                    EntryPath oldValue = options.Destination;
                    options.Destination = value;
                    OnPropertyChanged(NewPathPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("MoveEntryActivity_Action_Name")]
        [Obnevio.ComponentModel.Sortable(11)]
        [Obnevio.ComponentModel.EditControl(typeof(Obnevio.UI.EditPanel.EditRadioEnumControl), new object[] { typeof(MoveEntryAction) }, false)]
        [MoveEntryActionSummary]
        public MoveEntryAction Action
        {
            get { return this.options.Action; }
            set
            {
                // Enum values compare by value, so setting the same action again raises no
                // notification.
                if (this.options.Action != value)
                {
                    MoveEntryAction oldValue = this.options.Action;
                    this.options.Action = value;
                    this.OnPropertyChanged(ActionPropertyName, oldValue, value);
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public MoveActionSubject Subject
        {
            get { return this.options.Subject; }
            set
            {
                if (this.options.Subject != value)
                {
                    MoveActionSubject oldValue = this.options.Subject;
                    this.options.Subject = value;
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public byte SubjectLevel
        {
            // Exposed under the name SubjectLevel but stored in the options' IndirectionLevel
            // field.
            get { return this.options.IndirectionLevel; }
            set
            {
                if (this.options.IndirectionLevel != value)
                {
                    byte oldValue = this.options.IndirectionLevel;
                    this.options.IndirectionLevel = value;
                }
            }
        }

        [SRDisplayName("MoveEntryActivity_EntryInformation_Name")]
        [Obnevio.ComponentModel.Sortable(80)]
        [BindingTarget(true)]
        [Obnevio.ComponentModel.EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        public override Obnevio.Workflow.ComponentModel.EntryInformation82 EntryInformation
        {
            // Forwards to the base storage; the override exists to attach the binding-target flag,
            // sort order and edit control above.
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        [System.ComponentModel.ReadOnly(true)]
        [SRDisplayName("MoveEntryActivity_OutputEntry_Name")]
        [BindingSource(true)]
        [System.ComponentModel.Browsable(false)]
        [SRPropertyToken("MoveEntryActivity_OutputEntry_Name", IsParentToken = true)]
        public EntryInformation82 OutputEntry
        {
            // The proxy keeps no output value here: the getter returns null and the setter drops
            // its input, while the attributes declare the property as a parent token and binding
            // source.
            get { return null; }
            set { }
        }

        [System.ComponentModel.ReadOnly(true)]
        [SRDisplayName("MoveEntryActivity_ParentFolder_Name")]
        [BindingSource(true)]
        [System.ComponentModel.Browsable(false)]
        [SRPropertyToken("MoveEntryActivity_ParentFolder_Name", IsParentToken = true, MetaTypes = TokenMetaTypes.Folder)]
        public EntryInformation82 ParentFolder
        {
            // Like OutputEntry, holds no value here and is declared as a folder-typed parent
            // token.
            get { return null; }
            set { }
        }

        [System.ComponentModel.Browsable(false)]
        public MoveEntryOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // Starts from the base list and appends the five names this proxy handles in
            // GetProperty and SetProperty.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(NewPathPropertyName);
            propertyNames.Add(OutputEntryPropertyName);
            propertyNames.Add(ActionPropertyName);
            propertyNames.Add(SubjectPropertyName);
            propertyNames.Add(SubjectLevelPropertyName);
            return propertyNames.AsReadOnly();
        }

        public override object GetProperty(string propertyName)
        {
            // Names match exactly and case-sensitively; anything unmatched goes to the base proxy.
            if (propertyName == NewPathPropertyName)
            {
                return NewPath;
            }
            else if (propertyName == OutputEntryPropertyName)
            {
                return OutputEntry;
            }
            else if (propertyName == ActionPropertyName)
            {
                return this.Action;
            }
            else if (propertyName == SubjectPropertyName)
            {
                return this.Subject;
            }
            else if (propertyName == SubjectLevelPropertyName)
            {
                return this.SubjectLevel;
            }

            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == NewPathPropertyName)
            {
                // Casts are direct, so the caller must pass the exact type: a boxed int 2 for
                // SubjectLevel throws InvalidCastException rather than becoming byte 2.
                NewPath = (EntryPath)value;
                return true;
            }
            else if (propertyName == OutputEntryPropertyName)
            {
                OutputEntry = (EntryInformation82)value;
                return true;
            }
            else if (propertyName == ActionPropertyName)
            {
                this.Action = (MoveEntryAction)value;
                return true;
            }
            else if (propertyName == SubjectPropertyName)
            {
                this.Subject = (MoveActionSubject)value;
                return true;
            }
            else if (propertyName == SubjectLevelPropertyName)
            {
                this.SubjectLevel = (byte)value;
                return true;
            }

            // Returns true for the five handled names; other names report whatever the base proxy
            // returns.
            return base.SetProperty(propertyName, value);
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Base properties are published first, then the whole options object is assigned to
            // the published activity's Options property in one step.
            publisher.AssignToProperty(this, "Options", this.options);
        }

        /// <summary>
        /// Called after a token name is changed on a source activity.
        /// </summary>
        /// <param name="oldName">The previous token name</param>
        /// <param name="newName">The new token name</param>
        /// <param name="source">The activity proxy where the token was renamed</param>
        /// <param name="part">Indicates what part of the token path is being changed</param>
        /// <param name="data">Data associated with the change, dependent on the value of the part argument</param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string newExpression;
            // Nothing changes unless UpdateNameOfTokens returns true; then its rewritten
            // expression replaces the destination path.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.Destination.Path, oldName, newName, part, data, out newExpression))
            {
                // The new EntryPath keeps the old ValidateFolderStructure flag; because this
                // bypasses the NewPath setter, the property refresh and summary refresh are raised
                // by hand.
                this.options.Destination = new EntryPath(newExpression, options.Destination.ValidateFolderStructure);
                this.NotifyPropertyRefresh(NewPathPropertyName);
                this.Description.RefreshSummary();
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Options are read after the base properties, the same order WriteProperties writes
            // them in, since an XmlReader only moves forward.
            this.options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            this.options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, Obnevio.Workflow.ComponentModel.IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == NewPathPropertyName)
            {
                // An empty or null path adds a must-be-specified error naming the destination in
                // lower case.
                if (string.IsNullOrEmpty(NewPath.Path))
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.MoveEntryActivity_NewPath_Name.ToLowerInvariant());
                }
            }
        }
    }
}
