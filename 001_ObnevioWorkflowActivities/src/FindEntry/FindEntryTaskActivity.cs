/*
 * Runtime side of a find-entry step. GetTaskOptions builds a FindEntryTaskOptions request from the
 * step's options: it copies the search value, shortcut setting, profile, extra columns, fields and
 * logging choice, then resolves tokens in the search value. ProcessResults stores the found entry
 * and its parent in two dependency properties, then writes per-column and per-field data tokens,
 * the template name and an EntryFound flag for later activities. When nothing is found, the column
 * tokens still receive default values and the field tokens receive empty arrays.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.FindEntry
{
    /// <summary>
    /// Implements the actual Find Entry runtime activity to find an entry in Obnevio
    /// </summary>
    /// <preliminary/>
    public class FindEntryTaskActivity : ProfileTaskObnevioActivityBase
    {
        /// <summary>
        /// Also used as the prefix for per-column tokens, which are named "OutputEntry_" followed
        /// by the column's token name.
        /// </summary>
        internal const string OutputEntryPropertyName = "OutputEntry";
        internal const string ParentFolderPropertyName = "ParentFolder";
        private static readonly DependencyProperty OutputEntryProperty;

        private static readonly DependencyProperty ParentFolderProperty;

        /// <summary>
        /// Static constructor to initialize dependency properties.
        /// </summary>
        static FindEntryTaskActivity()
        {
            // Both dependency properties are registered once for the type in the static
            // constructor, before any instance calls GetValue or SetValue on them.
            FindEntryTaskActivity.OutputEntryProperty = 
                DependencyProperty.Register(OutputEntryPropertyName, typeof (EntryInformation82), 
                    typeof (FindEntryTaskActivity));
            ParentFolderProperty = DependencyProperty.Register(ParentFolderPropertyName, typeof (EntryInformation82),
                typeof (FindEntryTaskActivity));
        }

        /// <summary>
        /// Find Entry options
        /// </summary>
        public FindEntryOptions Options
        {
            get { return (FindEntryOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        /// <summary>
        /// Specifies which events are logged from this activity
        /// </summary>
        public FindEntryPerformanceOptions PerformanceOptions
        {
            get { return (FindEntryPerformanceOptions)PerformanceOptionsBase; }
            set { PerformanceOptionsBase = value; }
        }

        /// <summary>
        /// Holds information about the entry that was found.
        /// </summary>
        public EntryInformation82 OutputEntry
        {
            get { return (EntryInformation82)GetValue(OutputEntryProperty); }
            set { SetValue(OutputEntryProperty, value); }
        }

        /// <summary>
        /// Holds information about the entry's parent if it was found
        /// </summary>
        public EntryInformation82 ParentFolder
        {
            get { return (EntryInformation82) GetValue(ParentFolderProperty); }
            set { SetValue(ParentFolderProperty, value); }
        }

        /// <summary>
        /// Return the FindEntryTaskOptions from this activity's FindEntryOptions
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            FindEntryOptions options = Options;

            FindEntryTaskOptions taskOptions = new FindEntryTaskOptions();

            // Copy the search options
            taskOptions.FindById = options.SearchInformation.FindById;
            // Only one search value is sent: the entry ID when searching by ID, otherwise the
            // path.
            taskOptions.Value = (options.SearchInformation.FindById)
                ? options.SearchInformation.EntryID
                : options.SearchInformation.Path;

            taskOptions.ResolveShortcuts = options.SearchInformation.ResolveShortcut;

            taskOptions.Profile = GetProfile(context);

            // The column and field options are cloned so the request does not share objects with
            // the activity's own options.
            taskOptions.ColumnOptions = Options.ExtraColumns.Clone();
            taskOptions.FieldOptions = Options.FieldOptions.Clone();

            // Copy the performance options
            FindEntryPerformanceOptions performanceOptions = PerformanceOptions;
            // Without performance options, the request keeps its default MessagesToLog.
            if (performanceOptions != null)
            {
                taskOptions.MessagesToLog = performanceOptions.MessagesToLog;
            }

            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // With no execution context, the activity itself is used for token resolution.
            Activity activity = ((context == null) ? this : context.Activity);

            // Tokens in the ID or path are resolved last, after every other option is copied. For
            // example, an ID written as a token becomes the value that token holds at run time.
            taskOptions.Value = tokenService.ResolveTokens(activity, taskOptions.Value);

            return taskOptions;
        }

        /// <summary>
        /// Handle results signaled back from the Find Entry task service
        /// </summary>
        /// <param name="executionContext"></param>
        /// <param name="results"></param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // A failed search is not raised as a critical error. It only leaves EntryFound false.
            results.ThrowCriticalError = false;

            bool entryWasFound = false;
            FindEntryTaskResult successWithResults = null;

            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

            if (results.SuccessWithResults)
            {
                // Store the EntryInformation82 into the OutputEntry dependency property
                successWithResults = results.GetFirstResult<FindEntryTaskResult>();
                // Only the first result is used. ParentFolder is set only when the task returned a
                // parent; otherwise it keeps whatever value it already had.
                OutputEntry = successWithResults.OutputEntry.ToEntryInformation();
                if (successWithResults.ParentEntry != null)
                {
                    ParentFolder = successWithResults.ParentEntry.ToEntryInformation();
                }

                entryWasFound = true;


                // Log with the Workflow Diagnostics service (log)
                FindEntryPerformanceOptions performanceOptions = PerformanceOptions;

                // Logging the found entry is the default: it happens when no performance options
                // are set or when the LogFoundEntry flag is present.
                if (performanceOptions == null ||
                    performanceOptions.MessagesToLog.HasFlag(FindEntryMessagesToLog.LogFoundEntry))
                {
                    TrackEntry(OutputEntry);
                }

                if (successWithResults.AdditionalColumns != null)
                {
                    foreach (var columnData in successWithResults.AdditionalColumns)
                    {
                        string tokenName = EntryListingColumnsUtil.GetTokenNameForColumn(columnData.Column);
                        // Each returned column becomes a token named OutputEntry_ followed by the
                        // column's token name.
                        tokenService.SetTokenValue(this, $"{OutputEntryPropertyName}_{tokenName}", columnData.Value);
                    }
                }

                if (successWithResults.FieldDatas != null)
                {
                    // The template name token is set only when field data came back.
                    tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, executionContext.Activity,
                        "RetrieveFieldValueActivity_TemplateToken", successWithResults.TemplateName);
                }
            }
            else
            {
                // Even if the entry was not found we should set default values in case subsequent activities access them
                if (Options.ExtraColumns != null)
                {
                    // Even on failure, every configured extra column gets its token, holding that
                    // column type's default value.
                    foreach (int columnInt in Options.ExtraColumns.Columns)
                    {
                        LFColumnType columnId = (LFColumnType)columnInt;
                        string tokenName = EntryListingColumnsUtil.GetTokenNameForColumn(columnId);
                        object defaultColumnValue = EntryListingColumnsUtil.GetDefaultColumnValue(columnId);
                        tokenService.SetTokenValue(this, $"{OutputEntryPropertyName}_{tokenName}",
                            defaultColumnValue);
                    }
                }
            }

            // keep track of tokens we've output to prevent overwriting control type info with null data
            var processedProperties =
                new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Runs whether or not an entry was found. When nothing matched, or a field has no
            // returned data, that field's tokens receive an empty array.
            foreach (var fieldInfo in Options.FieldOptions.Fields)
            {
                string[] data = new string[] {};
                if (successWithResults != null)
                {
                    var fieldData = RetrieveFieldValue.RetrieveFieldValueTaskActivity.FindFieldValueData(fieldInfo.Field,
                        successWithResults.FieldDatas);
                    if (fieldData != null)
                    {
                        data = fieldData.Data;
                    }
                }

                // A field with an index also gets a token under its own name, but only for the
                // first occurrence of that name. Case is ignored, so 'Amount' and 'amount' count
                // as one name.
                if (fieldInfo.Index.HasValue && processedProperties.Add(fieldInfo.Field))
                {
                    tokenService.SetTokenValue(this, fieldInfo.Field, data);
                }

                // assign to data token(s)
                RetrieveFieldValue.RetrieveFieldValueTaskActivity.SetTokenValue(RetrieveFieldValue.RetrieveFieldValueTaskActivity.QueryCultureInfo(fieldInfo, executionContext), processedProperties, data, fieldInfo, tokenService, this);
            }

            // Set last; it is true only when the task reported success with results.
            tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, this, "EntryFound", entryWasFound);
        }
    }
}
