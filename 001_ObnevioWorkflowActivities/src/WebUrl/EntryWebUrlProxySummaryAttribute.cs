/*
 * Builds the one-line designer summary for a single web URL entry by naming its entry source and
 * choosing one of three format strings from AdditionalProperty and the link type; anything that is
 * not an EntryWebUrlProxy gives an empty string.
 */
using System;

using Obnevio.Workflow.Activities.WebUrl;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.WebUrl
{
    public class EntryWebUrlProxySummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            EntryWebUrlProxy value = context.Value as EntryWebUrlProxy;
            if (value != null)
            {
                string entry;
                // With no entry, the summary names the starting entry; otherwise it shows the
                // bound activity and property as (activity::property).
                if (value.Entry == null)
                {
                    entry = CommonWorkflowStrings.StartingEntry;
                }
                else
                {
                    entry = string.Format("({0}::{1})", value.Entry.BoundActivity, value.Entry.BoundProperty);
                }

                // A zero or negative AdditionalProperty selects the base-URL or action format;
                // only a positive value uses the web-link format.
                if (value.AdditionalProperty <= 0)
                {
                    if (value.LinkType == WebAccessLinkType.BaseUrl)
                        return String.Format(Resources.WebAccessActivity_Summary_Format, new object[] { value.TokenName, entry, value.BaseUrl });
                    else
                        return String.Format(Summaries.WebAccessUrl_Format, new object[] { value.TokenName, entry, value.BaseUrl, value.GetActionSummary() });
                }
                else
                {
                    return String.Format(Resources.WebLinkActivity_Summary_Format, new object[] { value.TokenName, entry, value.BaseUrl, value.AdditionalProperty });
                }
            }

            return string.Empty;
        }
    }
}
