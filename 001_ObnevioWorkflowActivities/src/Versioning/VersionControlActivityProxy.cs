namespace Obnevio.Workflow.Activities.Versioning
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Xml;
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow.Activities.Proxies;
    using Obnevio.Workflow.Activities.Versioning.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;

    /// <summary>
    /// Allows the current major version of an entry's version tree to be changed. This version number indicates and identifies the state of a version tree of an entry. Most users will treat the current major version number as a revision number.
    /// </summary>
    [ProxyFor(typeof(VersionControlActivity))]
    [SRDisplayName("VersionControlActivity_Name")] // Version Control
    [SRDescription("VersionControlActivity_Desc")] // Manage changes to your document's versions
    [CommonWorkflowCategory("CategoryObnevio")] // Obnevio
    [SRBitmap("versionControl")] // 16 x 16
    [DefaultProperty("Options")]
    [HelpTopic("Resources/Activities/VersionControl")]
    [CombinedPropertiesSummary(new string[] { "ProfileId", "Options" })]
    [Designer(typeof(VersionControlValidator), typeof(LFValidatorBase))]
    public class VersionControlActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        /// <summary>
        /// Name of the Options property
        /// </summary>
        public const string OptionsPropertyName = "Options";

        /// <summary>
        /// The <see cref="Obnevio.Workflow.Activities.Versioning.VersionControlOptions"/> Version Control Treatment options
        /// </summary>
        private VersionControlOptions options = new VersionControlOptions();

        #region VersionControlActivityProxy Properties

        /// <summary>
        /// Gets or Sets options for this activity.
        /// </summary>
        [SRDisplayName("VersionControl_Options_Name")]
        [Sortable(20)]
        [EditControl(typeof(VersionControlEditControl), false)]
        public VersionControlOptions Options
        {
            get
            {
                return this.options;
            }

            set
            {
                // This is a reference comparison. Assigning the same instance raises no change
                // notification, so edits made inside the current options object are not reported
                // here.
                if (this.options != value)
                {
                    VersionControlOptions oldValue = this.options;
                    this.options = value;
                    // Listeners receive both the old value and the new one.
                    this.OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the entry information
        /// </summary>
        [SRDisplayName("VersionControl_Entry_Name")]
        [Sortable(30)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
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
        #endregion

        /// <summary>
        /// Returns this activities property names
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Options is appended after the base property names.
            var returnValue = new List<string>(base.GetPropertyNames());
            returnValue.Add(OptionsPropertyName);
            return returnValue.AsReadOnly();
        }

        /// <summary>
        /// Gets properties
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            // Only Options is served here; any other name goes to the base.
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets a property
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // The base SetProperty is still called afterwards, and its result is returned for
                // every name, Options included.
                Options = (VersionControlOptions)value;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Publishes the options into the activity
        /// </summary>
        /// <param name="publisher">workflow proxy publisher</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Hands the designer's options object to the runtime activity's Options property.
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        /// <summary>
        /// On Token rename.
        /// </summary>
        /// <param name="oldName">old name</param>
        /// <param name="newName">new name</param>
        /// <param name="source">source of action made to change token</param>
        /// <param name="part">part of the token that was renamed</param>
        /// <param name="data">additional rename data</param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, Obnevio.Workflow.ComponentModel.IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Comment and Labels are both checked. A single refresh is raised if either one
            // changed.
            var dirty = false;
            string updated;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.Comment, oldName, newName, part, data, out updated))
            {
                this.options.Comment = updated;
                dirty = true;
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.Labels, oldName, newName, part, data, out updated))
            {
                this.options.Labels = updated;
                dirty = true;
            }

            if (dirty)
            {
                // The refresh and summary update happen only when a token name actually changed in
                // the text.
                this.NotifyPropertyRefresh(VersionControlActivityProxy.OptionsPropertyName);
                this.Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Reads the properties
        /// </summary>
        /// <param name="reader">xml reader</param>
        protected override void ReadProperties(XmlReader reader)
        {
            // Options are read after the base properties. WriteProperties writes them in the same
            // order, and the two must stay matched for saved definitions to load.
            base.ReadProperties(reader);
            this.options.ReadXml(reader);
        }

        /// <summary>
        /// Writes in the properties
        /// </summary>
        /// <param name="writer">xml writer</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            // Same order as ReadProperties: base properties first, then options.
            base.WriteProperties(writer);
            this.options.WriteXml(writer);
        }

        /// <summary>
        /// Validates a property
        /// </summary>
        /// <param name="propertyName">Property to validate</param>
        /// <param name="collection">Validation error collection</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            // There are no Options-specific checks here. Token checks for Comment and Labels are
            // done in VersionControlValidator.
            base.ValidateProperty(propertyName, collection);
        }
    }
}
