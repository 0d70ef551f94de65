/*
 * Checks a journal-entry step at design time: after the base checks, the tokens in its note's
 * message are validated and reported under the options' name, while another proxy type or a step
 * without options gets only the base checks.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>Design-time validation of <see cref="AddJournalEntryActivityProxy"/>: the tokens of the note's message.</summary>
    public class AddJournalEntryActivityValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            AddJournalEntryActivityProxy proxy = context.Proxy as AddJournalEntryActivityProxy;
            if (proxy != null && proxy.Options != null)
            {
                this.ValidateTokenString(context, proxy.Options.Message, Resources.AddJournalEntry_Options_Name);
            }
        }
    }
}
