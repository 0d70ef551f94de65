namespace Obnevio.Workflow.Activities.Data
{
  using System; using System.Collections.Generic; using System.Globalization; using System.Workflow.ComponentModel; using System.Workflow.ComponentModel.Compiler; using System.Workflow.ComponentModel.Serialization; using System.Workflow.ComponentModel.Design; using System.Drawing; using System.Drawing.Design; using System.Workflow.Runtime; using System.Workflow.Runtime.Hosting; using Obnevio.Workflow.ComponentModel; using Obnevio.Workflow; using Obnevio.Workflow.ComponentModel.IO; using Obnevio.Workflow.ComponentModel.Data; using System.Drawing.Drawing2D; using Obnevio.Workflow.ComponentModel.AttachedProperties; using Obnevio.Project; using Obnevio.Workflow.Activities.Data.Runtime; using System.Xml; using System.Xml.XPath; using System.Runtime.Serialization; using System.IO; using Obnevio.Serialization; using Obnevio.Project.Data; using System.Xml.Serialization; using Obnevio.Workflow.Activities.Common; using Resources = Obnevio.Workflow.Resources;
  /// <summary>
  /// Provides access to data that is external to Workflow. For example, you could use this activity to verify if a record exists in your database.
  /// </summary>
  public class DataActivity : TaskActivityBase
  {
    /// <summary>
    /// Identifies the Criteria property.
    /// </summary>
    public const string CriteriaPropertyName = "Criteria";

    /// <summary>
    /// Identifies the ColumnCriteria property.
    /// </summary>
    public const string ColumnCriteriaPropertyName = "ColumnCriteria";
    
    /// <summary>
    /// Identifies the DataSource property.
    /// </summary>
    public const string DataSourcePropertyName = "DataSource";

    /// <summary>
    /// Identifies the ResultSetSize property.
    /// </summary>
    public const string ResultSetSizePropertyName = "ResultSetSize";

    /// <summary>
    /// Identifies the AdditionalResultsFile property.
    /// </summary>
    public const string AdditionalResultsFilePropertyName = "AdditionalResultsFile";

    /// <summary>
    /// Identifies the QueryOptions property.
    /// </summary>
    public const string QueryOptionsPropertyName = "QueryOptions";

    /// <summary>
    /// Identifies the Criteria dependency property.
    /// </summary>
    public static DependencyProperty CriteriaProperty = DependencyProperty.Register(CriteriaPropertyName, typeof(string), typeof(DataActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

    /// <summary>
    /// Identifies the ColumnCriteria dependency property.
    /// </summary>
    public static DependencyProperty ColumnCriteriaProperty = DependencyProperty.Register(ColumnCriteriaPropertyName, typeof(string), typeof(DataActivity), new PropertyMetadata { Options = DependencyPropertyOptions.Metadata | DependencyPropertyOptions.Optional });

    /// <summary>
    /// Identifies the DataSource dependency property.
    /// </summary>
    public static DependencyProperty DataSourceProperty = DependencyProperty.Register(DataSourcePropertyName, typeof(DataSourceData), typeof(DataActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

    /// <summary>
    /// Identifies the ResultSetSize dependency property.
    /// </summary>
    public static DependencyProperty ResultSetSizeProperty = DependencyProperty.Register(ResultSetSizePropertyName, typeof(ResultSetSize), typeof(DataActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

    /// <summary>
    /// Identifies the AdditionalResultsFile dependency property.
    /// </summary>
    public static DependencyProperty AdditionalResultsFileProperty = DependencyProperty.Register(AdditionalResultsFilePropertyName, typeof(string), typeof(DataActivity));

    /// <summary>
    /// Identifies the QueryOptions dependency property.
    /// </summary>
    public static DependencyProperty QueryOptionsProperty = DependencyProperty.Register(QueryOptionsPropertyName, typeof(QueryOptionsData), typeof(DataActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

    /// <summary>
    /// Gets or sets data source.
    /// </summary>
    public DataSourceData DataSource
    {
      get
      {
        return (DataSourceData)GetValue(DataSourceProperty);
      }

      set
      {
        SetValue(DataSourceProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets criteria to query a open data connection.
    /// </summary>
    public string Criteria
    {
      get
      {
        return (string)GetValue(CriteriaProperty);
      }

      set
      {
        SetValue(CriteriaProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the ColumnCriteria. Columsn in ColumnCriteria shall be updated in an UpdateDataActivity or an InsertDataActivity.
    /// </summary>
    public string ColumnCriteria
    {
      get
      {
        return (string)GetValue(ColumnCriteriaProperty);
      }

      set
      {
        SetValue(ColumnCriteriaProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the ResultSetSize.
    /// </summary>
    public ResultSetSize ResultSetSize
    {
      get
      {
        return (ResultSetSize)GetValue(ResultSetSizeProperty);
      }

      set
      {
        SetValue(ResultSetSizeProperty, value);
      }
    }

    /// <summary>
    /// Gets Name of the file that contains the results from the executed query
    /// </summary>
    public DataSetResult ResultFile
    {
      get
      {
        return (DataSetResult)GetValue(WorkflowFileData.WorkflowFileDataProperty);
      }

      set
      {
        SetValue(WorkflowFileData.WorkflowFileDataProperty, value);
      }
    }

    /// <summary>
    /// Gets name of the file that contains additional results from the executed query
    /// </summary>
    public string AdditionalResultsFile
    {
      get
      {
        return (string)GetValue(AdditionalResultsFileProperty);
      }

      set
      {
        SetValue(AdditionalResultsFileProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the QueryOptions
    /// </summary>
    public QueryOptionsData QueryOptions
    {
      get
      {
        return (QueryOptionsData)GetValue(QueryOptionsProperty);
      }

      set
      {
        SetValue(QueryOptionsProperty, value);
      }
    }

    /// <summary>
    /// Gets if activity is long running and should run via the task service.
    /// </summary>
    protected override bool IsLongRunning
    {
      get
      {
        // The option value is cast straight to bool, so the server option must hold a boolean or
        // this getter throws.
        return (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunDataActivitiesOutOffProcess);
      }
    }

    /// <summary>
    /// Runs the Activity
    /// </summary>
    /// <param name="executionContext">Activity's execution context</param>
    /// <returns>Activity Execution status</returns>
    protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
    {
      IDataService taskService = ActivityUtils.GetService<IDataService>(executionContext);
      ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
      // Without either service the activity cannot queue or resolve tokens, so it only warns and
      // closes instead of faulting the workflow.
      if (taskService == null || tokenService == null)
      {
        TrackWarning(WER.NewInvalidOperationException((int)CommonWFErrorCode.QueueThreadServiceNotFound, "IDataService"));
        // Unsubscribing here keeps the closed activity from receiving task events it never queued.
        this.Unsubscribe(executionContext, this);
        return ActivityExecutionStatus.Closed;
      }

      DataTaskOptions taskOptions = CreateTaskOptions(executionContext, tokenService);
      // A null SourceInfo means no data source XML was found by id or by cached name; the error
      // uses the cached name because no live source exists.
      if (taskOptions.SourceInfo == null)
      {
        TrackError(WER.NewException((int)DataActivityErrors.MissingDataSource, DataSource.DataSourceName));
        return ActivityExecutionStatus.Closed;
      }
      // The result file is recorded before queuing so ProcessResults can find it whether the task
      // runs directly or later; the count starts at zero and is never updated here.
      this.ResultFile = new DataSetResult(taskOptions.ResultPath, 0);

      return QueueTask(executionContext, taskService, taskOptions);
    }

    /// <summary>
    /// Queues the task into the task service.
    /// </summary>
    /// <param name="executionContext">Activity's execution context.</param>
    /// <param name="service">DataService which handles the queued task.</param>
    /// <param name="taskOptions">Data options for the task</param>
    /// <returns>Activity Execution Status.</returns>
    protected virtual ActivityExecutionStatus QueueTask(ActivityExecutionContext executionContext, IDataService service, DataTaskOptions taskOptions)
    {
      ExecuteTaskOptions options = CreateExecuteOptions(executionContext);
      options.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunDataActivitiesAsTasks);

      ExecuteTaskResult result = service.Execute(options, taskOptions);
      TaskToken = result.TaskToken;

      // A queued task finishes later through the task service, so the activity stays Executing;
      // any other status means the results are already available and are processed now.
      if (result.Status == ExecuteTaskStatus.Queued)
      {
        return ActivityExecutionStatus.Executing;
      }
      return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
    }
    /// <summary>
    /// Creates the task options for an activity
    /// </summary>
    /// <param name="executionContext">Activity's execution context</param>
    /// <param name="tokenService">Token service in the activity execution context</param>
    /// <returns>Task options for an activity</returns>
    protected virtual DataTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
    {
      DataTaskOptions taskOptions = new DataTaskOptions();
      taskOptions.CommandType = this.DataSource.QueryType;
      taskOptions.Criteria = new Criteria();
      taskOptions.Criteria.LoadXml(this.Criteria, DataActivity.CriteriaPropertyName);

      Dictionary<string, object> customTokens = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      // DB.NULL maps to a real null so that a value mixing it with text still resolves; a value
      // that is only DB.NULL is caught earlier in ResolveTokenInValue.
      customTokens["DB.NULL"] = null;

      // Process custom tokens of Criteria
      foreach (Criterion criterion in taskOptions.Criteria)
      {
        // Each criterion value is resolved with the custom tokens, so a value of exactly DB.NULL
        // becomes null rather than the text "DB.NULL".
        criterion.Value = ResolveTokenInValue(executionContext, tokenService, customTokens, criterion.Value);
      }

      // Process custom tokens of CriteriaQuery, if HasCustomQuery is true
      if (taskOptions.Criteria.HasCustomQuery)
      {
        // The custom query text is resolved without the custom tokens, so DB.NULL is not treated
        // specially inside it.
        taskOptions.Criteria.CustomCriteriaQuery = tokenService.ResolveTokens(executionContext.Activity, taskOptions.Criteria.CustomCriteriaQuery);
      }


      if (taskOptions.Criteria.HasCustomQueryParameters)
      {
        foreach (InputParameter param in taskOptions.Criteria.CustomCriteriaParameters)
        {
          // Parameter names are resolved as plain tokens; only values get the DB.NULL handling.
          param.Name = tokenService.ResolveTokens(executionContext.Activity, param.Name);
          param.Value = ResolveTokenInValue(executionContext, tokenService, customTokens, param.Value);
        }
      }

      // A new Guid goes into each file name so repeated or parallel runs of the same activity
      // never share a result file; the two paths differ even though they share the same prefix.
      taskOptions.ResultPath = WFPath.CreateAbsolutePath(this, this.QualifiedName + Guid.NewGuid().ToString() + ".xml");
      taskOptions.AdditionalResultPath = WFPath.CreateAbsolutePath(this, this.QualifiedName + Guid.NewGuid().ToString() + ".xml");
      // The additional results path is stored on the activity so ProcessResults can read it and
      // OnClosed can delete it.
      this.AdditionalResultsFile = taskOptions.AdditionalResultPath;
      taskOptions.SourceInfo = GetSourceInformation(executionContext);

      // Data action
      if (!string.IsNullOrEmpty(this.ColumnCriteria))
      {
        taskOptions.UpdateColumns = new Criteria();
        // Column criteria are loaded under the Criteria element name, so their XML must use that
        // root.
        taskOptions.UpdateColumns.LoadXml(this.ColumnCriteria, DataActivity.CriteriaPropertyName);

        // Process custom tokens of UpdateColumns
        foreach (Criterion column in taskOptions.UpdateColumns)
        {
          column.Value = ResolveTokenInValue(executionContext, tokenService, customTokens, column.Value);
        }
      }

      // Special case for the data source result size limit handling when dealing with updates
      if (taskOptions.CommandType == DataQueryType.Insert && taskOptions.Criteria.IsCreateIdentityTokenEnabled)
      {
        // An update to a data source should run unimpeded if result limiting is on, we wan't the identity
        ResultSetSize resultSetSize = new ResultSetSize();
        resultSetSize.Rows = ResultSetSizeType.AllRows;
        taskOptions.ResultSetSize = resultSetSize;
      }

      // Validates the fields
      if (this.ResultSetSize != null && !(taskOptions.CommandType == DataQueryType.Insert && taskOptions.Criteria.IsCreateIdentityTokenEnabled))
      {
        // The clone keeps token resolution from writing back into the designed property value.
        taskOptions.ResultSetSize = this.ResultSetSize.Clone();
        taskOptions.ResultSetSize.CountWithTokens = tokenService.ResolveTokens(executionContext.Activity, this.ResultSetSize.CountWithTokens);

        // If the RESULT COUNT field is invalid, to be backwards compatible we reset the Rows setting
        int resultRows;
        // A row count that is not a positive Int32 after token resolution, such as "0", "-5" or
        // "abc", is tracked as a message and falls back to the server default rather than failing
        // the run.
        if (taskOptions.ResultSetSize.Rows == ResultSetSizeType.RowCount && (!int.TryParse(taskOptions.ResultSetSize.CountWithTokens, out resultRows) || resultRows <= 0))
        {
          executionContext.TrackData("{21}", WER.FormatErrorMessage((int)EWSResource.Common_Error_InvalidPositiveNonzeroNumberOfInt32, taskOptions.ResultSetSize.CountWithTokens, CommonWorkflowStrings.Rows));
          taskOptions.ResultSetSize.Rows = ResultSetSizeType.ServerDefault;
        }
      }

      // Validate QueryTimeout
      if (this.QueryOptions != null)
      {
        taskOptions.QueryOptions = this.QueryOptions.Clone();
        taskOptions.QueryOptions.ActivityTimeoutInSeconds = tokenService.ResolveTokens(executionContext.Activity, this.QueryOptions.ActivityTimeoutInSeconds);
        if (taskOptions.QueryOptions.TimeoutOption == QueryTimeoutOption.ActivitySpecified)
        {
          int queryTimeout;
          // The timeout is checked only when the activity specifies it; an invalid or non-positive
          // value falls back to the database default with a tracked message.
          if (!int.TryParse(taskOptions.QueryOptions.ActivityTimeoutInSeconds, out queryTimeout) || queryTimeout <= 0)
          {
            executionContext.TrackData("{21}", WER.FormatErrorMessage((int)EWSResource.Common_Error_InvalidPositiveNonzeroNumberOfInt32, taskOptions.QueryOptions.ActivityTimeoutInSeconds, CommonWorkflowStrings.Timeout));
            taskOptions.QueryOptions.TimeoutOption = QueryTimeoutOption.DBMSDefault;
          }
        }
      }

      return taskOptions;
    }

    private string ResolveTokenInValue(ActivityExecutionContext executionContext, ITokenService tokenService, Dictionary<string, object> customTokens, string value)
    {
      // Process custom tokens of Criteria
      // If the string consists of 'DB.NULL' token only, it needs to be resolved as null value
      List<TokenParserMatch> matches = TokenParser.RetrieveTokens(value);
      // Only a value that is exactly one custom token DB.NULL, in any case, returns null directly;
      // "x DB.NULL" still goes through normal resolution.
      if (matches.Count == 1 && matches[0].IsCustomToken)
      {
        TokenParserMatch tokenParserMatch = matches[0];
        if (string.Equals(tokenParserMatch.CustomTokenName, "DB", StringComparison.OrdinalIgnoreCase) &&
            string.Equals(tokenParserMatch.CustomTokenValue, "NULL", StringComparison.OrdinalIgnoreCase))
        {
          return null;
        }
      }

      // Any other value, including null or empty, is resolved through the token service with the
      // custom token map.
      return tokenService.ResolveTokens(executionContext.Activity, customTokens, value, true);
    }

    /// <summary>
    /// Gets the data source retrieved from the database and store it in as attached property in the executing instace
    /// </summary>
    /// <param name="executionContext">Activity's execution context</param>
    /// <returns>Source info of data source</returns>
    protected virtual SourceInformation GetSourceInformation(ActivityExecutionContext executionContext)
    {
      DataSourceData data = this.DataSource;
      if (data == null)
      {
        throw new ArgumentNullException("data");
      }

      // Load data source information
      WorkflowDataSourceCollection collection = (WorkflowDataSourceCollection)ActivityUtils.GetAttachedPropertyContainer(executionContext, WorkflowDataSourceCollection.WorkflowDataSourceCollectionProperty);
      if (collection == null)
      {
        throw new ArgumentNullException("collection");
      }

      WorkflowDataSource source = collection.GetProperty(data.DataSourceId);

      // if the source has been deleted from database, relies on the cached data source name.
      string dataSourceName = source != null ? source.Name : data.DataSourceName;

      int dataSourceId = -1;
      if (source != null)
      {
        dataSourceId = source.Id;
      }
      else if (!int.TryParse(data.DataSourceId, NumberStyles.Any, CultureInfo.InvariantCulture, out dataSourceId))
      {
        dataSourceId = -1;
      }

      string dataSourceInfoXml = WorkflowObjectsUtil.RetrieveExternalObjectXml(WorkflowExternalObjectType.DataSource, dataSourceId, dataSourceName);

      // An empty or missing XML result yields null, which ExecuteTask reports as a missing data
      // source.
      if (!string.IsNullOrEmpty(dataSourceInfoXml))
      {
        SourceInformation sourceInformation = new SourceInformation();
        sourceInformation.LoadXml(dataSourceInfoXml, "SourceInformation");
        return sourceInformation;
      }

      return null;
    }

    /// <summary>
    /// Gets the task service
    /// </summary>
    /// <param name="context">Activity's execution context</param>
    /// <returns>The instance of the task service or null</returns>
    protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
    {
      return ActivityUtils.GetService<IDataService>(context);
    }

    /// <summary>
    /// Executes when the activity is done
    /// </summary>
    /// <param name="executionContext">Activity's execution context</param>
    /// <param name="results">Variable containing the state of the task</param>
    protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
    {
      bool resultSetFound = false;
      ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
      int recordsAffected = 0;
      // Tokens are only read for lookup, custom and insert queries; updates skip to the
      // token-clearing step below.
      if (results.SuccessWithResults)
      {
        if (this.DataSource.QueryType == DataQueryType.Lookup || this.DataSource.QueryType == DataQueryType.Custom || this.DataSource.QueryType == DataQueryType.Insert)
        {
          try
          {
            // read in the recordset result file and set up query result tokens
            DataSetResult resultFile = this.ResultFile;
            WFFileInfo fileInfo = new WFFileInfo(resultFile.WorkflowPath);
            if (fileInfo.Exists)
            {
              using (WindowsFileRef owner = fileInfo.GetWindowsFileReference())
              {
                using (WorkflowDataTableReader reader = new WorkflowDataTableReader(owner.WindowsPath))
                {
                  string recordAffectedAttribute;
                  // A missing or unparsable RecordsAffected attribute leaves the count at 0.
                  if (reader.Attributes.TryGetValue("RecordsAffected", out recordAffectedAttribute) && !string.IsNullOrEmpty(recordAffectedAttribute))
                  {
                    int.TryParse(recordAffectedAttribute, NumberStyles.Any, CultureInfo.InvariantCulture, out recordsAffected);
                  }

                  // There can be multiple result sets in processes that call SPROCs (or temp tables) in the quest data source
                  // It is considered undefined which set of results is used to start trying to set tokens (i.e.) the GetNthRow(0) here.
                  // It may be beneficial to explore new ways of storing results with multiple sets.
                  WorkflowDataRow recordSetHeader = reader.GetNthRow(0);
                  // Only a first row of Header type publishes tokens; each column name becomes a
                  // token holding that row's value.
                  if (recordSetHeader != null && recordSetHeader.RowType == WorkflowDataRowType.Header)
                  {
                    resultSetFound = true;
                    foreach (KeyValuePair<string, object> item in recordSetHeader)
                    {
                      tokenService.SetTokenValue(executionContext.Activity, item.Key, item.Value);
                    }
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            // A failure reading results is logged and tracked as a warning, so the workflow
            // continues with resultSetFound still false.
            if (this.DataSource != null)
            {
              ex.Data["QueryType"] = this.DataSource.QueryType;
            }
            WfLog.HandleActivityError(ex);
            this.TrackWarning(ex);
          }

          // Query results "Less Than" checking
          try
          {
            string additionalResultsFile = this.AdditionalResultsFile;
            if (!string.IsNullOrEmpty(additionalResultsFile))
            {
              WFFileInfo additionalResultsFileInfo = new WFFileInfo(additionalResultsFile);
              if (additionalResultsFileInfo.Exists)
              {
                using (WindowsFileRef windowsFileRef = additionalResultsFileInfo.GetWindowsFileReference())
                {
                  AdditionalDataResults additionalDataResults = new AdditionalDataResults();

                  // NOTE: Have to use separate Xml reader and then readXml so we can pick up the Query* information.  When reading from WorkflowRow object the Query* information is not available.
                  using (FileStream fs = new FileStream(windowsFileRef.WindowsPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                  {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.IgnoreComments = true;
                    readerSettings.IgnoreWhitespace = true;
                    readerSettings.CheckCharacters = false;

                    using (XmlReader reader = XmlReader.Create(fs, readerSettings))
                    {
                      if (reader.ReadToFollowing("AdditionalDataResults"))
                      {
                        additionalDataResults.ReadXml(reader, null, null);
                      }
                    }
                  }

                  // The cast requires the option to hold an int; sizes are compared as long
                  // against this limit.
                  int columnSizeLimit = (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.DataActivityLargeColumnThreshold);
                  foreach (KeyValuePair<string, long> columnSize in additionalDataResults.ColumnSizes)
                  {
                    // Can't process streams
                    if (columnSize.Value > columnSizeLimit)
                    {
                      string warning = WER.FormatErrorMessage((int)DataActivityErrors.ColumnLargerThanLimit, columnSize.Key, CommonWorkflowSR.Convert.GetSizeString(columnSize.Value));
                      TrackWarning(warning);
                    }
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            // Errors in the size check are only traced, since they do not affect the published
            // tokens.
            WfLog.Trace(ex);
          }
        }
      }
      // When no header row was read, every criteria column token is set to empty so later steps
      // don't see values from an earlier run.
      if (!resultSetFound && !string.IsNullOrEmpty(Criteria))
      {
        // clear token values
        try
        {
          Criteria criteria = new Criteria();
          criteria.LoadXml(Criteria, CriteriaPropertyName);
          if (criteria.Table != null && criteria.Table.Columns != null)
          {
            foreach (Obnevio.Project.Data.Column column in criteria.Table.Columns)
            {
              tokenService.SetTokenValue(executionContext.Activity, column.Name, string.Empty);
            }
          }
        }
        catch (Exception ex)
        {
          WfLog.HandleActivityError(ex);
        }
      }
      // ResultsFound and RecordCount are always published, even after a failure, so downstream
      // steps can branch on them.
      tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "LookupActivity_ResultsFound", resultSetFound);
      tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "LookupActivity_RecordCount", recordsAffected);
    }

    /// <summary>
    /// Performs activity cleanup.
    /// </summary>
    /// <param name="provider">Service provider.</param>
    protected override void OnClosed(IServiceProvider provider)
    {
      // Cleanup runs before the base close so the additional results file is marked for deletion
      // while its path is still stored.
      CleanupAdditionalResults();
      base.OnClosed(provider);
    }

    private void CleanupAdditionalResults()
    {
      try
      {
        // check for valid additional result
        string additionalResultsFile = this.AdditionalResultsFile;
        if (!string.IsNullOrEmpty(additionalResultsFile))
        {
          WFFileInfo additionalResultsFileInfo = new WFFileInfo(additionalResultsFile);
          // The file is only marked for deletion; removing it is left to the marking mechanism.
          additionalResultsFileInfo.MarkForDeletionSafe();
        }

        // Any exception in cleanup is swallowed so closing the activity never fails because of a
        // temp file.
        this.RemoveProperty(AdditionalResultsFileProperty);
      }
      catch { }
    }
  }
}
