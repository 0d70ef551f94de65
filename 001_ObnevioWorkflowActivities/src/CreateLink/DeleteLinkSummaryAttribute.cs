/*
 * Builds the readable summary of a delete-links activity from its DeleteLinkInformation value. One
 * of six templates is chosen by three things: whether the relationship is Any, whether every entry
 * is chosen, and whether reverse links are deleted too. The template is then filled with the
 * source and relationship names. Unless every entry is chosen, each target is added as a bullet
 * line. Any other value gives an empty string.
 */
namespace Obnevio.Workflow.Activities.CreateLink
{
    using Obnevio.Workflow.ComponentModel;
    using System.Text;

    public class DeleteLinkSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            var info = context.Value as DeleteLinkInformation;
            if (info != null)
            {
                string summary;
                // When the relationship is Any, the reverse flag plays no part in choosing the
                // template; only AllEntries does.
                if (info.Relationship == CommonWorkflowStrings.Any)
                {
                    if (info.AllEntries)
                    {
                        summary = Summaries.DeleteLinks_AllRelationships_AllEntries;
                    }
                    else
                    {
                        summary = Summaries.DeleteLinks_AllRelationships;
                    }
                }
                else
                {
                    if (info.AllEntries)
                    {
                        if (info.DeleteReverseAlso)
                        {
                            summary = Summaries.DeleteLinks_AllEntries_IncludeReverse;
                        }
                        else
                        {
                            summary = Summaries.DeleteLinks_AllEntries;
                        }
                    }
                    else
                    {
                        if (info.DeleteReverseAlso)
                        {
                            summary = Summaries.DeleteLinks_IncludeReverse;
                        }
                        else
                        {
                            summary = Summaries.DeleteLinks;
                        }
                    }
                }

                var builder = new StringBuilder();
                // A null source is shown as the starting entry.
                var sourceStr = info.Source != null ? info.Source.GetSummary(false) : CommonWorkflowStrings.TheStartingEntry;
                // Arguments 0, 1 and 2 are the source text, the relationship display name and the
                // reverse relationship display name; a template may use only some of them.
                builder.AppendFormat(summary, sourceStr, info.RelationshipDisplayName, info.ReverseRelationshipDisplayName);

                // With AllEntries set, the template already covers every entry, so no targets are
                // listed.
                if (!info.AllEntries)
                {
                    foreach (var target in info.Targets)
                    {
                        // A null target is listed as the starting entry, matching how a null
                        // source is shown.
                        if (target != null)
                        {
                            builder.AppendBulletLine(target.GetSummary(true), false);
                        }
                        else
                        {
                            builder.AppendBulletLine(CommonWorkflowStrings.StartingEntry, false);
                        }
                    }
                }

                return builder.ToString();
            }

            return string.Empty;
        }
    }
}
