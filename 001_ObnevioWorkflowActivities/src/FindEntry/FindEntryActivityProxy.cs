/*
 * Designer-side object for a find-entries workflow step. It keeps every user setting in one
 * FindEntriesOptions instance and exposes its parts as five named properties. The setters raise a
 * change notification only when a different object is assigned, and changing the extra columns or
 * fields rebuilds the list of sortable properties. GetProperty, SetProperty and GetPropertyNames
 * map string names to those properties, and Publish hands the whole options object to the runtime
 * activity under "Options". ReadProperties and WriteProperties persist the options as XML, and
 * GetTokens lists the data tokens the step offers to later activities. FindEntriesOptions groups
 * the five parts, serializes them in a fixed order and deep-clones them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using Obnevio.Workflow.Activities.FindEntry.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;

namespace Obnevio.Workflow.Activities.FindEntry
{
    /// <summary>
    /// Finds an entry in Obnevio based on provided filtering options
    /// </summary>
    [ProxyFor(typeof (FindEntriesTaskActivity))]
    [SRDisplayName("FindEntriesActivity_Name")]
    [SRDescription("FindEntriesActivity_Desc")]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRBitmap("findEntries")]
    [System.ComponentModel.DefaultProperty("EntryPath")]
    [Obnevio.ComponentModel.HelpTopic("Find Entries")]
    [SRManagedToken("ResultsCount", typeof(int), true, MetaTypes = TokenMetaTypes.LocalVariable | TokenMetaTypes.NotCopyable)]
    [SRManagedToken("EntriesFoundCountToken", typeof(int), true, MetaTypes = TokenMetaTypes.EntryContext | TokenMetaTypes.NotCopyable | TokenMetaTypes.Hide)]
    [CombinedPropertiesSummary("ProfileId","EntryPath", "FilterOptions", "AdditionalColumns", "Fields", "SortingPriority")]
    [System.ComponentModel.Designer(typeof (FindEntryValidator), typeof (LFValidatorBase))]
    public class FindEntriesActivityProxy : Activities.Proxies.ProfileActivityProxy, ISupportDataTokens,
                                                 Obnevio.UI.EditPanel.EditRadioBooleanControl.IDesigner, ITokenRenamedTarget
    {
        #region Private constants
        #endregion

        #region Public constants
        /// <summary>
        /// Name of property for path information
        /// </summary>
        protected const string EntryPathPropertyName = "EntryPath";

        /// <summary>
        /// Name of property for filter options
        /// </summary>
        protected const string FilterOptionsPropertyName = "FilterOptions";

        /// <summary>
        /// Name of output property.
        /// </summary>
        protected const string OutputEntriesPropertyName = "OutputEntries";

        /// <summary>
        /// Name of the options
        /// </summary>
        protected const string OptionsPropertyName = "Options";

        /// <summary>
        /// Name of additional column options
        /// </summary>
        protected const string AdditionalColumnOptionsPropertyName = "AdditionalColumns";

        /// <summary>
        /// Name of field options
        /// </summary>
        protected const string FieldPropertyName = "Fields";

        /// <summary>
        /// Name of sort options
        /// </summary>
        protected const string SortPropertyName = "SortingPriority";
        #endregion

        #region Private fields

        /// <summary>
        /// Single backing store for every input property. Each property getter or setter reads or
        /// replaces one part of it, so Publish and serialization see what the designer last
        /// assigned.
        /// </summary>
        private FindEntriesOptions options = new FindEntriesOptions();

        #endregion

        #region Properties and indexers

        #region INPUT PROPERTIES

        /// <summary>
        /// Gets or sets the entry(s) on which to find the requested entry. Entry may be either an entry ID or a path
        /// </summary>
        [SRDisplayName("FindEntriesActivity_EntryPath_Name")]
        [Obnevio.UI.Properties.PropertyDependency("ProfileId", Obnevio.UI.Properties.PropertyDependencyRequirement.NotNullOrEmpty)]
        [EditControl(typeof (FindEntriesEditControl), false)]
        [Sortable(11)]
        [FindEntryPathInformationSummary]
        public FindEntriesPathInformation EntryPath
        {
            get { return options.Search; }
            set
            {
                // Only assigning a different object counts as a change. Editing the existing
                // instance in place raises no notification, so an editor must assign a new
                // instance for the change to be seen.
                if (!ReferenceEquals(options.Search, value))
                {
                    var oldValue = options.Search;
                    options.Search = value;
                    // The old value is captured before the overwrite so that listeners receive
                    // both the old and the new object.
                    OnPropertyChanged(EntryPathPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter options
        /// </summary>
        [SRDisplayName("FindEntriesActivity_FilterOptions_Name")]
        [EditControl(typeof (FilterOptionsEditControl), false)]
        [Sortable(12)]
        [FilterOptionsSummary]
        public FindEntriesFilterOptions FilterOptions
        {
            get { return options.FilterOptions; }
            set
            {
                if (!ReferenceEquals(options.FilterOptions, value))
                {
                    var oldValue = options.FilterOptions;
                    options.FilterOptions = value;
                    OnPropertyChanged(FilterOptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the column options
        /// </summary>
        [SRDisplayName("FindEntryActivity_ExtraColumnsName")]
        [EditControl(typeof(AdditionalPropertiesEditControl), false)]
        [Sortable(30)]
        public AdditionalColumnOptions AdditionalColumns
        {
            get { return options.ColumnOptions; }
            set
            {
                if (!ReferenceEquals(options.ColumnOptions,value))
                {
                    AdditionalColumnOptions oldValue = options.ColumnOptions;
                    options.ColumnOptions = value;
                    OnPropertyChanged(AdditionalColumnOptionsPropertyName, oldValue, value);
                    // Sorting can only use the default columns plus the selected extra columns and
                    // fields, so the sortable list is rebuilt once the new columns are stored.
                    UpdateSortingOptionsAvailablePropertyList();
                }
            }
        }

        /// <summary>
        /// Get or set the field options
        /// </summary>
        [SRDisplayName("RetrieveFieldValueActivity_FieldName_Name")]
        [EditControl(typeof(FieldsEditControl), new object[] { false }, false)]
        [Sortable(31)]
        public RetrieveFieldValue.UI.FieldsOptions Fields
        {
            get { return options.FieldOptions; }
            set
            {
                if (!ReferenceEquals(options.FieldOptions, value))
                {
                    RetrieveFieldValue.UI.FieldsOptions oldValue = options.FieldOptions;
                    options.FieldOptions = value;
                    OnPropertyChanged(FieldPropertyName, oldValue, value);
                    // Selected fields are also sortable, so a new field selection rebuilds the
                    // sortable list in the same way.
                    UpdateSortingOptionsAvailablePropertyList();
                }
            }
        }

        /// <summary>
        /// Get or set the sort order
        /// </summary>
        [SRDisplayName("FindEntriesActivity_SortingName")]
        [EditControl(typeof(SortColumnControl), false)]
        [Sortable(32)]
        public SortingOptions SortingPriority
        {
            get { return options.SortingOptions; }
            set
            {
                if (!ReferenceEquals(options.SortingOptions, value))
                {
                    SortingOptions oldValue = options.SortingOptions;
                    options.SortingOptions = value;
                    OnPropertyChanged(SortPropertyName, oldValue, value);
                }
            }
        }
        #endregion

        #region OUTPUT PROPERTIES 
        /// <summary>
        /// Gets or sets attributes metadata
        /// </summary>
        [SRDisplayName("FindEntriesActivity_OutputEntries_Name")]
        [System.ComponentModel.Browsable(false)]
        [BindingSource(true)]
        public EntryListing OutputEntries
        {
            // We can author the "OutputEntries" property in order to have an SRDisplayNameToken,
            // which will show up when we do a data insert action.  However, it's unused at task runtime, except for token support.
            get { return null; }
        }

        #endregion
        #endregion

        #region Protected methods

        /// <summary>
        /// Gets a property
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override object GetProperty(string propertyName)
        {
            // Names are matched by exact, case-sensitive string comparison. Any other name falls
            // through to the base proxy.
            if (propertyName == EntryPathPropertyName)
            {
                return EntryPath;
            }
            if (propertyName == FilterOptionsPropertyName)
            {
                return FilterOptions;
            }
            if (propertyName == AdditionalColumnOptionsPropertyName)
            {
                return AdditionalColumns;
            }
            if (propertyName == FieldPropertyName)
            {
                return Fields;
            }
            if (propertyName == SortPropertyName)
            {
                return SortingPriority;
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
            if (propertyName == EntryPathPropertyName)
            {
               EntryPath = (FindEntriesPathInformation)value;
                return true;
            }
            if (propertyName == FilterOptionsPropertyName)
            {
               FilterOptions = (FindEntriesFilterOptions)value;
                return true;
            }
            if (propertyName == AdditionalColumnOptionsPropertyName)
            {
                AdditionalColumns = (AdditionalColumnOptions)value;
                return true;
            }
            if (propertyName == FieldPropertyName)
            {
                Fields = (RetrieveFieldValue.UI.FieldsOptions) value;
                return true;
            }
            if (propertyName == SortPropertyName)
            {
                SortingPriority = (SortingOptions) value;
                return true;
            }
            // Unknown names go to the base class, whose result tells the caller whether the name
            // was handled. A value of the wrong type for a known name throws InvalidCastException
            // at the cast.
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets all the property names
        /// </summary>
        /// <returns></returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base names come first, then this step's five names, which are the same names
            // GetProperty and SetProperty accept.
            List<string> names = new List<string>(base.GetPropertyNames());

            names.Add(EntryPathPropertyName);
            names.Add(FilterOptionsPropertyName);
            names.Add(AdditionalColumnOptionsPropertyName);
            names.Add(FieldPropertyName);
            names.Add(SortPropertyName);
            return names.AsReadOnly();
        }

        /// <summary>
        /// Publish the Find Entry activity
        /// </summary>
        /// <param name="publisher"></param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The complete options object, not the individual properties, is assigned to the
            // runtime activity's Options property, so all five parts travel together.
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        /// <summary>
        /// Get the tokens provided by this activity's proxy
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="binding"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        List<DataToken> ISupportDataTokens.GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, CultureInfo culture)
        {
            List<DataToken> tokens = new List<DataToken>();
            IProxyEntryIterator entryIterator = activity as IProxyEntryIterator;
            
            // The standard entry-listing tokens are offered when the activity is not an entry
            // iterator, or when the iterator asks for them.
            if (entryIterator == null || entryIterator.IncludeStandardEntryTokens)
            {
                foreach (var property in EntryListing.CreateColumns(culture))
                {
                    tokens.Add(new DataToken(property.Name, property.ColumnType, property.DisplayName, property.MetaType));
                }
            }

            // Each selected extra column is stored as an int and cast back to LFColumnType to
            // build its token. The token list therefore follows the columns chosen in the
            // designer.
            foreach (var columnInt in options.ColumnOptions.Columns)
            {
                LFColumnType columnId = (LFColumnType) columnInt;

                var dataColumn = EntryListingColumnsUtil.CreateDataColumn(columnId);
                tokens.Add(new DataToken(dataColumn.Name,dataColumn.ColumnType, dataColumn.DisplayName, dataColumn.MetaType));
            }

            // A null field selection adds no field tokens. Otherwise each selected field
            // contributes one token, whose name, type, display name and meta type are computed
            // from the field and culture.
            if (Fields != null)
            {
                foreach (var fieldInfo in Fields.Fields)
                {
                    Type valueType;
                    TokenMetaFlags optionFlags;
                    TokenMetaTypes metaType;
                    string displayName;
                    string tokenName;
                    RetrieveFieldValue.UI.FieldsOptions.ConvertToTokenInfo(fieldInfo, culture, out valueType, out optionFlags,
                        out metaType, out displayName, out tokenName);
                    tokens.Add(new DataToken(tokenName,valueType, displayName, metaType));
                }
            }

            return tokens;
        }

        /// <summary>
        /// Called when a variable is renamed
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        /// <param name="source"></param>
        /// <param name="part"></param>
        /// <param name="data"></param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source,
                                                TokenRenamedPart part, object data)
        {
            bool changed = false;

            string idValue;
            // Each call reports whether it replaced the old token name and returns the updated
            // text. The two results are OR-ed together, so a change in either the ID or the path
            // triggers the refresh below.
            changed |= ActivityTokenUtil.UpdateNameOfTokens(options.Search.EntryID, oldName, newName, part, data, out idValue);

            string pathValue;
            changed |= ActivityTokenUtil.UpdateNameOfTokens(options.Search.Path, oldName, newName, part, data, out pathValue);

            // If cause activity is setting EntryPath property OR count is update via token -> EntryPath changes
            if (changed)
            {
                // A copy is made before the new ID and path are written. The previous search
                // object is therefore left unmodified, and EntryPath now returns a different
                // reference.
                options.Search = (FindEntriesPathInformation)options.Search.Clone();
            
                options.Search.EntryID = idValue;
                options.Search.Path = pathValue;

                // The setter is bypassed here, so no OnPropertyChanged is raised. Instead the
                // designer is told directly that EntryPath changed, and the summary text is
                // redrawn.
                NotifyPropertyRefresh(EntryPathPropertyName, false, true, true);
                Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Read serialized properties from disk
        /// </summary>
        /// <param name="reader"></param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Base properties are read before the options, matching the order in which
            // WriteProperties writes them.
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Write serialized properties to disk
        /// </summary>
        /// <param name="writer"></param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Writes a single FindEntriesOptions element after the base properties. ReadProperties
            // reads them back in this same order.
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Validate properties within the workflow designer.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="collection"></param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == EntryPathPropertyName)
            {
                if (EntryPath == null)
                {
                    collection.AddError(ActivityWarnings.Validation_FindEntry_Blank);
                }
                else
                {
                    // When searching by ID, the ID must either contain tokens, which are resolved
                    // at run time, or parse as a positive integer. For example, '42' passes, '0'
                    // or '-3' gives IDLessThanOne, 'abc' with no tokens gives InvalidID, and a
                    // tokenized value passes without a numeric check.
                    if (EntryPath.FindById)
                    {
                        int value;
                        bool isInt = int.TryParse(EntryPath.EntryID, out value);
                        if (!TokenParser.HasTokens(EntryPath.EntryID) && !isInt)
                        {
                            collection.AddError(ActivityWarnings.Validation_FindEntry_InvalidID);
                        }
                        else if (isInt && value <= 0)
                        {
                            collection.AddError(ActivityWarnings.Validation_FindEntry_IDLessThanOne);
                        }
                    }
                    else if (string.IsNullOrEmpty(EntryPath.Path))
                    {
                        // Searching by path only requires a non-empty path. Its format is not
                        // checked here.
                        collection.AddError(ActivityWarnings.Validation_FindEntry_Blank);
                    }
                }
            }

            if (propertyName == FilterOptionsPropertyName)
            {
                // A filter whose entry types equal None fails validation.
                if (FilterOptions.Types == FindEntriesTypeOptions.None)
                {
                    collection.AddError(ActivityWarnings.Validation_FindEntries_Type);
                }
            }
        }

        /// <summary>
        /// Update the available sorting columns when additional columns and fields are changed
        /// </summary>
        private void UpdateSortingOptionsAvailablePropertyList()
        {
            // The work is done on a copy of the current sorting options. The copy is then assigned
            // through the SortingPriority setter, which stores it and raises the change
            // notification.
            SortingOptions clone = SortingPriority.Clone();
            // The sortable list starts with the default columns, then appends one Column entry per
            // selected extra column and one Field entry per selected field, in that order.
            List<SortingProperty> availableProperties = SortingOptions.CreateDefaultColumn();

            availableProperties.AddRange(
                AdditionalColumns.Columns.Select(col => new SortingProperty(SortingPropertyType.Column, col)).ToList());
            availableProperties.AddRange(
                Fields.Fields.Select(field => new SortingProperty(SortingPropertyType.Field, field)));

            clone.AvailablePropertyList = availableProperties;
            // Called only after the clone holds the new available list, so the priority list is
            // updated against the current columns and fields.
            clone.UpdateSortingPriorityList();

            // The setter runs only when the clone is a different object from the stored one.
            bool sortingPriorityChanged = !ReferenceEquals(SortingPriority, clone);
            if (sortingPriorityChanged)
            {
                SortingPriority = clone;
            }
        }
        #endregion

        #region ITextValueForBoolean Members
        
        string Obnevio.UI.EditPanel.EditRadioBooleanControl.IDesigner.TrueValueText
        {
            // Text labels for the two choices of a radio boolean edit control: the true choice is
            // shown with the document text and the false choice with the shortcut text.
            get { return Obnevio.Workflow.Resources.ResolveShortcuts_Document; }
        }

        string Obnevio.UI.EditPanel.EditRadioBooleanControl.IDesigner.FalseValueText
        {
            get { return Obnevio.Workflow.Resources.ResolveShortcuts_Shortcut; }
        }
        #endregion
    }

    /// <summary>
    /// Options for the activity
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class FindEntriesOptions : Obnevio.Serialization.ILfSerializable, ICloneable
    {
        #region Private fields
        /// <summary>
        /// Each part starts as a new default instance, so a fresh options object has no null parts,
        /// and ReadXml fills the existing instances in place.
        /// </summary>
        private FindEntriesPathInformation pathInformation = new FindEntriesPathInformation();
        private FindEntriesFilterOptions filterOptions = new FindEntriesFilterOptions();
        private AdditionalColumnOptions columnOptions = new AdditionalColumnOptions();
        private RetrieveFieldValue.UI.FieldsOptions fieldOptions = new RetrieveFieldValue.UI.FieldsOptions();
        private SortingOptions sortingOptions = new SortingOptions();
        #endregion

        #region Public constants
        /// <summary>
        /// Primary xml element name for serialization.
        /// </summary>
        public const string XmlElementName = "FindEntriesOptions";
        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// The path for the find entry.
        /// </summary>
        public FindEntriesPathInformation Search
        {
            get { return pathInformation; }
            set { pathInformation = value; }
        }

        /// <summary>
        /// Filter options
        /// </summary>
        public FindEntriesFilterOptions FilterOptions
        {
            get { return filterOptions; }
            set { filterOptions = value; }
        }

        /// <summary>
        /// The selected columns to add.
        /// </summary>
        public AdditionalColumnOptions ColumnOptions
        {
            get { return columnOptions; }
            set { columnOptions = value; }
        }

        /// <summary>
        /// The selected field options
        /// </summary>
        public RetrieveFieldValue.UI.FieldsOptions FieldOptions
        {
            get { return fieldOptions; }
            set { fieldOptions = value; }
        }

        /// <summary>
        /// Get or set the sorting order
        /// </summary>
        public SortingOptions SortingOptions
        {
            get { return sortingOptions; }
            set { sortingOptions = value; }
        }

        /// <summary>
        /// Read previously saved options from the provided xml reader.
        /// </summary>
        /// <param name="reader">XmlReader to read options from.</param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Nothing is read unless the reader is positioned on the FindEntriesOptions element.
            // Otherwise the current values stay as they are.
            if (reader.Name == XmlElementName)
            {
                // Moves past the start tag to the first child. The path and filter parts are then
                // read unconditionally, in the order WriteXml writes them.
                reader.Read();
                pathInformation.ReadXml(reader, version, provider);
                filterOptions.ReadXml(reader, version, provider);
                // The extra columns, fields and sorting parts are read only when their element
                // comes next. XML without them keeps the default instances created in the fields.
                if (reader.Name == "ExtraColumns")
                    ColumnOptions.ReadXml(reader, version, provider);
                if(reader.Name == "FieldOptions")
                    FieldOptions.ReadXml(reader, version, provider);
                if(reader.Name == "SortingOptions")
                    SortingOptions.ReadXml(reader, version, provider);
                
                // Consumes the closing FindEntriesOptions tag, leaving the reader just after this
                // element for the caller.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Save these options to the provided XmlWriter in xml format.
        /// </summary>
        /// <param name="writer">The XmlWriter to use when writing options.</param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // All five parts are written inside one FindEntriesOptions element, in the fixed order
            // that ReadXml reads them.
            writer.WriteStartElement(XmlElementName);
            pathInformation.WriteXml(writer, provider);
            filterOptions.WriteXml(writer, provider);
            columnOptions.WriteXml(writer, provider);
            FieldOptions.WriteXml(writer, provider);
            SortingOptions.WriteXml(writer,provider);
            writer.WriteEndElement();
        }
        
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Create a clone of these options.
        /// </summary>
        /// <returns>A clone of these options.</returns>
        public FindEntriesOptions Clone()
        {
            // MemberwiseClone copies only references, so each part is then replaced with its own
            // clone. Without this, the copy and the original would share the same part objects.
            FindEntriesOptions clone = (FindEntriesOptions)MemberwiseClone();
            clone.Search = (FindEntriesPathInformation)Search.Clone();
            clone.FilterOptions = FilterOptions.Clone();
            clone.columnOptions = ColumnOptions.Clone();
            clone.FieldOptions = FieldOptions.Clone();
            clone.SortingOptions = SortingOptions.Clone();

            return clone;
        }

        object ICloneable.Clone()
        {
            // The non-generic ICloneable entry point returns the same deep copy.
            return Clone();
        }
        #endregion

    }
}
