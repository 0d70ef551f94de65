/*
 * Builds a text tree of a script folder for an activity summary, or returns an empty string when
 * the value is not a folder. Each folder appears as its name in brackets, indented 8 spaces per
 * level. Subfolders are listed before the folder's own documents, and the documents sit one level
 * deeper. For example, root Scripts with document Main and subfolder Lib holding Util gives
 * "[Scripts]", "        [Lib]", "                Util", "        Main".
 */
using System;
using System.Text;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Project.Script;

namespace Obnevio.Workflow.Activities.Scripting
{
    public class ScriptFolderSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            IScriptFolder rootFolder = context.Value as IScriptFolder;

            if (rootFolder != null)
            {
                StringBuilder sb = new StringBuilder();

                PrintFolderSummary(rootFolder, 0, sb);

                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        private void PrintFolderSummary(IScriptFolder folder, int indentLevel, StringBuilder summary)
        {
            // Documents are indented one step (8 spaces) deeper than the folder that holds them.
            string indent = new String(' ', indentLevel * 8);
            string docIndent = new String(' ', (indentLevel + 1) * 8);

            // A line break is added only before entries after the first, so the summary never
            // starts with a blank line.
            if (summary.Length != 0)
                summary.AppendLine();

            summary.Append(indent);
            summary.AppendFormat("[{0}]", folder.Name);

            // Recursion appends each subfolder's whole subtree before this folder's documents are
            // written.
            foreach (IScriptFolder subfolder in folder.Folders)
            {
                PrintFolderSummary(subfolder, indentLevel + 1, summary);
            }

            foreach (IScriptDocument doc in folder.Documents)
            {
                summary.AppendLine();
                summary.Append(docIndent);
                summary.Append(doc.Name);
            }
        }
    }
}
