/*
 * Builds the summary for a find-entry or find-entries path setting. The format depends on whether
 * the value is the multi-entry subclass, on its ReturnOption, and on whether the entry is located
 * by ID; the entry ID or path then fills the format. A note is appended when the shortcut is
 * resolved. Anything that is not a FindEntryPathInformation gives an empty string.
 */
namespace Obnevio.Workflow.Activities.FindEntry
{
    public class FindEntryPathInformationSummaryAttribute : Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute
    {
        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            FindEntryPathInformation _pathInformation = context.Value as FindEntryPathInformation;
            if (_pathInformation != null)
            {
                System.Text.StringBuilder summary = new System.Text.StringBuilder();

                string pathFormat = string.Empty;
                // The subclass must be tested before FindById, since a FindEntriesPathInformation
                // is also a FindEntryPathInformation. Every ReturnOption other than Children gets
                // the siblings wording.
                if (_pathInformation is FindEntriesPathInformation)
                {
                    if ((_pathInformation as FindEntriesPathInformation).ReturnOption == FindEntriesReturnOptions.Children)
                    {
                        if (_pathInformation.FindById)
                        {
                            pathFormat = Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_ChildrenByID;
                        }
                        else
                        {
                            pathFormat = Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_ChildrenByPath;
                        }
                    }
                    else
                    {
                        if (_pathInformation.FindById)
                        {
                            pathFormat = Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_SiblingsByID;
                        }
                        else
                        {
                            pathFormat = Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_SiblingsByPath;
                        }
                    }
                }
                else if (_pathInformation.FindById)
                {
                    pathFormat = Obnevio.Workflow.Summaries.FindEntryActivity_Summary_ByID;
                }
                else
                {
                    pathFormat = Obnevio.Workflow.Summaries.FindEntryActivity_Summary_ByPath;
                }

                // Example: FindById true with EntryID 42 puts 42 into the by-ID format; with
                // FindById false the Path text is used instead.
                string pathOrId = _pathInformation.FindById ? _pathInformation.EntryID : _pathInformation.Path;
                summary.AppendFormat(pathFormat, pathOrId);
                if (_pathInformation.ResolveShortcut)
                {
                    summary.AppendLine();
                    summary.Append(Obnevio.Workflow.Summaries.FindEntryActivity_Summary_UseReference);
                    // Only the multi-entry variant ends with an extra line break after the
                    // reference note.
                    if (_pathInformation is FindEntriesPathInformation)
                    {
                        summary.AppendLine();
                    }
                }

                return summary.ToString();
            }
            return string.Empty;
        }
    }
}
