namespace Obnevio.Workflow.Activities.RenameEntry
{
    using Obnevio.Workflow.ComponentModel;
    using System;
    using System.Workflow.ComponentModel;

    /// <summary>
    /// Task activity to rename an entry.
    /// </summary>    
    public sealed class RenameEntryTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Must match the name the proxy publishes the output under, so bindings to OutputEntry
        /// line up.
        /// </summary>
        internal const string OutputEntryPropertyName = "OutputEntry";

        /// <summary>
        /// Options property, including the NewName to rename.
        /// </summary>
        public RenameEntryOptions Options
        {
            get { return (RenameEntryOptions)base.OptionsBase; }
            set { base.OptionsBase = value; }
        }
        
        /// <summary>
        /// Gets or sets the Entry property.
        /// </summary>
        public EntryInformation82 OutputEntry
        {
            get { return (EntryInformation82)base.GetValue(OutputEntryProperty); }
            set { base.SetValue(OutputEntryProperty, value); }
        }

        private EntryInformation82 ConvertToEntryInformation(ObnevioTaskEntry entry)
        {
            EntryInformation82 info = new EntryInformation82();
            info.FullPath = entry.FullPath;
            // The Guid constructor throws if EntryGuid is null or not in a valid GUID format.
            info.Guid = new Guid(entry.EntryGuid);
            info.Id = entry.Id;
            info.Repository = entry.Repository;
            info.Server = entry.Server;
            return info;
        }

        /// <summary>
        /// Builds the options to be executed in the task.
        /// </summary>
        /// <param name="context">The context of the execution.</param>
        /// <returns>Task options.</returns>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            RenameEntryTaskOptions taskOption = new RenameEntryTaskOptions();

            EntryInformation82 entry = GetEntryInformation(context);
            taskOption.Entry = ConvertEntryInformationToTaskEntry(entry);
            // Works on a clone so that resolving tokens into NewName below never overwrites the
            // activity's design-time value.
            taskOption.Options = this.Options.Clone();

            // set task repository/server information
            taskOption.Profile = GetProfile(context);

            // Verify the unresolved entry
            ActivityUtils.VerifyEntry(entry, taskOption.Profile.Profile.Repository, context);

            // Resolve tokens before assigning them into the actual task options.
            var tokenService = ActivityUtils.GetTokenService(context);
            // Tokens resolve against the executing activity instance when a context exists, and
            // against this activity otherwise.
            Activity activity = context == null ? this : (Activity)context.Activity;

            taskOption.Options.NewName = tokenService.ResolveTokens(activity, taskOption.Options.NewName);

            // verify that name isn't empty
            if (String.IsNullOrWhiteSpace(taskOption.Options.NewName))
            {
                // An empty resolved name only tracks a warning; the options are still returned,
                // and the module's loop skips the rename for a blank name.
                string warningMessage = WER.FormatErrorMessage(WFErr.NewNameWasBlank);
                TrackWarning(warningMessage);
            }
            else
            {
                // Backslashes in a resolved name become underscores, e.g. "A\B" -> "A_B", so a
                // token value can't produce a name the designer check would reject.
                taskOption.Options.NewName = taskOption.Options.NewName.Replace('\\', '_');
            }

            return taskOption;
        }

        /// <summary>
        /// Processes the results of our rename operation.
        /// </summary>
        /// <param name="executionContext">
        /// The execution context in which the rename operation was executed.
        /// </param>
        /// <param name="results">
        /// The task results whose ResultObjects property contains a list of results returned by the RenameTaskModule.
        /// </param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // OutputEntry is left unchanged when the task produced no results.
            if (results.SuccessWithResults)
            {
                RenameEntryTaskResult result = results.GetFirstResult<RenameEntryTaskResult>();
                OutputEntry = ConvertToEntryInformation(result.OutputEntry);
            }
        }
        /// <summary>
        /// Register OutputEntry.
        /// </summary>
        public static DependencyProperty OutputEntryProperty = DependencyProperty.Register(OutputEntryPropertyName, typeof(EntryInformation82), typeof(RenameEntryTaskActivity));
    }
}
