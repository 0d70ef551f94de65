using System.Text;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Common;

namespace Obnevio.Workflow.Activities.SetDocOwner.UI
{
    /// <summary>
    /// A specialized attribute to provide a string summary for a <see cref="SetDocOwnerProxyOptions"/> object.
    /// </summary>
    public class SetDocOwnerSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets a string summary for the specified <see cref="SetDocOwnerProxyOptions"/> object.
        /// </summary>
        /// <param name="context">The <see cref="ActivitySummaryContext"/> that contains the 
        /// <see cref="SetDocOwnerProxyOptions"/> the summary is generated for.</param>
        /// <returns>A string summary of the options.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // The checks run in order of precedence: clearing the owner first, then the starter,
            // then by name, then by activity, which matches the flags the runtime uses.
            SetDocOwnerProxyOptions info = context.Value as SetDocOwnerProxyOptions;

            StringBuilder builder = new StringBuilder();

            if (info != null)
            {
                if (info.ClearOwner)
                {
                    builder.AppendSummaryLine(Resources.Summary_ClearEntryOwner);
                }
                else if (info.ToInitiator)
                {
                    builder.AppendSummaryLine(CommonWorkflowStrings.Initiator);
                }
                else if (info.ByName)
                {
                    builder.AppendPropertySummary(CommonWorkflowStrings.ByName, info.Name);
                }
                else
                {
                    builder.AppendSummaryLine(CommonWorkflowStrings.ByActivity + ":");
                    // An unbound source, or one with no activity name, shows a no-activity line
                    // instead of empty values.
                    if (info.SourceActivity != null && !string.IsNullOrEmpty(info.SourceActivity.BoundActivity))
                    {
                        builder.AppendPropertySummary(CommonWorkflowStrings.Activity, info.SourceActivity.BoundActivity, ActivitySummaryFormatFlags.QuoteValue);
                        builder.AppendPropertySummary(CommonWorkflowStrings.User, info.SourceActivity.BoundProperty, ActivitySummaryFormatFlags.QuoteValue);
                    }
                    else
                    {
                        builder.AppendSummaryLine(Resources.SetDocOwner_NoActivitySpecified, true);
                    }
                }

                return builder.ToString();
            }
            else
            {
                // When the value is not a SetDocOwnerProxyOptions, including when it is null, the
                // summary reports that no user is set.
                builder.AppendSummaryLine(Resources.SetDocOwnerActivity_NoUserSpecified);
                return builder.ToString();
            }
        }
    }
}
