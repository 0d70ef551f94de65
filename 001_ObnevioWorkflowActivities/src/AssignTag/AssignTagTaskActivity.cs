/*
 * Runtime side of the tag-assignment step. When the workflow runs, it turns its Options into the
 * task options that the task module executes: the target entry, the profile, and every tag comment
 * resolved against the workflow's tokens.
 */
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.AssignTag
{
    public sealed class AssignTagTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        #region AssignTagTaskActivity overrides

        public AssignTagOptions Options
        {
            get { return (AssignTagOptions)this.OptionsBase; }
            set { this.OptionsBase = value; }
        }

        protected override IObnevioTaskOptions GetTaskOptions(
        ActivityExecutionContext context)
        {
            AssignTagTaskOptions options = new AssignTagTaskOptions();

            EntryInformation82 entryInfo = GetEntryInformation(context);
            options.Entry = ConvertEntryInformationToTaskEntry(entryInfo);
            // The options are cloned so that resolving tokens below rewrites only the copy's
            // comments, leaving the configured comments with their tokens intact.
            options.Options = Options.Clone();

            ITokenService tokenService = ActivityUtils.GetTokenService(
              context);

            foreach (TagValue tagValue in options.Options.SetTagData)
            {
                // tokenize comments
                tagValue.Comment = tokenService.ResolveTokens(
                  context.Activity,
                  tagValue.Comment);
            }

            foreach (TagValue tagValue in options.Options.RemoveTagData)
            {
                // tokenize comments
                tagValue.Comment = tokenService.ResolveTokens(
                  context.Activity,
                  tagValue.Comment);
            }

            options.Profile = GetProfile(context);

            // Checks the entry against the resolved profile's repository before returning, which
            // is why the profile is fetched first.
            ActivityUtils.VerifyEntry(
              entryInfo,
              options.Profile.Profile.Repository,
              context);

            return options;
        }

        #endregion AssignTagTaskActivity overrides
    }
}
