/*
 * Contains two classes. SearchTaskActivity runs a search through ISearchService. It either waits
 * for a submitted server task or processes results returned directly, and then turns those results
 * into tokens: output file, first entry, result count, extra columns and field values.
 * FindEntryActivityProxy is the design-time side. It keeps a FindEntryOptions and a
 * FindEntryPerformanceOptions, exposes their parts as named properties, serializes them in a fixed
 * order, validates the entry path, lists the tokens its settings produce, and publishes both
 * option objects as "Options" and "PerformanceOptions".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Workflow.ComponentModel;

using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.FindEntry
{
	public class SearchTaskActivity : ProfileTaskGenericActivityBase
	{
		public const string FirstResultPropertyName = "FirstResult";

		/// <summary>
		/// Registered in the static constructor. It backs FirstResult, which ProcessResults fills
		/// with the first entry found.
		/// </summary>
		private static readonly DependencyProperty FirstResultProperty;

		static SearchTaskActivity()
		{
			FirstResultProperty = DependencyProperty.Register(FirstResultPropertyName, typeof(EntryInformation82), typeof(SearchTaskActivity));
		}

		/// <summary>
		/// Gets or sets the options for the Find Entry task.
		/// </summary>
		public SearchOptions Options { get => (SearchOptions)OptionsBase; set => OptionsBase = value; }

		/// <summary>
		/// Gets the output entry file locations.
		/// </summary>
		public WorkflowFileData OutputEntries => (WorkflowFileData)GetValue(WorkflowFileData.WorkflowFileDataProperty);

		/// <summary>
		/// Gets or sets the first output result.
		/// </summary>
		public EntryInformation82 FirstResult { get => (EntryInformation82)GetValue(FirstResultProperty); set => SetValue(FirstResultProperty, value); }

		/// <summary>
		/// The Runtime Class will do all the work.
		/// This method creates the runtime data, executes the runtime data,
		/// and optionally returns whether all the work was done directly without a server job.
		/// </summary>
		protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
		{
			ISearchService searchService = ActivityUtils.GetService<ISearchService>(executionContext);
			// The options are cloned so that the task options built below work on their own copy.
			// A missing service or null options gives a tracked warning and closes the activity
			// without searching.
			SearchOptions options = Options.Clone();
			if (searchService == null || options == null)
			{
				TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, "ISearchService"));
				Unsubscribe(executionContext, this);
				return ActivityExecutionStatus.Closed;
			}
			ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
			SearchTaskOptions taskOptions = SearchTaskOptions.Create(executionContext, tokenService, options, GetProfile(executionContext));

			// The workflow path is the activity name, a space, then ".xml". For example, an
			// activity named "Search1" gives "Search1 .xml".
			var file = new WFFileInfo(string.Format("{0} {1}", Name, ".xml"), this);
			taskOptions.WorkflowPath = file.FullName;

			var executeTaskResult = searchService.Execute(CreateExecuteOptions(executionContext), taskOptions);
			// The token is copied before the status check so that both the submitted path and the
			// direct path keep the same tracking token.
			TaskToken = executeTaskResult.TaskToken;// Transfer the tracking guid.
			// Submitted means the search runs as a server job; the activity stays Executing, and
			// results are handled later through ProcessResults.
			if (executeTaskResult.Status == ExecuteTaskStatus.Submitted)
			{
				return ActivityExecutionStatus.Executing;
			}
			// Otherwise the service returned the results inline, and they are handed straight to
			// the base class for processing.
			return ProcessTaskDirectlyExecutedEvent(executionContext, executeTaskResult.DirectExecuteResults);
		}

		protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
		{
			var executeTaskOptions = base.CreateExecuteOptions(context);
			// The server option RunSearchActivityAsTask sets NeverExecuteDirectly, so the server
			// setting decides whether the search may run directly.
			executeTaskOptions.NeverExecuteDirectly = (bool)Obnevio.Workflow.ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunSearchActivityAsTask);
			return executeTaskOptions;
		}

		/// <summary>
		/// After the task has completed, the task will call this method on the activity,
		/// this allows the activity to process any results from the Runtime.
		/// </summary>
		protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
		{
			// Stays true unless at least one returned column is written. While it is true, the
			// configured columns later receive default values. For example, a search with no
			// results still gets a FirstResult_ token for each configured column.
			bool processedAdditionalColumns = true;
			SearchTaskResult searchResult = null;
			ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
			int resultsCount = 0;
			if (results.SuccessWithResults)
			{
				searchResult = results.GetFirstResult<SearchTaskResult>();
				if (searchResult != null)
				{
					// The result file is recorded as external output data and stored under the
					// shared WorkflowFileData property that OutputEntries reads.
					var entries = new WorkflowFileData(searchResult.OutputFile, WorkflowFileFlags.ExternalData | WorkflowFileFlags.OutputFile);
					SetValue(WorkflowFileData.WorkflowFileDataProperty, entries);
					resultsCount = searchResult.Count;
					this.FirstResult = searchResult.FirstEntry;
					if (searchResult.AdditionalColumns != null && tokenService != null)
					{
						foreach (var columnData in searchResult.AdditionalColumns)
						{
							processedAdditionalColumns = false;
							string columnTokenName = EntryListingColumnsUtil.GetTokenNameForColumn(columnData.Column);
							tokenService.SetTokenValue(this, string.Format("FirstResult_{0}", columnTokenName), columnData.Value);
						}
					}
					if (searchResult.FieldsData != null)
					{
						// The template token is set only when field data came back with the
						// result.
						tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "RetrieveFieldValueActivity_TemplateToken", searchResult.TemplateName);
					}
				}
			}
			if (tokenService != null)
			{
				// ResultsCount is always written when a token service exists. It is 0 when the
				// search failed or returned nothing.
				tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "ResultsCount", resultsCount);
				if (processedAdditionalColumns && Options.ColumnOptions != null)
				{
					foreach (var columnType in Options.ColumnOptions.Columns)
					{
						LFColumnType column = (LFColumnType)columnType;
						string columnTokenName = EntryListingColumnsUtil.GetTokenNameForColumn(column);
						var defaultValue = EntryListingColumnsUtil.GetDefaultColumnValue(column);
						tokenService.SetTokenValue(this, string.Format("FirstResult_{0}", columnTokenName), defaultValue);
					}
				}

				// This set is shared with RetrieveFieldValueTaskActivity.SetTokenValue and
				// compares names case-insensitively. An indexed field writes its bare field-name
				// token only the first time that name appears. For example, with indexed fields
				// "Amount" and "amount", only the first one writes it.
				HashSet<string> tokenNamesOnActivity = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
				foreach (var fieldInformation in Options.FieldOptions.Fields)
				{
					// The empty array is the default, so fields with no matching data, or with no
					// search result at all, still get their tokens.
					var data = new string[0];
					if (searchResult != null)
					{
						var foundData = RetrieveFieldValueTaskActivity.FindFieldValueData(fieldInformation.Field, searchResult.FieldsData);
						if (foundData != null)
						{
							data = foundData.Data;
						}
					}
					string tokenName = fieldInformation.Field;
					if (fieldInformation.Index.HasValue && tokenNamesOnActivity.Add(tokenName))
					{
						tokenService.SetTokenValue(this, tokenName, data);
					}
					var culture = RetrieveFieldValueTaskActivity.QueryCultureInfo(fieldInformation, executionContext);
					RetrieveFieldValueTaskActivity.SetTokenValue(culture, tokenNamesOnActivity, data, fieldInformation, tokenService, this);
				}
			}
			// The tracking message depends on the count. 0 and 1 have fixed texts, and any other
			// count is formatted in, for example 5.
			switch(resultsCount)
			{
				case 0:
					TrackInformation(Resources.SearchActivity_Track_NoEntry);
					break;
				case 1:
					TrackInformation(Resources.SearchActivity_Track_OneEntry);
					break;
				default:
					TrackInformation(string.Format(Resources.SearchActivity_Track_MoreThanOneEntry, resultsCount));
					break;
			}
		}

		/// <summary>
		/// The task service is the same ISearchService that OnExecuteTask uses.
		/// </summary>
		protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
		{
			return ActivityUtils.GetService<ISearchService>(context);
		}
	}

    /// <summary>
    /// This Activity will search for files.
    /// </summary>
    [ProxyFor(typeof(FindEntryTaskActivity))]
    [SRDisplayName(nameof(Resources.FindEntryActivity_Name))]
    [SRDescription(nameof(Resources.FindEntryActivity_Desc))]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRBitmap("findEntry")]
    [DefaultProperty("EntryPath")]
    [HelpTopic("Find Entry")]
    [SRManagedToken("EntryFound", typeof(int), true, MetaTypes = TokenMetaTypes.BindingSource | TokenMetaTypes.StaticValue)]
    [SRManagedToken(nameof(Resources.RetrieveFieldValueActivity_TemplateToken), typeof(string), true, MetaTypes = TokenMetaTypes.NoUserInput | TokenMetaTypes.StaticValue)]
    [CombinedPropertiesSummary("ProfileId", "EntryPath", nameof(AdditionalColumns), nameof(Fields))]
    [Designer(typeof(FindEntryValidator), typeof(LFValidatorBase))]
    public class FindEntryActivityProxy : ProfileActivityProxy, Obnevio.UI.EditPanel.EditRadioBooleanControl.IDesigner, ITokenRenamedTarget, IManageTokens
    {
        #region Property Names

        protected const string EntryPathPropertyName = "EntryPath";

        protected const string AdditionalColumnsPropertyName = "AdditionalColumns";

        protected const string OutputEntryPropertyName = "OutputEntry";

        protected const string MessagesToLogPropertyName = "MessagesToLog";

        protected const string FieldPropertyName = "Fields";

        #endregion

        #region Variables

        /// <summary>
        /// These two objects hold all of this proxy's own settings. The properties below read and
        /// write straight through them, and ReadProperties, WriteProperties and Publish use them as
        /// whole objects.
        /// </summary>
        FindEntryOptions options = new FindEntryOptions();
        FindEntryPerformanceOptions performanceOptions = new FindEntryPerformanceOptions();

        #endregion

        #region Non Private Properties

        /// <summary>
        /// Gets or sets the FindPathInformation.  The options specify how to find the file or folder, or list entries in a file or folder.
        /// </summary>
        [SRDisplayName(nameof(Resources.FindEntryActivity_EntryPath_Name))]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.RequiresNotNull)]
        [EditControl(typeof(UI.FindEntryEditControl), false)]
        [Sortable(11)]
        [FindEntryPathInformationSummary()]
        public FindEntryPathInformation EntryPath
        {
            get
            {
                return options.SearchInformation;
            }
            set
            {
                // Values are compared by reference. Assigning the same instance raises nothing; a
                // different instance is stored and OnPropertyChanged receives both the old and new
                // values.
                if (options.SearchInformation != value)
                {
                    FindEntryPathInformation oldValue = options.SearchInformation;
                    options.SearchInformation = value;
                    OnPropertyChanged(EntryPathPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets extra columns.
        /// </summary>
        [SRDisplayName(nameof(Resources.FindEntryActivity_ExtraColumnsName))]
        [EditControl(typeof(UI.AdditionalPropertiesEditControl), false)]
        [Sortable(20)]
        public AdditionalColumnOptions AdditionalColumns
        {
            get
            {
                return options.ExtraColumns;
            }
            set
            {
                if (options.ExtraColumns != value)
                {
                    AdditionalColumnOptions oldValue = options.ExtraColumns;
                    options.ExtraColumns = value;
                    OnPropertyChanged(AdditionalColumnsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets fields value options.
        /// </summary>
        [SRDisplayName(nameof(Resources.RetrieveFieldValueActivity_FieldName_Name))]
        [EditControl(typeof(UI.FieldsEditControl), new object[] {
            true}, false)]
        [Sortable(30)]
        public Workflow.Activities.RetrieveFieldValue.UI.FieldsOptions Fields
        {
            get
            {
                return options.FieldOptions;
            }
            set
            {
                if (options.FieldOptions != value)
                {
                    var oldValue = options.FieldOptions;
                    options.FieldOptions = value;
                    OnPropertyChanged(FieldPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// MessagesToLog is stored in performanceOptions rather than options, so it is written
        /// under its own PerformanceOptions element.
        /// </summary>
        [SRDisplayName(nameof(Resources.FindEntryActivity_MessagesToLog))]
        [EditControl(typeof(Obnevio.UI.EditPanel.EditRadioEnumControl), ConstructorArguments = new object[] { typeof(FindEntryMessagesToLog) })]
        [SRCategory("Advanced")]
        public FindEntryMessagesToLog MessagesToLog
        {
            get
            {
                return this.performanceOptions.MessagesToLog;
            }
            set
            {
                if (performanceOptions.MessagesToLog != value)
                {
                    FindEntryMessagesToLog oldValue = performanceOptions.MessagesToLog;
                    performanceOptions.MessagesToLog = value;
                    OnPropertyChanged(MessagesToLogPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the output entry information.  
        /// </summary>
        [SRDisplayName(nameof(Resources.FindEntryActivity_OutputEntry_Name))]
        [Browsable(false)]
        [BindingSource(true)]
        [SRPropertyToken("FindEntry_OutputEntry", IsParentToken = true)]
        public EntryInformation82 OutputEntry => null;

        [ReadOnly(true)]
        [SRDisplayName(nameof(Resources.MoveEntryActivity_ParentFolder_Name))]
        [BindingSource(true)]
        [Browsable(false)]
        [SRPropertyToken(nameof(Resources.MoveEntryActivity_ParentFolder_Name), 
            IsParentToken = true, MetaTypes = TokenMetaTypes.NoUserInput)]
        public EntryInformation82 ParentFolder
        {
            // The getter always returns null and the setter discards its value. Only the
            // attributes above give this property any effect.
            get { return null; }
            set { /* ignores the value */}
        }

        #endregion

        #region Public Functions

        public override object GetProperty(string propertyName)
        {
            // Names are compared by exact string match, and any name not listed here falls through
            // to the base proxy.
            if (propertyName == EntryPathPropertyName)
            {
                return EntryPath;
            }
            if (propertyName == MessagesToLogPropertyName)
            {
                return MessagesToLog;
            }
            if (propertyName == AdditionalColumnsPropertyName)
            {
                return AdditionalColumns;
            }
            if (propertyName == FieldPropertyName)
            {
                return Fields;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Each value is cast to the matching property type, so a value of the wrong type throws.
        /// Returning true marks the name as handled here.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == EntryPathPropertyName)
            {
                this.EntryPath = (FindEntryPathInformation)value;
                return true;
            }
            if (propertyName == MessagesToLogPropertyName)
            {
                this.MessagesToLog = (FindEntryMessagesToLog)value;
                return true;
            }
            if (propertyName == AdditionalColumnsPropertyName)
            {
                this.AdditionalColumns = (AdditionalColumnOptions)value;
                return true;
            }
            if (propertyName == FieldPropertyName)
            {
                this.Fields = (Workflow.Activities.RetrieveFieldValue.UI.FieldsOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base names come first, followed by this proxy's four names.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(EntryPathPropertyName);
            propertyNames.Add(MessagesToLogPropertyName);
            propertyNames.Add(AdditionalColumnsPropertyName);
            propertyNames.Add(FieldPropertyName);
            return propertyNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The whole option objects are published, not their separate parts.
            publisher.AssignToProperty(this, "Options", options);
            publisher.AssignToProperty(this, "PerformanceOptions", performanceOptions);
        }

        public IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo culture)
        {
            // Each extra column gives one token named "OutputEntry_" followed by its column token
            // name. Each configured field gives one token whose name, type and flags come from
            // ConvertToTokenInfo.
            List<Token> returnList = new List<Token>();
            if (options.ExtraColumns != null)
            {
                foreach (var columnType in options.ExtraColumns.Columns)
                {
                    LFColumnType column = (LFColumnType)columnType;
                    string columnTokenName = EntryListingColumnsUtil.GetTokenNameForColumn(column);
                    TokenMetaTypes metaTokenType = EntryListingColumnsUtil.GetTokenMetaTypeForColumn(column);
                    returnList.Add(new Token(this.SafeName, string.Format("OutputEntry_{0}", columnTokenName), typeof(string), null, false, metaTokenType));
                }
            }
            if (this.Fields != null)
            {
                foreach (var field in this.Fields.Fields)
                {
                    Obnevio.Workflow.Activities.RetrieveFieldValue.UI.FieldsOptions.ConvertToTokenInfo(
                        field, culture, out Type type, out TokenMetaFlags metaFlags, out TokenMetaTypes tokenMetaTypes, out string name, out string description);
                    returnList.Add(new Token(SafeName, name, type, null, false, tokenMetaTypes, metaFlags));
                }
            }
            return returnList;
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool changed = false;
            // Without search information there are no token names to rename.
            if (options.SearchInformation == null)
            {
                return;
            }
            // The |= form makes both EntryID and Path get updated, so a rename that touches either
            // one counts as a change.
            changed |= ActivityTokenUtil.UpdateNameOfTokens(options.SearchInformation.EntryID, oldName, newName, part, data, out string newEntryIDName);
            changed |= ActivityTokenUtil.UpdateNameOfTokens(options.SearchInformation.Path, oldName, newName, part, data, out string newPath);
            if (changed)
            {
                // The search information is cloned before editing, so the earlier instance stays
                // unchanged. Because the EntryPath setter is bypassed, NotifyPropertyRefresh and
                // the summary refresh take the place of OnPropertyChanged.
                options.SearchInformation = options.SearchInformation.Clone();
                options.SearchInformation.EntryID = newEntryIDName;
                options.SearchInformation.Path = newPath;
                NotifyPropertyRefresh(EntryPathPropertyName, false, true, true);
                Description.RefreshSummary();
            }
        }

        #endregion

        #region Protected Functions

        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // The read order must match WriteProperties: base properties, then options, then the
            // PerformanceOptions element if present. No version or service provider is passed.
            options.ReadXml(reader, null, null);
            if (reader.Name == "PerformanceOptions")
            {
                performanceOptions.ReadXml(reader, null, null);
            }
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
            performanceOptions.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == EntryPathPropertyName)
            {
                if (EntryPath == null)
                {
                    collection.AddError(ActivityWarnings.Validation_FindEntry_Blank);
                }
                else if (EntryPath.FindById)
                {
                    // In by-ID mode, an ID without tokens that is not an integer is invalid, and
                    // an integer below 1 is rejected. For example, "abc" gives InvalidID and "0"
                    // gives IDLessThanOne. A new FindEntryPathInformation defaults to find-by-ID
                    // with ID "0", so it fails validation until the ID is set.
                    bool isNumeric = int.TryParse(EntryPath.EntryID, out int intent);
                    if (!TokenParser.HasTokens(EntryPath.EntryID) && !isNumeric)
                    {
                        collection.AddError(ActivityWarnings.Validation_FindEntry_InvalidID);
                    }
                    else if (isNumeric && intent < 1)
                    {
                        collection.AddError(ActivityWarnings.Validation_FindEntry_IDLessThanOne);
                    }
                }
                else
                {
                    // In path mode, only a null or empty path is rejected.
                    if (string.IsNullOrEmpty(EntryPath.Path))
                    {
                        collection.AddError(ActivityWarnings.Validation_FindEntry_Blank);
                    }
                }
            }
        }
        #endregion

        #region EditRadioBooleanControl.IDesigner Members

        /// <summary>
        /// These are the labels the radio control shows for true and false.
        /// </summary>
        string Obnevio.UI.EditPanel.EditRadioBooleanControl.IDesigner.TrueValueText => Resources.ResolveShortcuts_Document;

        string Obnevio.UI.EditPanel.EditRadioBooleanControl.IDesigner.FalseValueText => Resources.ResolveShortcuts_Shortcut;

        #endregion

    }
}
