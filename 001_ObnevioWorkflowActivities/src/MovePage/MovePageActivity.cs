namespace Obnevio.Workflow.Activities.MovePage
{
    using System.Linq;
    using System.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// A task to move or copy a page/pages from one entry to another.
    /// </summary>
    public sealed class MovePageActivity : DoubleEntryTaskActivityBase     
    {
        /// <summary>
        /// A multi-property option class with all user-provided arguements.
        /// </summary>
        public MovePageOptions Options
        {
            get { return (MovePageOptions)base.OptionsBase; }
            set { base.OptionsBase = value; }
        }
        
        /// <summary>
        /// Builds the options to be executed in the task.
        /// </summary>
        /// <param name="context">The context of the execution.</param>
        /// <returns>Task options.</returns>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            MovePageTaskOptions taskOption = new MovePageTaskOptions();

            EntryInformation82 sourceEntry = GetEntryInformation(context);
            EntryInformation82 destinationEntry = GetTargetEntry(context);
            taskOption.SourceEntry = ConvertEntryInformationToTaskEntry(sourceEntry);
            taskOption.TargetEntry = ConvertEntryInformationToTaskEntry(destinationEntry);

            // set task repository/server information
            taskOption.Profile = GetProfile(context);            
            // Works on a clone so that the token resolution below never overwrites the design-time
            // PageRange or insert index.
            taskOption.Options = this.Options.Clone();

            // Verify the unresolved entries
            ActivityUtils.VerifyEntry(sourceEntry, taskOption.Profile.Profile.Repository, context);
            ActivityUtils.VerifyEntry(destinationEntry, taskOption.Profile.Profile.Repository, context);

            // Resolve tokens before assigning them into the actual task options.
            var tokenService = ActivityUtils.GetTokenService(context);
            // Tokens resolve against this activity, unlike the rename task, which uses the
            // context's activity when one exists.
            taskOption.Options.PageRange = tokenService.ResolveTokens(this, taskOption.Options.PageRange);
            taskOption.Options.PageLocation.PageInsertIndex = tokenService.ResolveTokens(this, taskOption.Options.PageLocation.PageInsertIndex);

            return taskOption;
        }

        /// <summary>
        /// Processes the results of our task activity.
        /// </summary>
        /// <param name="executionContext">
        /// The execution context in which the task activity was executed.
        /// </param>
        /// <param name="results">
        /// The task results whose ResultObjects property contains a list of results returned by the module
        /// that handled the task.
        /// </param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // Defaults to 0 so the MovedPages token is still set when the task returns no results.
            int movedPages = 0;
            MovePageTaskResults movePageResults = null;

            if (results.SuccessWithResults)
            {
                // Assumes the first result object is a MovePageTaskResults; any other type throws
                // InvalidCastException.
                movePageResults = (MovePageTaskResults)results.ResultObjects[0];
                movedPages = movePageResults.MovedPagesCount;                
            }

            var tokenService = ActivityUtils.GetTokenService(executionContext);
            // Set before the base processing so the token is available whatever the base does with
            // the results.
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "MovedPagesToken", movedPages);

            base.ProcessResults(executionContext, results);
        }


        /// <summary>
        /// Review the source Entry input information and verify its values.
        /// </summary>
        /// <param name="context">The context that holds the execution profile.</param>
        /// <returns>The entry information that pertains to the source.</returns>
        protected override EntryInformation82 GetEntryInformation(ActivityExecutionContext context)
        {
            EntryInformation82 entryInformation = this.EntryInformation;
            if (entryInformation == null)
            {
                // A bound property that resolved to null is an error rather than a cue to fall
                // back to the root entry.
                bool isBound = IsBindingSet(EntryInformation82.EntryInformationProperty);
                if (isBound)
                {
                    throw WER.NewInvalidOperationException(WFErr.MovePageSourceEntryNotFound);
                }

                // If nothing is bound, the source defaults to the root workflow's entry; a null
                // root returns null without throwing.
                Activity root = ActivityUtils.GetRootActivity(context.Activity);
                if (root != null)
                {
                    entryInformation = (EntryInformation82)root.GetValue(EntryInformation82.EntryInformationProperty);
                    if (entryInformation == null)
                    {
                        throw WER.NewInvalidOperationException(WFErr.NoEntrySpecified);
                    }
                }
            }

            return entryInformation;
        }

        /// <summary>
        /// Review the destination Entry input information and verify its values.
        /// </summary>
        /// <param name="context">The context that holds the execution profile.</param>
        /// <returns>The entry information that pertains to the destination.</returns>
        protected override EntryInformation82 GetTargetEntry(ActivityExecutionContext context)
        {
            EntryInformation82 entryInformation = this.TargetEntry;
            if (entryInformation == null)
            {
                bool isBound = IsBindingSet(EntryInformation82.TargetEntryProperty);
                if (isBound)
                {
                    throw WER.NewInvalidOperationException(WFErr.MovePageTargetEntryNotFound);
                }

                Activity root = ActivityUtils.GetRootActivity(context.Activity);
                if (root != null)
                {
                    // The fallback reads the root's EntryInformation, not a target property, so an
                    // unbound target defaults to the same starting entry as the source.
                    entryInformation = (EntryInformation82)root.GetValue(EntryInformation82.EntryInformationProperty);
                    if (entryInformation == null)
                    {
                        throw WER.NewInvalidOperationException(WFErr.NoEntrySpecified);
                    }
                }
            }

            return entryInformation;
        }
    }  
}
