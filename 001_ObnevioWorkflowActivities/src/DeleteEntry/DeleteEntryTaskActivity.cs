using System;
using Obnevio.Workflow.Activities;
using System.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DeleteEntry
{
    /// <summary> The DeleteEntry activity.</summary>
    /// <remarks>Deletes the specified entry from a Obnevio repository.</remarks>
    public sealed class DeleteEntryTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>Gets or sets the task options.</summary>
        public DeleteEntryOptions Options
        {
            get
            {
                // The cast assumes OptionsBase only ever holds a DeleteEntryOptions or null. Null
                // is handled in GetTaskOptions.
                return (DeleteEntryOptions)this.OptionsBase;
            }
            set
            {
                this.OptionsBase = value;
            }
        }

        /// <summary>Gets the task options for this task.</summary>
        /// <param name="context">The context in which the activity will execute.</param>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            DeleteEntryTaskOptions retVal = new DeleteEntryTaskOptions();

            EntryInformation82 entry = this.GetEntryInformation(context);

            // Null options fall back to defaults, so the module can read Options.Options without a
            // null check.
            retVal.Options = this.Options != null ? this.Options : new DeleteEntryOptions();
            retVal.Entry = this.ConvertEntryInformationToTaskEntry(entry);
            retVal.Profile = this.GetProfile(context);
            // Verification runs after the profile is known because it checks the entry against the
            // profile's repository.
            ActivityUtils.VerifyEntry(entry, retVal.Profile.Profile.Repository, context);

            return retVal;
        }

        /// <summary> Handles the task results.</summary>
        ///   <param name="executionContext">The context in which the activity will execute.</param>
        ///   <param name="results">The ResultEventArgs</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, Obnevio.Workflow.Activities.TaskResults results)
        {
            #region Convert the thrown exceptions into warnings
            //Convert the critical error into a warning.
            if (results.ThrowCriticalError && results.CriticalError != null)
            {
                // The critical error is moved into a warning before the base class handles the
                // results. This way a failed delete does not stop the workflow, and it is still
                // reported. The flag is cleared first, and the error after tracking.
                results.ThrowCriticalError = false;
                this.TrackWarning(results.CriticalError);
                results.CriticalError = null;
            }
            #endregion

            base.ProcessResults(executionContext, results);
        }
    }
}
