namespace Obnevio.Workflow.Activities.RenameEntry
{
    using Activities.Proxies;
    using ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Design;
    using System.Xml;
    using Obnevio.ComponentModel;
    using Obnevio.Workflow.UI;
    using Obnevio.Workflow.Activities;

    /// <summary>
    /// Proxy for RenameEntryActivity.
    /// </summary>
    [HelpTopic("Rename Entry")]
    [SRBitmap("RenameEntry")]
    [ProxyFor(typeof(RenameEntryTaskActivity))]
    [SRDisplayName("RenameEntryActivity_Name")]
    [SRDescription("RenameEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRFormatSummary("RenameEntryActivity_Summary", "ProfileId", "NewName", "EntryInformation")]
    [DesignerVisible(true)]
    [System.ComponentModel.Designer(typeof(RenameEntryValidator), typeof(LFValidatorBase))]
    [System.ComponentModel.DefaultProperty("NewName")]
    public class RenameEntryActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        #region Private Fields

        /// <summary>
        /// Property name used in change notifications for the renamed-entry output; it matches the
        /// name the task activity registers its OutputEntry dependency property under.
        /// </summary>
        protected const string OutputEntryPropertyName = "OutputEntry";
        /// <summary>
        /// Property name shared by change notifications, GetProperty/SetProperty, GetPropertyNames
        /// and ValidateProperty; all five must use the same string.
        /// </summary>
        protected const string NewNamePropertyName = "NewName";

        private EntryInformation82 m_OutputEntry;
        /// <summary>
        /// NewName lives inside this options object rather than in its own field, so the value the
        /// designer edits is the same one written to XML and published to the activity.
        /// </summary>
        private RenameEntryOptions options = new RenameEntryOptions();

        #endregion

        /// <summary>
        /// Initializes a new instance of the RenameEntryActivityProxy class.
        /// </summary>
        public RenameEntryActivityProxy()
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the NewName property.
        /// </summary>
        [SRDisplayName("RenameEntryActivity_NewName_Name")]
        [EditControl(typeof(TokenTextboxEditControlEx), false)]
        [Sortable(11)]
        public string NewName
        {
            get
            {
                return options.NewName;
            }

            set
            {
                if (options.NewName != value)
                {
                    string oldValue = options.NewName;
                    options.NewName = value;
                    // Raised only when the value actually differs, so assigning the same name
                    // again fires no change event.
                    OnPropertyChanged(NewNamePropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the OutputEntry property.
        /// </summary>
        [BindingSource(true)]
        [SRPropertyToken("Renamed_EntryToken", IsParentToken               = true)]
        [Browsable(false)]
        [SRDisplayName("RenameEntryActivity_OutputEntry_Name")]
        public EntryInformation82 OutputEntry
        {
            get
            {
                return m_OutputEntry;
            }
            set
            {
                // Reference comparison: assigning the same instance fires no change event.
                if (m_OutputEntry != value)
                {
                    EntryInformation82 oldValue = m_OutputEntry;
                    m_OutputEntry = value;
                    OnPropertyChanged(OutputEntryPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Sets the current selection.
        /// </summary>
        [BindingTarget(true)]
        [Sortable(80)]
        [SRDisplayName("RenameEntryActivity_EntryInformation_Name")]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [EntryInformationSummary]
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

        #region IActivityProxy Members

        /// <summary>
        /// Gets the value of a property given its name.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <returns>The value of a property given a name.</returns>
        public override object GetProperty(string propertyName)
        {
            // NewName is stored in options, so by-name access is routed here before falling back
            // to the base proxy's properties.
            if (propertyName == NewNamePropertyName)
            {
                return NewName;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of a property given its name.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <param name="value">The value of a property given a name.</param>
        /// <returns>Return true if the set is succesful.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == NewNamePropertyName)
            {
                // A non-string value throws InvalidCastException here rather than returning false.
                NewName = (string)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the names of the properties of this proxy.
        /// </summary>
        /// <returns>ReadOnlyCollection of List of properties.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first and NewName is appended, so the base order is kept.
            List<string> temp = new List<string>(base.GetPropertyNames());
            temp.Add(NewNamePropertyName);
            return temp.AsReadOnly();
        }

        /// <summary>
        /// Publishes properties.
        /// </summary>
        /// <param name="publisher">Publisher.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The activity receives the whole options object under "Options", which carries
            // NewName to RenameEntryTaskActivity.Options.
            publisher.AssignToProperty(this, "Options", this.options);
        }
        
        #endregion

        #region ITokenRenamedTarget Members

        /// <summary>
        /// When a token is renamed, based upon the parameters passed in for old name,
        /// new name, and source, updates to the new name.
        /// </summary>
        /// <param name="oldName">old name of token.</param>
        /// <param name="newName">new name of token.</param>
        /// <param name="source">The source proxy.</param>
        /// <param name="part">Enumeration of token renamed parts.</param>
        /// <param name="data">Objec data that has additional data regarding the token rename.</param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string result = null;

            // The field is rewritten only when the helper reports that a token in the name was
            // renamed, which avoids needless refreshes and summary rebuilds.
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.NewName, oldName, newName, part, data, out result))
            {
                // Written to the field directly, bypassing the NewName setter, so no change event
                // fires; the refresh and summary update below stand in for it.
                this.options.NewName = result;
                NotifyPropertyRefresh(RenameEntryActivityProxy.NewNamePropertyName, false, true, true);
                Description.RefreshSummary();
            }
        }

        #endregion

        /// <summary>
        /// Reader properties.
        /// </summary>
        /// <param name="reader">Xml reader instance.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            // Base properties are read first, then the options; this must match the order in
            // WriteProperties.
            base.ReadProperties(reader);
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Write properties.
        /// </summary>
        /// <param name="writer">XML writer instance.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Written after the base properties, matching the read order in ReadProperties.
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Validates a property for the proxy..
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <param name="collection">An interface to access a collection of validation errors.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == NewNamePropertyName)
            {
                // A null or empty name is an error; a whitespace-only name passes here and is
                // caught at run time after token resolution.
                if (String.IsNullOrEmpty(NewName))
                {
                    collection.AddError(ActivityWarnings.Validation_RenameEntry_NameIsBlank);
                }
                else
                {
                    var containsTokens = TokenParser.HasTokens(NewName);
                    // A backslash counts only when the name has no tokens, since a token's
                    // resolved value can't be checked at design time; at run time backslashes are
                    // replaced with underscores.
                    if (!containsTokens && NewName.Contains("\\"))
                    {
                        collection.AddError(ActivityWarnings.Validation_CreateEntry_NameIsInvalid);
                    }
                }
            }
        }
    }
}
