/*
 * Builds the options for the debug task. It reads the entry information and profile from the
 * workflow context and converts the entry into a task entry. It then checks that entry against the
 * profile's repository before returning.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.DebugOnly;
using System.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.DebugOnly
{
    /// <summary>
    /// This is the actual activity. It builds the options for the debug task.
    /// </summary>
    public sealed class DebugTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            //Build options
            DebugTaskOptions taskOptions = new DebugTaskOptions();
            EntryInformation82 entryInformation = GetEntryInformation(context);
            taskOptions.Entry = ConvertEntryInformationToTaskEntry(entryInformation);
            taskOptions.Profile = GetProfile(context);
            // This check runs after Profile is assigned because it reads the repository from that
            // profile.
            ActivityUtils.VerifyEntry(entryInformation, taskOptions.Profile.Profile.Repository, context);

            return taskOptions;
        }
    }
}
