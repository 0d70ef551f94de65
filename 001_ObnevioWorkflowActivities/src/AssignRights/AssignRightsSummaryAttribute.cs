/*
 * Builds the designer summary for an assign-rights step from its AssignRightsOptions and the
 * activity's EntryInformation summary. When rights are added, it writes a bulleted list of
 * trustee, allowed rights, denied rights, inheritance, scope and entry. When rights are removed,
 * it writes a single formatted line with the trustee and the entry. Any value that is not an
 * AssignRightsOptions gives an empty string.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Text;

namespace Obnevio.Workflow.Activities.AssignRights
{
    /// <summary>
    /// A summary generator for <see cref="AssignRightsOptions"/> instances.
    /// </summary>
    public class AssignRightsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Returns the summary based on the given context.
        /// </summary>
        public override string GetSummary(ActivitySummaryContext context)
        {
            if (context.Value is AssignRightsOptions options)
            {
                // Read from the activity's EntryInformation property and used in both the add form
                // and the remove form.
                var entryInformationSummary = SummaryGenerationUtil.GetSummary(context.Activity, "EntryInformation");
                var summary = new StringBuilder();
                if (options.AddRights)
                {
                    // Strip out the heading line when displaying the other pieces.
                    var allowedSummary = options.AllowedAccessRightsSummary;
                    // Keeps only the text after the first Environment.NewLine, so "A" + NewLine +
                    // "B" becomes "B"; a string with no line break is kept whole. The two blocks
                    // below do the same for the denied and scope texts.
                    if (allowedSummary.Contains(System.Environment.NewLine))
                    {
                        allowedSummary = allowedSummary.Substring(allowedSummary.IndexOf(System.Environment.NewLine) + System.Environment.NewLine.Length);
                    }

                    var deniedSummary = options.DeniedAccessRightsSummary;
                    if (deniedSummary.Contains(System.Environment.NewLine))
                    {
                        deniedSummary = deniedSummary.Substring(deniedSummary.IndexOf(System.Environment.NewLine) + System.Environment.NewLine.Length);
                    }

                    var scopeSummary = options.ScopeSummary;
                    if (scopeSummary.Contains(System.Environment.NewLine))
                    {
                        scopeSummary = scopeSummary.Substring(scopeSummary.IndexOf(System.Environment.NewLine) + System.Environment.NewLine.Length);
                    }

                    summary.AppendBulletProperty(CommonWorkflowStrings.Trustee, options.Trustee);
                    summary.AppendBulletProperty(CommonWorkflowStrings.Allowed, allowedSummary);
                    summary.AppendBulletProperty(CommonWorkflowStrings.Denied, deniedSummary);
                    // Inheritance is shown as a plain bullet line with no label, chosen by
                    // InheritRights.
                    if (options.InheritRights)
                        summary.AppendBulletLine(Obnevio.Workflow.Summaries.AssignRights_InheritFromParent, false);
                    else
                        summary.AppendBulletLine(Obnevio.Workflow.Summaries.AssignRights_DontInheritFromParent, false);
                    summary.AppendBulletProperty(CommonWorkflowStrings.Scope, scopeSummary);
                    summary.AppendBulletProperty(CommonWorkflowStrings.Entry, entryInformationSummary);
                }
                else
                {
                    // The remove form does not mention scope, rights or inheritance.
                    summary.AppendFormat(Summaries.AssignRightsActivity_Summary_RemoveRights, options.Trustee, entryInformationSummary);
                }
                return summary.ToString();
            }

            return string.Empty;
        }
    }
}
