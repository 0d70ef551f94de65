namespace Obnevio.Workflow.Activities.LookupUser {
    using System.Diagnostics;
    #region Using Directives

    using System;
    using System.Workflow.ComponentModel; 
    
    using Activities.LookupUser.Runtime; 
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.AttachedProperties;
    using Obnevio.Workflow.ComponentModel.IO;

    using IDisposable = System.IDisposable;
    #endregion Using Directives

    /// <summary>
    /// Activity class for LookupUser.
    /// </summary>
    public class LookupTrusteeActivity : TaskActivityBase {
        #region Properties

        /// <summary>
        /// Backing field for Options property.
        /// </summary>
        public static DependencyProperty OptionsProperty;
        /// <summary>
        /// Name of the property the proxy targets in Publish. It must stay in step with the name
        /// registered in the static constructor.
        /// </summary>
        public const String OptionsPropertyName = "Options";

        /// <summary>
        /// Gets the LookupUser options for this <see cref="LookupTrusteeActivity"/>.
        /// </summary>
        public LookupTrusteeOptions Options {
            get {
                return ((LookupTrusteeOptions)(base.GetValue(LookupTrusteeActivity.OptionsProperty)));
            }
            set {
                base.SetValue(LookupTrusteeActivity.OptionsProperty, value);
            }
        }

        /// <summary>
        /// Gets the first trustee in the result if the trustee exists.
        /// </summary>
        public LookupTrustee FoundTrustee {
            get {
                LookupTrusteeResults results = this.Result;
                // Every result getter treats a missing Result as "nothing found", giving null, 0
                // or false.
                return (results != null)
                        ? results.FirstUser
                        : null;
            }
        }

        /// <summary>
        /// Gets the round robin trustee in the result if the trustee exists.
        /// </summary>
        public LookupTrustee RoundRobinTrustee {
            get {
                LookupTrusteeResults results = this.Result;
                return (results != null)
                        ? results.RoundRobinUser
                        : null;
            }
        }

        /// <summary>
        /// Gets the result file data representing all trustees in the result if any trustees exist.
        /// </summary>
        public WorkflowFileData ResultsFile {
            get {
                LookupTrusteeResults results = this.Result;
                if (results != null) {
                    // MustExist is set because Result is only stored when at least one trustee
                    // came back.
                    WorkflowFileFlags flags = WorkflowFileFlags.UseDefault | WorkflowFileFlags.MustExist;
                    return new WorkflowFileData(results.ResultFile, flags);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the result count if any trustees exist.
        /// </summary>
        public Int32 ResultCount {
            get {
                LookupTrusteeResults results = this.Result;
                if (results != null) {
                    return results.ResultCount;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets whether or not any results were found.
        /// </summary>
        public Boolean ResultsFound {
            get {
                LookupTrusteeResults results = this.Result;
                return results != null && results.ResultCount > 0;
            }
        }

        /// <summary>
        /// Gets the found user's managers email if the trustee exists.
        /// </summary>
        public String[] ManagersEmail {
            get {
                LookupTrusteeResults results = this.Result;
                if (results != null) {
                    // Assumes FirstUser is non-null whenever Result is set. ProcessResults only
                    // stores a Result when ResultCount is above 0.
                    return results.FirstUser.ManagersEmail;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the found user's group email if the trustee exists.
        /// </summary>
        public String[] GroupEmail {
            get {
                LookupTrusteeResults results = this.Result;
                if (results != null) {
                    return results.FirstUser.GroupEmail;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the lookup results.
        /// </summary>
        protected LookupTrusteeResults Result {
            get {
                return ((LookupTrusteeResults)(base.GetValue(LookupTrusteeResults.LookupTrusteeResultsProperty)));
            }
            set {
                base.SetValue(LookupTrusteeResults.LookupTrusteeResultsProperty, value);
            }
        }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Initializes the <see cref="LookupTrusteeActivity"/> type.
        /// </summary>
        static LookupTrusteeActivity() {
            LookupTrusteeActivity.OptionsProperty = DependencyProperty.Register("Options", typeof(LookupTrusteeOptions), typeof(LookupTrusteeActivity));
        }

        #endregion Constructors

        #region Internal Methods

        /// <summary>
        /// Copies the published options into the runtime task options. Tokens are resolved only in
        /// the search value; the custom folder is passed on as published.
        /// </summary>
        protected internal static LookupTrusteeTaskOptions GenerateTaskOptions(ActivityExecutionContext executionContext, ILookupTrusteeTaskService service, LookupTrusteeOptions options) {
            LookupTrusteeTaskOptions taskOptions = new LookupTrusteeTaskOptions();
            taskOptions.CustomFolder = options.CustomFolder;
            taskOptions.Flags = options.Flags;
            taskOptions.PropertyHint = options.PropertyHint;
            taskOptions.ProviderName = options.ProviderName;
            taskOptions.SearchValue = options.SearchValue;

            // Resolve any tokens in the search value before passing into the task service
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            // Without a token service the search value is passed on unresolved, with any tokens
            // still in it.
            if (tokenService != null) {
                taskOptions.SearchValue = tokenService.ResolveTokens(executionContext.Activity, taskOptions.SearchValue);
            }

            #region Folder Map

            // Find the folder map if applicable
            if (!String.IsNullOrEmpty(options.WorkflowFolderMapping)) {
                WorkflowFolderMapCollection folderMaps = (WorkflowFolderMapCollection)ActivityUtils.GetAttachedPropertyContainer(executionContext, WorkflowFolderMapCollection.FolderMapCollectionProperty);
                if (folderMaps != null) {
                    WorkflowFolderMap folderMap = folderMaps.GetFolderMap(options.WorkflowFolderMapping);
                    // An unknown mapping id is skipped quietly, and the task then runs with no
                    // folder map.
                    if (folderMap != null) {
                        taskOptions.FolderMap = folderMap.GetMap();
                    }
                }
            }

            #endregion

            if (options.HasOption(LookupTrusteeOptionFlags.RoundRobinRouting)) {
                // Round-robin picks are tied to the activity's first subscription id, so lookups
                // under the same subscription share one rotation.
                taskOptions.SubscriptionId = ActivityUtils.GetFirstSubscription(executionContext.Activity).ToString();
            }

            // Legal file name string
            String safeActivityName = System.Xml.Serialization.CodeIdentifier.MakeValid(executionContext.Activity.QualifiedName);

            // Output file
            taskOptions.WorkflowFile = WFPath.CreateAbsolutePath(executionContext.Activity, String.Format("{0}\\trusteeResults.xml", safeActivityName));

            return taskOptions;
        }

        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext) {
            ILookupTrusteeTaskService service = ActivityUtils.GetService<ILookupTrusteeTaskService>(executionContext);
            LookupTrusteeOptions options = this.Options;

            // With no task service or no options the step closes at once and yields no results.
            if ((service == null) || (options == null)) {
                Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }

            LookupTrusteeTaskOptions taskOptions = GenerateTaskOptions(executionContext, service, options);
            ExecuteTaskResult executeResults = service.Execute(this.CreateExecuteOptions(executionContext), taskOptions);
            base.TaskToken = executeResults.TaskToken;

            // Executing means the task continues asynchronously, and its results arrive later
            // through the task completion path.
            if (executeResults.Status == ExecuteTaskStatus.Executing)
                return ActivityExecutionStatus.Executing;

            return ProcessTaskDirectlyExecutedEvent(executionContext, executeResults.DirectExecuteResults);
        }

        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context) {
            ExecuteTaskOptions executeOptions = base.CreateExecuteOptions(context);

            // Run directly is disabled for round robin starts (we need node level behavior)
            executeOptions.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunLookupTrusteeActivitiesAsTasks);
            return executeOptions;
        }

        /// <summary>
        /// Processes any results for the <see cref="LookupTrusteeActivity"/> activity.
        /// </summary>
        /// <param name="context">The activity execution context.</param>
        /// <param name="results">The LookupUser task execution results.</param>
        protected override void ProcessResults(ActivityExecutionContext context, TaskResults results) {
            // Only process results on success
            if (results.SuccessWithResults) {
                LookupTrusteeTaskResult taskResult = results.GetFirstResult<LookupTrusteeTaskResult>();

                // Copy the first user, and the result file from the task result
                if (taskResult != null) {
                    // Legacy: We do not set the count; so even though we have a first user; we never detect it in the 
                    // result object (LookupModule.GetCursor is where the original mistake occurs)
                    // We simply work around it here
                    if (taskResult.ResultCount == 0 && taskResult.FirstUser != null) {
                        taskResult.ResultCount = 1;
                    }

                    // Result stays unset when nothing was found. The getters above rely on that.
                    if (taskResult.ResultCount > 0) {
                        this.Result = new LookupTrusteeResults(taskResult);
                        ITokenService tokenService = ActivityUtils.GetTokenService(context);
                        // Folder paths returned for users may hold tokens. Here they are resolved
                        // against this activity.
                        if (tokenService != null) {
                            this.ResolveTokensInResult(context, tokenService, this.Result);
                        }
                    }

                    #region Process Warnings

                    // Warnings are tracked even when no trustee was found.
                    foreach (String warning in taskResult.Warnings) {
                        this.TrackWarning(warning);
                    }

                    #endregion Process Warnings
                }
            }
        }

        /// <summary>
        /// Only the first and round-robin users are resolved. The service must be non-null, since
        /// it is used without a check.
        /// </summary>
        protected void ResolveTokensInResult(ActivityExecutionContext context, ITokenService service, LookupTrusteeResults lookupTrusteeResults) {
            if (lookupTrusteeResults.FirstUser != null) {
                lookupTrusteeResults.FirstUser.DefaultFolder = service.ResolveTokens(context.Activity, lookupTrusteeResults.FirstUser.DefaultFolder);
                lookupTrusteeResults.FirstUser.WorkingFolder = service.ResolveTokens(context.Activity, lookupTrusteeResults.FirstUser.WorkingFolder);
            }

            if (lookupTrusteeResults.RoundRobinUser != null) {
                lookupTrusteeResults.RoundRobinUser.DefaultFolder = service.ResolveTokens(context.Activity, lookupTrusteeResults.RoundRobinUser.DefaultFolder);
                lookupTrusteeResults.RoundRobinUser.WorkingFolder = service.ResolveTokens(context.Activity, lookupTrusteeResults.RoundRobinUser.WorkingFolder);
            }
        }

        /// <summary>
        /// Gets the LookupTrustee task service.
        /// </summary>
        /// <param name="context">The activity execution context.</param>
        /// <returns>The LookupUser task service.</returns>
        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context) {
            return ActivityUtils.GetService<ILookupTrusteeTaskService>(context);
        }

        #endregion Internal Methods
    }
}
