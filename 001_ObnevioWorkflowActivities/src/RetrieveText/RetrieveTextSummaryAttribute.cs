/*
 * Produces the designer summary text: context.Value is read as the page range, and the entry part
 * comes from the activity's "EntryInformation" summary. A missing, empty or non-string value
 * selects the retrieve-all wording.
 */
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;

namespace Obnevio.Workflow.Activities.RetrieveText
{
    public class RetrieveTextSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            // `as string` yields null for a non-string value, which leads to the retrieve-all
            // format.
            string pageRange = context.Value as string;

            EntryInformationSummaryAttribute entrySummaryAttribute = new EntryInformationSummaryAttribute(true);
            string entrySummary = entrySummaryAttribute.GetSummary(new ActivitySummaryContext(context.Activity, "EntryInformation", null, null));

            if (string.IsNullOrEmpty(pageRange))
                return string.Format(Resources.RetrieveTextActivity_Summary_RetrieveAll, entrySummary);
            else
                return string.Format(Resources.RetrieveTextActivity_Summary_RetrieveSome, entrySummary, pageRange);
        }
    }
}
