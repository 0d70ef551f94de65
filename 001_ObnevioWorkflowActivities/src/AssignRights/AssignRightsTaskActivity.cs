/*
 * Turns the designed assign-rights options into the task options that the runtime executes: the
 * entry, a copy of the options and the profile. The entry is checked against the profile's
 * repository first, and tokens in the trustee are resolved on the copy.
 */
using System.Workflow.ComponentModel;

using Obnevio.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Integration;
using Obnevio.Workflow.Activities.AssignRights;

namespace Obnevio.Workflow.Activities.AssignRights
{
    public sealed class AssignRightsTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        public AssignRightsOptions Options
        {
            get { return (AssignRightsOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            AssignRightsTaskOptions taskOptions = new AssignRightsTaskOptions();

            var entryInformation = GetEntryInformation(context);
            taskOptions.Entry = ConvertEntryInformationToTaskEntry(entryInformation);
            // Cloned so that resolving the trustee tokens below changes only this run's options
            // and not the Options on the activity.
            taskOptions.Options = Options.Clone();
            taskOptions.Profile = GetProfile(context);
            ActivityUtils.VerifyEntry(entryInformation, taskOptions.Profile.Profile.Repository, context);

            var tokenService = ActivityUtils.GetTokenService(context);
            // Without a context, tokens are resolved against this activity.
            Activity activity = context != null ? context.Activity : this;

            //
            // Resolve tokens in the trustee before passing it on to the task.
            //
            taskOptions.Options.Trustee = tokenService.ResolveTokens(activity, taskOptions.Options.Trustee);
            return taskOptions;
        }
    }
}
