/*
 * Workflow activity that looks up its input entry again by ID and, when the lookup returns a
 * result, makes that entry the workflow's starting entry. GetTaskOptions builds the lookup request
 * from the input entry and the profile. ProcessResults consumes the outcome: it fills OutputEntry,
 * updates the starting entry on the root activity, stores the returned entry in PreviousEntry and
 * always sets the EntryFound token.
 */
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public sealed class ChangeStartingEntryActivity : SingleEntryTaskObnevioActivityBase
    {
        #region Dependency Properties

        internal const string OutputEntryPropertyName = "OutputEntry";
        internal const string PreviousEntryPropertyName = "PreviousEntry";

        private static DependencyProperty OutputEntryProperty;
        private static DependencyProperty PreviousEntryProperty;

        #endregion

        #region Static Constructor

        /// <summary>
        /// Registers the dependency properties that back OutputEntry and PreviousEntry; their names
        /// match the properties declared on ChangeStartingEntryActivityProxy.
        /// </summary>
        static ChangeStartingEntryActivity()
        {
            OutputEntryProperty = DependencyProperty.Register(OutputEntryPropertyName, typeof(EntryInformation82), typeof(ChangeStartingEntryActivity));
            PreviousEntryProperty = DependencyProperty.Register(PreviousEntryPropertyName, typeof(EntryInformation82), typeof(ChangeStartingEntryActivity));
        }

        #endregion

        #region Public Properties

        public EntryInformation82 OutputEntry
        {
            get
            {
                return (EntryInformation82)GetValue(OutputEntryProperty);
            }
            set
            {
                SetValue(OutputEntryProperty, value);
            }
        }

        public EntryInformation82 PreviousEntry
        {
            get
            {
                return (EntryInformation82)GetValue(PreviousEntryProperty);
            }
            set
            {
                SetValue(PreviousEntryProperty, value);
            }
        }

        #endregion

        #region Protected and Private Methods

        /// <summary>
        /// Searches by the entry's ID as a string rather than by path, with shortcut resolution off
        /// so the entry itself is returned. VerifyEntry checks against the repository of the
        /// profile fetched just before, so the profile must be set first.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            var entryInfo = GetEntryInformation(context);

            FindEntryTaskOptions taskOptions = new FindEntryTaskOptions();

            taskOptions.FindById = true;
            taskOptions.Value = entryInfo.Id.ToString();
            taskOptions.ResolveShortcuts = false;

            taskOptions.Profile = GetProfile(context);
            ActivityUtils.VerifyEntry(entryInfo, taskOptions.Profile.Profile.Repository, context);

            return taskOptions;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // A lookup with no hit raises no critical error. A missing entry shows only through
            // the EntryFound token, which is false in that case and true when a result was
            // processed.
            results.ThrowCriticalError = false;
            bool entryFoundAndTokenized = false;
            if (results.SuccessWithResults)
            {
                entryFoundAndTokenized = true;
                var result = results.GetFirstResult<FindEntryTaskResult>();

                this.OutputEntry = result.OutputEntry.ToEntryInformation();
                TrackEntry(this.OutputEntry);
            }

            var tokenService = ActivityUtils.GetTokenService(executionContext);
            if (entryFoundAndTokenized)
            {
                var entryInfo = this.OutputEntry;
                var rootActivity = ActivityUtils.GetRootActivity(executionContext.Activity);
                if (entryInfo != null)
                {
                    // The return value of UpdateStartingEntry is kept as PreviousEntry, which the
                    // proxy offers as a bindable token.
                    this.PreviousEntry = SequentialWorkflow.UpdateStartingEntry(executionContext, entryInfo, tokenService, rootActivity);
                }
            }

            tokenService.SetTokenValue(
                Obnevio.Workflow.Resources.ResourceManager,
                this,
                "EntryFound",
                entryFoundAndTokenized);
        }

        #endregion
    }
}
