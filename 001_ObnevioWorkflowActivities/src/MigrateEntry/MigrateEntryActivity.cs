/*
 * Runtime activity that turns its stored migrate options into the options for a single-entry task.
 * GetTaskOptions combines the current entry, a clone of Options with tokens in the volume search
 * value resolved, and the connection profile. It then checks the entry against that profile's
 * repository. Whether the task runs as long-running comes from a server option.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.MigrateEntry
{
    public class MigrateEntryActivity : SingleEntryTaskObnevioActivityBase
    {
        #region Constructor
        static MigrateEntryActivity()
        {
        }

        public MigrateEntryActivity()
        { }
        #endregion

        public MigrateEntryOptions Options 
        { 
            get { return (MigrateEntryOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        #region Obnevio Activity Impl
        protected override bool IsLongRunning
        {
            get { return (bool)Obnevio.Workflow.ServerApplication.GetOptions()
                .GetServerOption(WorkflowServerOptionType.EnableLongRunningTasks); }
        }

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            MigrateEntryTaskOptions options = new MigrateEntryTaskOptions();
            EntryInformation82 entryInformation = GetEntryInformation(context);
            options.Entry = ConvertEntryInformationToTaskEntry(entryInformation);
            options.Options = Options.Clone();
            options.Options.VolumeInfo.SearchValue = tokenService.ResolveTokens(this, options.Options.VolumeInfo.SearchValue);

            options.Profile = GetProfile(context);
            // Verification runs only after the options are filled, against the repository of the
            // profile just fetched.
            ActivityUtils.VerifyEntry(entryInformation, options.Profile.Profile.Repository, context);

            return options;
        }
        #endregion
    }
}
