using System.Linq;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    /// <summary>
    /// This activity deletes all shortcuts of entry.
    /// </summary>
    public sealed class DeleteAllShortcutsTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Gets the task options.
        /// </summary>
        /// <param name="context">The context to obtain values from.</param>
        /// <returns>The task options object.</returns>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            DeleteAllShortcutsTaskOptions options = new DeleteAllShortcutsTaskOptions();
            EntryInformation82 entryInfo = GetEntryInformation(context);
            options.Entry = ConvertEntryInformationToTaskEntry(entryInfo);
            options.Profile = GetProfile(context);
            // Runs after the profile is set because verification needs its repository; an entry
            // that fails verification stops options from being returned.
            ActivityUtils.VerifyEntry(entryInfo, options.Profile.Profile.Repository, context);
            return options;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // If an exception has been thrown, track it as a warning
            if ( results.ThrowCriticalError && ( results.CriticalError != null ) )
            {
                // Clearing the flag and the error turns a critical failure into a warning, so the
                // workflow continues instead of faulting.
                results.ThrowCriticalError = false;
                TrackWarning(results.CriticalError);
                results.CriticalError = null;
            }

            // Process successful calls.
            DeleteAllShortcutsTaskResult deleteUnsubscribeResult = results.GetFirstResult<DeleteAllShortcutsTaskResult>();

            // Stays zero when no result was produced, so the token is still set, to 0, on failure
            // or when the entry was not found.
            int shortcutCount = 0;
            if ( deleteUnsubscribeResult != null )
                shortcutCount = deleteUnsubscribeResult.Count;

            // Set token
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            // Without a token service the count is not published, but results are still passed to
            // the base.
            if ( tokenService != null )
                tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "ShortcutCount", shortcutCount);

            // Called last so the base sees the error already cleared above.
            base.ProcessResults(executionContext, results);
        }
    }
}
