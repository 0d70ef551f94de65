/*
 * Turns a FindEntriesFilterOptions value into the summary text shown for the entry-type filter. It
 * tests the four type flags, picks a label for each, and chooses a one-, two- or three-item format
 * string. Chosen types are listed in the fixed order documents, folders, document shortcuts,
 * folder shortcuts. Any other context value, or a value with none of the four flags, gives an
 * empty string.
 */
namespace Obnevio.Workflow.Activities.FindEntry
{
    public class FilterOptionsSummaryAttribute : Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute
    {
        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            FindEntriesFilterOptions _findEntriesFilterOptions = context.Value as FindEntriesFilterOptions;
            if (_findEntriesFilterOptions != null)
            {
                // HasFlag tests each bit on its own, so any combination of the four types can
                // occur; the nested branches below cover every non-empty one.
                bool _documents = _findEntriesFilterOptions.Types.HasFlag(FindEntriesTypeOptions.Documents);
                bool _folders = _findEntriesFilterOptions.Types.HasFlag(FindEntriesTypeOptions.Folders);
                bool _documentShortcuts = _findEntriesFilterOptions.Types.HasFlag(FindEntriesTypeOptions.DocumentsShortcuts);
                bool _folderShortcuts = _findEntriesFilterOptions.Types.HasFlag(FindEntriesTypeOptions.FoldersShortcuts);

                // Shortcut labels switch to their resolved wording from the resolve flags alone; a
                // label is used only when its type flag is also set. Example: Types = Documents |
                // FoldersShortcuts with ResolveFolderShortcuts true gives the two-item format with
                // the documents label and the resolved folder-shortcut label.
                var documents = Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_Documents;
                var folders = Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_Folders;
                var documentShortcuts = _findEntriesFilterOptions.ResolveDocumentShortcuts ? Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_DocumentShortcuts_Resolved :
                    Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_DocumentShortcuts;
                var folderShortcuts = _findEntriesFilterOptions.ResolveFolderShortcuts ? Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_FolderShortcuts_Resolved :
                    Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_FolderShortcuts;

                // All four types collapse to the single all-types label. The resolve flags then
                // appear as a note on a second line, not inside the shortcut labels.
                if (_documents && _folders && _documentShortcuts && _folderShortcuts)
                {
                    if (_findEntriesFilterOptions.ResolveDocumentShortcuts || _findEntriesFilterOptions.ResolveFolderShortcuts)
                    {
                        string summary;
                        if (_findEntriesFilterOptions.ResolveDocumentShortcuts && _findEntriesFilterOptions.ResolveFolderShortcuts)
                        {
                            summary = Obnevio.Workflow.Summaries.FindEntries_ResolveBothShortcutTypes;
                        }
                        else if (_findEntriesFilterOptions.ResolveDocumentShortcuts)
                        {
                            summary = Obnevio.Workflow.Summaries.FindEntries_ResolveDocumentShortcuts;
                        }
                        else
                        {
                            summary = Obnevio.Workflow.Summaries.FindEntries_ResolveFolderShortcuts;
                        }
                        // Example: all four types with only ResolveDocumentShortcuts set gives the
                        // all-types label, a CR LF line break, then the document-shortcut note in
                        // parentheses.
                        return string.Format("{0}\r\n({1})", Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_AllTypes, summary);
                    }
                    else
                    {
                        return Obnevio.Workflow.Summaries.FindEntriesActivity_Summary_AllTypes;
                    }
                }
                else if (_documents)
                {
                    // With documents and folders both selected, a three-item case can hold only
                    // one shortcut kind, because having both kinds took the all-types branch
                    // above.
                    if (_folders)
                    {
                        if (_documentShortcuts)
                        {
                            return string.Format(Summaries.FindEntries_ThreeFilterOptions, documents, folders, documentShortcuts);
                        }
                        else if (_folderShortcuts)
                        {
                            return string.Format(Summaries.FindEntries_ThreeFilterOptions, documents, folders, folderShortcuts);
                        }
                        else
                        {
                            return string.Format(Summaries.FindEntries_TwoFilterOptions, documents, folders);
                        }
                    }
                    else if (_documentShortcuts)
                    {
                        if (_folderShortcuts)
                        {
                            return string.Format(Summaries.FindEntries_ThreeFilterOptions, documents, documentShortcuts, folderShortcuts);
                        }
                        else
                        {
                            return string.Format(Summaries.FindEntries_TwoFilterOptions, documents, documentShortcuts);
                        }
                    }
                    else if (_folderShortcuts)
                    {
                        return string.Format(Summaries.FindEntries_TwoFilterOptions, documents, folderShortcuts);
                    }
                    else
                    {
                        return string.Format(Summaries.FindEntries_OneFilterOption, documents);
                    }
                }
				else if (_folders)
				{
					// Documents are absent from here on, so at most three types remain, and the
					// three-item format lists folders with both shortcut kinds.
					if (_documentShortcuts)
					{
						if (_folderShortcuts)
						{
							return string.Format(Summaries.FindEntries_ThreeFilterOptions, folders, documentShortcuts, folderShortcuts);
						}
						else
						{
							return string.Format(Summaries.FindEntries_TwoFilterOptions, folders, documentShortcuts);
						}
					}
					else if (_folderShortcuts)
					{
						return string.Format(Summaries.FindEntries_TwoFilterOptions, folders, folderShortcuts);
					}
					else
					{
						return string.Format(Summaries.FindEntries_OneFilterOption, folders);
					}
				}
				else if (_documentShortcuts)
				{
					if (_folderShortcuts)
					{
						return string.Format(Summaries.FindEntries_TwoFilterOptions, documentShortcuts, folderShortcuts);
					}
					else
					{
						return string.Format(Summaries.FindEntries_OneFilterOption, documentShortcuts);
					}
				}
				else if (_folderShortcuts)
				{
					return string.Format(Summaries.FindEntries_OneFilterOption, folderShortcuts);
				}
			}

			// Reached when the value is not a FindEntriesFilterOptions or when none of the four
			// type flags is set.
			return string.Empty;
		}
	}
}
