using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Objects
{
    /// <summary>Texts that describe the criteria of an instance search.</summary>
    public static class StringConvert
    {
        /// <summary>
        /// One line per criterion the options set ("criterion: value", each put in the format, as
        /// "  • {0}"); empty for no options.
        /// </summary>
        public static string GetString(SearchFilterOptions options, string format)
        {
            List<string> lines = new List<string>();
            if (options != null)
            {
                AddLine(lines, format, CommonWorkflowStrings.WorkflowName, options.WorkflowName);
                AddLine(lines, format, CommonWorkflowStrings.StartingRule, options.WorkflowRule);
                AddLine(lines, format, CommonWorkflowStrings.Initiator, options.WorkflowUser);
                // Both running and ended instances is no restriction.
                if (options.ArchivalStatus.HasValue && options.ArchivalStatus != SearchFilterOptions.ArchiveStatus.ReturnAll)
                    AddLine(lines, format, CommonWorkflowStrings.Status, options.ArchivalStatus == SearchFilterOptions.ArchiveStatus.ReturnRunning ? CommonWorkflowStrings.Running : CommonWorkflowStrings.Completed);
            }
            return string.Join(Environment.NewLine, lines);
        }

        private static void AddLine(List<string> lines, string format, string criterion, string value)
        {
            if (!string.IsNullOrEmpty(value))
                lines.Add(string.Format(format, criterion + ": " + value));
        }
    }
}
