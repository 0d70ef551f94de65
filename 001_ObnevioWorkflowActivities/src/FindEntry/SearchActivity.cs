/*
 * Defines the designer proxy for a repository search activity and the options object it edits and
 * publishes. SearchActivityProxy keeps every editable value in one SearchOptions instance. Its
 * five properties and the string-keyed GetProperty and SetProperty read and write that instance,
 * while the XML methods and Publish pass it on whole. Changing the extra columns or fields
 * rebuilds what can be sorted on, and renaming a token rewrites the query text. SearchOptions
 * writes its five parts to XML in a fixed order and clones them part by part.
 */
using System.ComponentModel;
using System.Xml;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.UI.EditPanel.EditRadioBooleanControl;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.FindEntry.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Workflow.ComponentModel.Design;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [SRDisplayName("SearchActivity_Name")]
    [SRDescription("SearchActivity_Desc")]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [HelpTopic("Search Repository")]
    [SRBitmap("searchActivity")]
    [CombinedPropertiesSummaryAttribute(new string[] { "ProfileId", "Query", "ResultSetSize", "AdditionalColumns", "Fields", "SortingPriority" })]
    [SRManagedToken("ResultsCount", typeof(int), true, MetaTypes = TokenMetaTypes.ExclusiveRange | TokenMetaTypes.InclusiveLowerBound)]
    [DefaultProperty("Query")]
    [ProxyFor(typeof(SearchTaskActivity))]
    [Designer(typeof(SearchValidator), typeof(LFValidatorBase))]
    public class SearchActivityProxy : ProfileActivityProxy, ISupportDataTokens
      , IDesigner // Designer of EditRadioBooleanControl
      , ITokenRenamedTarget
      , IManageTokens
    {
        #region Data Fields

        // Single store for all five editable settings; each property below reads and writes
        // through it.
        SearchOptions options = new SearchOptions();

        #endregion
        #region Data Field Names
        // These names are the keys for GetProperty, SetProperty, GetPropertyNames and
        // ValidateProperty, and the names passed with change notifications.
        protected const string QueryPropertyName = "Query";
        protected const string ResultSetSizePropertyName = "ResultSetSize";
        protected const string AdditionalColumnOptionsPropertyName = "AdditionalColumns";
        protected const string FieldPropertyName = "Fields";
        protected const string SortPropertyName = "SortingPriority";
        #endregion

        #region Properties

        [SRDisplayName("SearchActivity_Query_Name")]
        [SRInstructions("SearchActivity_Query_Instructions")]
        [EditControl(typeof(SearchEditControl))]
        [Sortable(11)]
        [SearchQuerySummary]
        public AdvancedQuery Query
        {
            get
            {
                return options.AdvancedQuery;
            }
            set
            {
                // The change notification, carrying the old and new values, is raised only when
                // the new value differs by the type's != operator.
                if (this.options.AdvancedQuery != value)
                {
                    AdvancedQuery oldQuery = options.AdvancedQuery;
                    options.AdvancedQuery = value;
                    OnPropertyChanged(QueryPropertyName, oldQuery, value);
                }
            }
        }

        [SRDisplayName("SearchActivity_ResultSetSize_Name")]
        [EditControl(typeof(ResultSetSizeEditControl), ConstructorArguments = new object[] { true })]
        [Sortable(20)]
        [SRModifyExistingAttributeSummary("SearchResultsToReturn", typeof(SearchResultsSizeSummaryAttribute))]
        public ResultSetSize ResultSetSize
        {
            get
            {
                return options.ResultSetSize;
            }
            set
            {
                if (this.options.ResultSetSize != value)
                {
                    ResultSetSize oldResultSetSize = options.ResultSetSize;
                    options.ResultSetSize = value;
                    OnPropertyChanged(ResultSetSizePropertyName, oldResultSetSize, value);
                }
            }
        }

        [SRDisplayName("FindEntryActivity_ExtraColumnsName")]
        [EditControl(typeof(AdditionalPropertiesEditControl))]
        [Sortable(30)]
        public AdditionalColumnOptions AdditionalColumns
        {
            get
            {
                return options.ColumnOptions;
            }
            set
            {
                if (this.options.ColumnOptions != value)
                {
                    AdditionalColumnOptions oldAdditionalColumnOptions = this.options.ColumnOptions;
                    this.options.ColumnOptions = value;
                    this.OnPropertyChanged(AdditionalColumnOptionsPropertyName, oldAdditionalColumnOptions, value);
                    // Extra columns change what can be sorted on, so the sorting list is rebuilt
                    // after this change has been announced.
                    UpdateSortingOptionsAvailablePropertyList();
                }
            }
        }

        [SRDisplayName("RetrieveFieldValueActivity_FieldName_Name")]
        [EditControl(typeof(FieldsEditControl), new object[] { false })]
        [Sortable(31)]
        public FieldsOptions Fields
        {
            get
            {
                return options.FieldOptions;
            }
            set
            {
                if (options.FieldOptions != value)
                {
                    FieldsOptions oldFields = options.FieldOptions;
                    options.FieldOptions = value;
                    OnPropertyChanged(FieldPropertyName, oldFields, value);
                    // Fields feed the sorting list as well; the rebuild runs after this change
                    // notification.
                    UpdateSortingOptionsAvailablePropertyList();
                }
            }
        }

        [SRDisplayName("FindEntriesActivity_SortingName")]
        [EditControl(typeof(SortColumnControl))]
        [Sortable(32)]
        public SortingOptions SortingPriority
        {
            get
            {
                return options.SortOptions;
            }
            set
            {
                if (this.options.SortOptions != value)
                {
                    SortingOptions oldSortingPriority = this.options.SortOptions;
                    this.options.SortOptions = value;
                    this.OnPropertyChanged(SortPropertyName, oldSortingPriority, value);
                }
            }
        }

        [Browsable(false)]
        [SRDisplayName("FindEntriesActivity_OutputEntries_Name")]
        [BindingSource(true)]
        public EntryListing OutputEntries
        {
            get
            {
                // The getter always returns null; the property carries only its type and the
                // attributes shown.
                return null;
            }
        }

        [Browsable(false)]
        [SRPropertyToken("SearchActivity_FirstResult_Token", IsParentToken = true)]
        [BindingSource(true)]
        [SRDisplayName("SearchActivity_FirstResult_Name")]
        public EntryInformation82 FirstResult
        {
            get
            {
                // Always null as well; the property carries only its type and its token and
                // binding attributes.
                return null;
            }
        }

        #endregion

        // Builds one token for each extra column, named "FirstResult_" plus that column's token
        // name. It then adds one token for each configured field, named by the field's default
        // token. Every token is typed string. For example, two extra columns and one field give
        // three tokens. Field tokens are added only when ColumnOptions is not null, because their
        // loop sits inside that check.
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            List<Token> managedTokens = new List<Token>();
            if (options.ColumnOptions != null)
            {
                foreach (int col in options.ColumnOptions.Columns)
                {
                    var columnType = (LFColumnType)col;
                    var tokenName = "FirstResult_" + EntryListingColumnsUtil.GetTokenNameForColumn(columnType);
                    var metaType = EntryListingColumnsUtil.GetTokenMetaTypeForColumn(columnType);
                    managedTokens.Add(new Token(base.SafeName, tokenName, typeof(string), null, false, metaType));
                }
                if (this.Fields != null)
                {
                    foreach (var fieldInformation in Fields.Fields)
                    {
                        System.Type type;
                        TokenMetaFlags metaFlags;
                        TokenMetaTypes metaTypes;
                        string defaultToken;
                        string nameConflictSuffix;
                        FieldsOptions.ConvertToTokenInfo(fieldInformation, culture, out type, out metaFlags, out metaTypes, out defaultToken, out nameConflictSuffix);
                        managedTokens.Add(new Token(base.SafeName, defaultToken, typeof(string), null, false, metaTypes));
                    }
                }
            }
            return managedTokens;
        }

        // Matches the exact, case-sensitive property name; any other name goes to the base class.
        public override object GetProperty(string propertyName)
        {
            if (QueryPropertyName == propertyName)
            {
                return this.Query;
            }
            else if (ResultSetSizePropertyName == propertyName)
            {
                return this.ResultSetSize;
            }
            else if (AdditionalColumnOptionsPropertyName == propertyName)
            {
                return this.AdditionalColumns;
            }
            else if (FieldPropertyName == propertyName)
            {
                return this.Fields;
            }
            else if (SortPropertyName == propertyName)
            {
                return this.SortingPriority;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            // Assignments go through the public setters, so change notifications and the
            // sorting-list rebuild still happen; a value of the wrong type makes the cast throw.
            if (QueryPropertyName == propertyName)
            {
                this.Query = (AdvancedQuery)value;
                return true;
            }
            else if (ResultSetSizePropertyName == propertyName)
            {
                this.ResultSetSize = (ResultSetSize)value;
                return true;
            }
            else if (AdditionalColumnOptionsPropertyName == propertyName)
            {
                this.AdditionalColumns = (AdditionalColumnOptions)value;
                return true;
            }
            else if (FieldPropertyName == propertyName)
            {
                this.Fields = (FieldsOptions)value;
                return true;
            }
            else if (SortPropertyName == propertyName)
            {
                SortingPriority = (SortingOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // The five search names are appended after the names the base class reports.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(QueryPropertyName);
            propertyNames.Add(ResultSetSizePropertyName);
            propertyNames.Add(AdditionalColumnOptionsPropertyName);
            propertyNames.Add(FieldPropertyName);
            propertyNames.Add(SortPropertyName);
            return propertyNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The options are published under the property name "Options".
            publisher.AssignToProperty(this, "Options", this.options);
        }

        #region ISupportDataTokens Members

        // Standard entry columns are included unless the activity is an IProxyEntryIterator that
        // turns them off; extra-column tokens and then field tokens follow. Unlike
        // GetManagedTokens, field data tokens use nameConflictSuffix as the name and defaultToken
        // as the display name. Each field token also carries the field's converted data type.
        List<DataToken> ISupportDataTokens.GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, CultureInfo cultureInfo)
        {
            List<DataToken> tokens = new List<DataToken>();
            IProxyEntryIterator proxy = activity as IProxyEntryIterator;
            if (proxy == null || proxy.IncludeStandardEntryTokens)
            {
                foreach (var column in EntryListing.CreateColumns(cultureInfo))
                {
                    tokens.Add(new DataToken(column.Name, column.ColumnType, column.DisplayName, column.MetaType));
                }
            }
            foreach (int col in options.ColumnOptions.Columns)
            {
                var columnType = (LFColumnType)col;

                var dataColumn = EntryListingColumnsUtil.CreateDataColumn(columnType);
                tokens.Add(new DataToken(dataColumn.Name, dataColumn.ColumnType, dataColumn.DisplayName, dataColumn.MetaType));
            }
            if (this.Fields != null)
            {
                foreach (var fieldInformation in Fields.Fields)
                {
                    System.Type dataType;
                    TokenMetaFlags metaFlags;
                    TokenMetaTypes metaTypes;
                    string defaultToken;
                    string nameConflictSuffix;
                    FieldsOptions.ConvertToTokenInfo(fieldInformation, cultureInfo, out dataType, out metaFlags, out metaTypes, out defaultToken, out nameConflictSuffix);

                    tokens.Add(new DataToken(nameConflictSuffix, dataType, defaultToken, metaTypes));
                }
            }
            return tokens;
        }

        #endregion

        #region ITokenRenamedTarget Members
        // Only the query text is scanned. When a rename changes it, a new AdvancedQuery is built
        // with the new text and keeps the old ResolveShortcuts value.
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string newTokenText;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.AdvancedQuery.Query, oldName, newName, part, data, out newTokenText))
            {
                // Assigned to options directly rather than through Query, so OnPropertyChanged is
                // not raised; the refresh notification and the summary refresh that follow update
                // the designer instead.
                this.options.AdvancedQuery = new AdvancedQuery(newTokenText, this.options.AdvancedQuery.ResolveShortcuts);
                NotifyPropertyRefresh(SearchActivityProxy.QueryPropertyName);

                this.Description.RefreshSummary();
            }
        }
        #endregion

        #region XML serialization methods
        protected override void ReadProperties(XmlReader reader)
        {
            // Base properties are read before the options element, in the same order
            // WriteProperties writes them.
            base.ReadProperties(reader);
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }

        #endregion

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            if (propertyName == SearchActivityProxy.QueryPropertyName)
            {
                // A null or empty query text adds an error; base validation still runs afterwards.
                if (string.IsNullOrEmpty(this.Query.Query))
                {
                    collection.AddError(ActivityWarnings.Validation_Search_Blank);
                }
            }
            base.ValidateProperty(propertyName, collection);
        }

        #region IDesigner Members
        // Labels for the shortcut radio control: true shows the document text and false shows the
        // shortcut text.
        string IDesigner.TrueValueText
        {
            get { return Resources.ResolveShortcuts_Document; }
        }

        string IDesigner.FalseValueText
        {
            get { return Resources.ResolveShortcuts_Shortcut; }
        }
        #endregion IDesigner Members

        #region Sorting Options
        // Works on a clone of the current sort options. Its available list becomes the default
        // columns, then the extra columns, then the fields, and after that its
        // UpdateSortingPriorityList is called. The result is assigned through SortingPriority only
        // when it differs, so an unchanged list raises no notification.
        private void UpdateSortingOptionsAvailablePropertyList()
        {
            var tempSortOptions = SortingPriority.Clone();
            var sortingProperties = SortingOptions.CreateDefaultColumn();
            sortingProperties.AddRange(AdditionalColumns.Columns.Select(col => new SortingProperty(SortingPropertyType.Column, col)).ToList());
            sortingProperties.AddRange(Fields.Fields.Select(field => new SortingProperty(SortingPropertyType.Field, field)));
            tempSortOptions.AvailablePropertyList = sortingProperties;
            tempSortOptions.UpdateSortingPriorityList();
            if (SortingPriority != tempSortOptions)
            {
                this.SortingPriority = tempSortOptions;
            }
        }
        #endregion
    }

    #region SearchActivityOptions definition
    /// <summary>
    /// Holder for the five search settings that the proxy edits and publishes, with XML reading and
    /// writing and cloning.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class SearchOptions : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "Options";

        /// <summary>
        /// Each part starts out constructed, so the getters return non-null values until a setter
        /// assigns something else.
        /// </summary>
        private AdvancedQuery advancedQuery = new AdvancedQuery();
        private ResultSetSize resultSetSize = new ResultSetSize();
        private AdditionalColumnOptions additionalColumns = new AdditionalColumnOptions();
        private FieldsOptions fieldOptions = new FieldsOptions();
        private SortingOptions sortOptions = new SortingOptions();

        public ResultSetSize ResultSetSize
        {
            get
            {
                return resultSetSize;
            }
            set
            {
                resultSetSize = value;
            }
        }

        public AdvancedQuery AdvancedQuery
        {
            get
            {
                return advancedQuery;
            }
            set
            {
                advancedQuery = value;
            }
        }

        public AdditionalColumnOptions ColumnOptions
        {
            get
            {
                return additionalColumns;
            }
            set
            {
                additionalColumns = value;
            }
        }

        public FieldsOptions FieldOptions
        {
            get
            {
                return fieldOptions;
            }
            set
            {
                fieldOptions = value;
            }
        }

        public SortingOptions SortOptions
        {
            get
            {
                return sortOptions;
            }
            set
            {
                sortOptions = value;
            }
        }

        #region XML serialization methods

        /// <summary>
        /// The reader must sit on the "Options" element; any other element goes to
        /// XmlUtility.ThrowUnexpectedElementError. The query is read unconditionally.
        /// ResultSetSize, ExtraColumns, FieldOptions and SortingOptions are then each read only if
        /// the reader is on that element, in that order. An absent element leaves the current value
        /// in place.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Moves past the Options start tag to its first child.
                reader.Read();
                this.advancedQuery.ReadXml(reader, version, provider);
                if (reader.Name == "ResultSetSize")
                {
                    this.resultSetSize.ReadXml(reader, version, provider);
                }
                if (reader.Name == "ExtraColumns")
                {
                    this.additionalColumns.ReadXml(reader, version, provider);
                }
                if (reader.Name == "FieldOptions")
                {
                    this.FieldOptions.ReadXml(reader, version, provider);
                }
                if (reader.Name == "SortingOptions")
                {
                    this.SortOptions.ReadXml(reader, version, provider);
                }
                // Consumes the closing Options tag that follows the last part read.
                reader.ReadEndElement();
                return;
            }
            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Writes all five parts in the order ReadXml checks for them, so its output is read
            // back in full.
            writer.WriteStartElement(SearchOptions.XmlElementName);
            this.advancedQuery.WriteXml(writer, provider);
            this.resultSetSize.WriteXml(writer, provider);
            this.additionalColumns.WriteXml(writer, provider);
            this.FieldOptions.WriteXml(writer, provider);
            this.SortOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Starts from MemberwiseClone, then replaces each of the five parts with the result of its
        /// own Clone instead of keeping the references MemberwiseClone copied.
        /// </summary>
        public SearchOptions Clone()
        {
            var newOptions = (SearchOptions)this.MemberwiseClone();

            newOptions.advancedQuery = this.AdvancedQuery.Clone();
            newOptions.resultSetSize = this.resultSetSize.Clone();
            newOptions.additionalColumns = this.additionalColumns.Clone();
            newOptions.FieldOptions = this.FieldOptions.Clone();
            newOptions.SortOptions = this.SortOptions.Clone();

            return newOptions;
        }

        object ICloneable.Clone()
        {
            // The explicit ICloneable implementation forwards to the typed Clone.
            return Clone();
        }

        #endregion
    }
    #endregion
}
