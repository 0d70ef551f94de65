/*
 * Design-time proxy for RetrieveVersionHistoryTaskActivity. It keeps a
 * RetrieveVersionHistoryOptions instance next to the entry information inherited from
 * SingleEntryActivityProxy. It exposes that instance by name through GetProperty, SetProperty and
 * GetPropertyNames, saves it to XML after the base properties, and hands it to the activity in
 * Publish. Token renames rewrite the number-of-versions text, and validation checks the column
 * mask and that the count parses. GetManagedTokens advertises one string token per selected column
 * flag plus a Summary token, using the same naming rule the task activity uses when it fills or
 * blanks them.
 */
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
    /// Provides the ability to retrieve the version history of an entry.
    /// </summary>
    [ProxyFor(typeof(RetrieveVersionHistoryTaskActivity))]
    [SRDisplayName("RetrieveVersionHistoryActivity_Name")] // Retrieve Version History
    [SRDescription("RetrieveVersionHistoryActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")] // Obnevio
    [SRBitmap("retrieveVersionHistory")] // 16 x 16
    [DesignerVisible(true)]
    [HelpTopic("Resources/Activities/RetrieveVersionHistory")]
    [DefaultProperty("Options")]
    [CombinedPropertiesSummary(new string[] { "ProfileId", "EntryInformation", "Options" })]
    [Designer(typeof(RetrieveVersionHistoryValidator), typeof(LFValidatorBase))]
    public class RetrieveVersionHistoryActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget, IManageTokens
    {
        /// <summary>
        /// Name of options
        /// </summary>
        protected const string OptionsPropertyName = "Options";

        /// <summary>
        /// The options
        /// </summary>
        private RetrieveVersionHistoryOptions options = new RetrieveVersionHistoryOptions();

        #region RetrieveVersionHistoryActivityProxy Properties

        /// <summary>
        /// Gets or sets the options for this activity.
        /// </summary>
        [SRDisplayName("RetrieveVersionHistoryActivity_Options_Name")]
        [EditControl(typeof(RetrieveVersionHistoryEditControl), false)]
        [Sortable(11)]
        public RetrieveVersionHistoryOptions Options
        {
            get
            {
                return this.options;
            }

            set
            {
                // Only a value that compares unequal to the current one replaces it and raises
                // OnPropertyChanged with both the old and new values, so assigning the same
                // options again notifies nothing.
                if (this.options != value)
                {
                    RetrieveVersionHistoryOptions oldValue = this.options;
                    this.options = value;
                    this.OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the entry information
        /// </summary>
        [SRDisplayName("RetrieveVersionHistoryActivity_EntryInformation_Name")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SREntryInformationSummary("RetrieveVersionHistoryActivity_VersionedDocument")]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return base.EntryInformation;
            }

            set
            {
                // Storage stays in the base class; this override only carries the display, sorting
                // and edit-control attributes above.
                base.EntryInformation = value;
            }
        }
        #endregion

        /// <summary>
        /// Gets properties
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            // Options is matched by its constant name before falling back to the base, so every
            // other name still reaches the base lookup.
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
                // The cast throws InvalidCastException for any other type, and null passes through
                // it; returning true reports that the name was handled here without calling the
                // base.
                this.Options = (RetrieveVersionHistoryOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Returns this activities property names
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base names are copied into a new list so Options can be appended after them
            // without touching the base collection.
            var returnValue = new List<string>(base.GetPropertyNames());
            returnValue.Add(OptionsPropertyName);
            return returnValue.AsReadOnly();
        }

        /// <summary>
        /// Publishes the options into the activity
        /// </summary>
        /// <param name="publisher">workflow proxy publisher</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Base properties are published first, then this options instance is assigned to the
            // activity property named by the same constant.
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        /// <summary>
        /// On Token rename.
        /// </summary>
        /// <param name="oldName">old name</param>
        /// <param name="Options">new name</param>
        /// <param name="source">source of action made to change token</param>
        /// <param name="part">part of the token that was renamed</param>
        /// <param name="data">additional rename data</param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string Options, Obnevio.Workflow.ComponentModel.IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string updated;
            // NumberOfVersionsToGet is the only options text checked for the renamed token; the
            // new token name arrives in the parameter named Options.
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.NumberOfVersionsToGet, oldName, Options, part, data, out updated))
            {
                // The options object is changed in place rather than through the Options setter,
                // so no OnPropertyChanged fires; NotifyPropertyRefresh and RefreshSummary are
                // called instead to update the property view and summary text.
                this.options.NumberOfVersionsToGet = updated;
                this.NotifyPropertyRefresh(OptionsPropertyName);
                this.Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Reads the properties
        /// </summary>
        /// <param name="reader">xml reader</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Options are read right after the base properties, the same order WriteProperties
            // writes them; changing one order without the other would misread saved activities.
            this.options.ReadXml(reader);
        }

        /// <summary>
        /// Writes in the properties
        /// </summary>
        /// <param name="writer">xml writer</param>
        protected override void WriteProperties(XmlWriter writer)
        {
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
            base.ValidateProperty(propertyName, collection);
            if (propertyName == OptionsPropertyName)
            {
                // With the mask equal to None, GetManagedTokens would offer only the Summary
                // token, so this case is reported as an error.
                if (options.WhichColumnsToShow == ((int)DocumentVersionColumns.None))
                {
                    collection.AddError(ActivityWarnings.RetrieveVersionHistory_NoColumnsSelected);
                }

                string numberOfVersions = this.options.NumberOfVersionsToGet;
                int versionAsInt;
                // Null passes, and text that TokenParser reports as holding tokens is left for
                // runtime, where it is resolved first; plain text must parse as an int. Example:
                // "10" passes and "ten" fails. "-3" also passes here, and the task activity later
                // turns it into "0" with a warning.
                if (numberOfVersions != null && !TokenParser.HasTokens(numberOfVersions) && !int.TryParse(numberOfVersions, out versionAsInt))
                {
                    collection.AddError(ActivityWarnings.RetrieveVersionHistory_InvalidNumberOfEntries);
                }
            }
        }

        /// <summary>
        /// Get Managed Tokens
        /// </summary>
        /// <param name="culture">cultureInfo</param>
        public IEnumerable<ComponentModel.Token> GetManagedTokens(System.Globalization.CultureInfo culture)
        {
            var returnValue = new List<ComponentModel.Token>();
            // The stored int is read as a flags mask; each enum value other than None whose bits
            // are all set in it yields one token.
            DocumentVersionColumns documentVersionList = (DocumentVersionColumns)this.options.WhichColumnsToShow;

            var documentVersionColumnValues = Enum.GetValues(typeof(DocumentVersionColumns));
            foreach (var item in documentVersionColumnValues)
            {
                if ((DocumentVersionColumns)item != DocumentVersionColumns.None)
                {
                    if (documentVersionList.HasFlag((DocumentVersionColumns)item))
                    {
                        var tokenInfoAttribute = AttributeHelper.GetEnumValueAttribute<UnlocalizedTokenInfoAttribute>(item);
                        // The name comes from UnlocalizedTokenInfoAttribute when it has a
                        // non-empty Name, otherwise from the enum member name; ProcessResults uses
                        // the same rule when it blanks tokens after a run without results.
                        var name = tokenInfoAttribute != null && !String.IsNullOrEmpty(tokenInfoAttribute.Name)
                          ? tokenInfoAttribute.Name
                          : item.ToString();
                        // With no attribute, the token gets TokenMetaTypes.None.
                        var metaType = tokenInfoAttribute == null ? TokenMetaTypes.None : tokenInfoAttribute.MetaTypes;
                        var token = new Obnevio.Workflow.ComponentModel.Token(this.SafeName, name, typeof(string), null, false, metaType);
                        // Each column token carries the UserGenerated flag; the Summary token
                        // added below does not.
                        token.MetaFlags |= TokenMetaFlags.UserGenerated;
                        returnValue.Add(token);
                    }
                }
            }

            // Summary is advertised whatever columns are chosen, matching ProcessResults, which
            // sets it on both the success and the failure path.
            returnValue.Add(new Obnevio.Workflow.ComponentModel.Token(this.SafeName, "Summary", typeof(string), null));
            return returnValue;
        }
    }
}
