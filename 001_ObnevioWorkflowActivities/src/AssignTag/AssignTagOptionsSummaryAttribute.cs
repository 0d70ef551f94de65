/*
 * Builds a readable summary of an AssignTagOptions value, with the tags to set listed first and
 * the tags to remove second, each under a heading taken from resources. If any tag to set has a
 * non-empty comment, both sections are written as bullet lines, and set tags also show their
 * comment in brackets. Otherwise each section is a single comma-separated line of names. Any other
 * value, including null, gives an empty summary.
 */
using Obnevio.Workflow.ComponentModel;
using System.Linq;
using System.Text;

namespace Obnevio.Workflow.Activities.AssignTag
{
    public class AssignTagOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            var options = context.Value as AssignTagOptions;
            if (options != null)
            {
                var sb = new StringBuilder();
                var setTagValues = options.SetTagData;
                var removeTagValues = options.RemoveTagData;

                // The flag looks only at the tags to set, but it also decides the layout of the
                // remove section, so both sections always share one style.
                var commentsUsed = false;
                if (setTagValues != null && setTagValues.Count > 0)
                {
                    foreach (var tagValue in setTagValues)
                    {
                        commentsUsed = commentsUsed || !string.IsNullOrEmpty(tagValue.Comment);
                    }

                }

                if (setTagValues != null && setTagValues.Count > 0)
                {
                    sb.AppendSummaryLine("{0}: ", Obnevio.Workflow.Resources.AssignTagActivity_SetTagData_Name);

                    foreach (var tagValue in setTagValues)
                    {
                        if (commentsUsed)
                        {
                            if (!string.IsNullOrEmpty(tagValue.Comment))
                                sb.AppendBulletLine("{0} ({1})", tagValue.Name, tagValue.Comment);
                            else
                                sb.AppendBulletLine(tagValue.Name);
                        }
                        else
                        {
                            // Comparing each item with the first one by reference stops a leading
                            // comma; for tags A, B and C this writes "A, B, C".
                            if (tagValue != setTagValues[0])
                                sb.Append(", ");
                            sb.Append(tagValue.Name);
                        }

                    }
                }


                if (removeTagValues != null && removeTagValues.Count > 0)
                {
                    sb.AppendSummaryLine("{0}: ", Obnevio.Workflow.Resources.AssignTagActivity_RemoveTagData_Name);

                    foreach (var tagValue in removeTagValues)
                    {
                        if (commentsUsed)
                        {
                            // Only the name is written here, even in bullet layout, so removed
                            // tags never show a comment.
                            sb.AppendBulletLine( tagValue.Name);
                        }
                        else
                        {
                            if (tagValue != removeTagValues[0])
                                sb.Append(", ");
                            sb.Append(tagValue.Name);
                        }
                    }
                }

                // If both lists are null or empty, this returns an empty string.
                return sb.ToString();
            }
            return string.Empty;
        }
    }
}
