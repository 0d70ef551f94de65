using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Appends a note, its message's tokens resolved, to the journal of the activity's entry (through
    /// <see cref="AddJournalEntryTaskModule"/>).
    /// </summary>
    public sealed class AddJournalEntryActivity : SingleEntryTaskObnevioActivityBase
    {
        public AddJournalEntryOptions Options
        {
            get { return (AddJournalEntryOptions)base.OptionsBase; }
            set { base.OptionsBase = value; }
        }

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            AddJournalEntryTaskOptions options = new AddJournalEntryTaskOptions();
            EntryInformation82 entry = GetEntryInformation(context);
            options.Entry = ConvertEntryInformationToTaskEntry(entry);
            options.Profile = GetProfile(context);
            ActivityUtils.VerifyEntry(entry, options.Profile.Profile.Repository, context);
            // A clone, so that the resolved message never replaces the activity's own.
            options.ProxyOptions = this.Options.Clone();
            options.ProxyOptions.Message = ActivityUtils.GetTokenService(context).ResolveTokens(context.Activity, options.ProxyOptions.Message);
            return options;
        }
    }
}
