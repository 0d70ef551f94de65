/*
 * Builds the designer summary text for DPS activities. For a DpsProxyBase it takes the summary of
 * the ProfileId property and appends a server line filled with the host label from GetHost. Any
 * other activity gets an empty summary.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    public class DpsSummaryAttributeBase : SummaryGenerationAttribute
    {
        // Implements GetSummary
        public override string GetSummary(ActivitySummaryContext context)
        {
            string summary = String.Empty;
            if (context.Activity is DpsProxyBase)
            {
                summary = SummaryGenerationUtil.GetSummary(context.Activity, "ProfileId");

                DpsProxyBase dpsProxy = (DpsProxyBase)context.Activity;
                // A newline separates the two parts only when a profile summary exists; for
                // example, an empty profile summary yields just the formatted server line.
                string format = String.IsNullOrEmpty(summary) ? "{0}{1}" : "{0}\n{1}";
                string host = this.GetHost(dpsProxy);
                summary = String.Format(format, summary, String.Format(Summaries.DpsBase_ServerSummary, host));
            }
            return summary;
        }

        private string GetHost(DpsProxyBase activity)
        {
            // The default choice wins even when a reference is set, and a named choice without a
            // reference shows the not-specified label.
            if (activity.DpsServerOptions.UseDefault)
            {
                return Summaries.Dps_Default;
            }

            if (activity.DpsReference == null)
            {
                return Summaries.NotSpecified;
            }

            return activity.DpsReference.Name;
        }

        private string GetProfileName(ActivitySummaryContext context)
        {
            if (context.Activity != null)
            {
                IActivityProxyEx rootActivity = context.Activity.RootActivity;
                if (rootActivity is IAttachedPropertyContainer)
                {
                    var profiles = AttachedPropertyUtils.GetProfiles((IAttachedPropertyContainer)rootActivity);
                    // A profile name is looked up by the Guid in context.Value only when the root
                    // holds at least two profiles; otherwise, or when no profile matches, the
                    // result is empty.
                    if (profiles.Count >= 2)
                    {
                        WorkflowConnectionProfile profile = profiles.GetProfile((Guid)context.Value);
                        if (profile == null)
                        {
                            return string.Empty;
                        }

                        return profile.Name;
                    }
                }
            }

            return string.Empty;
        }

    }
}
