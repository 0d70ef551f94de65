using System;
using System.Workflow.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Versioning
{
    /// <summary>
    /// Allow user to manage current major version number in order to make users keep track of what a revision
    /// of an entry version represents.
    /// </summary>
    public class VersionControlActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// <see cref="Obnevio.Workflow.Activities.Versioning.VersionControlOptions"/> Version Control Treatment options
        /// </summary>
        public VersionControlOptions Options
        {
            get
            {
                return (VersionControlOptions)this.OptionsBase;
            }

            set
            {
                this.OptionsBase = value;
            }
        }

        /// <summary>
        /// Gets the Task Options of this activity.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            // Builds the runtime options from a copy of the designer options, with Labels and
            // Comment token-resolved.
            Activities.Versioning.Runtime.VersionControlTaskOptions taskOptions = new Obnevio.Workflow.Activities.Versioning.Runtime.VersionControlTaskOptions();

            var entryInfo = GetEntryInformation(context);

            taskOptions.Profile = GetProfile(context);
            taskOptions.Entry = ConvertEntryInformationToTaskEntry(entryInfo);
            // Tokens are resolved on the object returned by Clone, not on this.Options.
            taskOptions.ActivityOptions = this.Options.Clone();

            var tokenService = ActivityUtils.GetTokenService(context);
            // Without a token service, Labels and Comment are passed on unresolved.
            if (tokenService != null)
            {
                taskOptions.ActivityOptions.Labels = tokenService.ResolveTokens(context.Activity, taskOptions.ActivityOptions.Labels);
                taskOptions.ActivityOptions.Comment = tokenService.ResolveTokens(context.Activity, taskOptions.ActivityOptions.Comment);
            }
            
            // The entry is checked against the profile's repository only after the labels and
            // comment are resolved.
            ActivityUtils.VerifyEntry(entryInfo, taskOptions.Profile.Profile.Repository, context);
            return taskOptions;
        }
    }
}
