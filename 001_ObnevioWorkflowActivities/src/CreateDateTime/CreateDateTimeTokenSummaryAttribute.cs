/*
 * Builds the summary text for a CreateDateTimeTokenProxy value. It writes a heading with the token
 * name, then bulleted date and time lines. A third line for adjustments is added only when
 * adjustments are applied.
 */
using Obnevio.Workflow.ComponentModel;
using System.Text;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// Method to generate a summary for <see cref="CreateDateTimeTokenProxy"/> instances.
    /// </summary>
    public class CreateDateTimeTokenSummaryAttribute : SummaryGenerationAttribute
    {
        ///<copydoc Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute.GetSummary(ActivitySummaryContext)/>
        public override string GetSummary(ActivitySummaryContext context)
        {
            CreateDateTimeTokenProxy info = context.Value as CreateDateTimeTokenProxy;
            if (info != null)
            {
                StringBuilder summaryBuilder = new StringBuilder();
                // Index 0 is used as the date, 1 as the time and 2 as the adjustments.
                string[] proxySummary = info.GetSummary(false);
                summaryBuilder.AppendSummaryLine("{0}:", info.TokenName);
                summaryBuilder.AppendBulletProperty(CommonWorkflowStrings.Date, proxySummary[0]);
                summaryBuilder.AppendBulletProperty(CommonWorkflowStrings.Time, proxySummary[1]);
                // Index 2 is read only in this case.
                if (info.ApplyAdjustments)
                {
                    summaryBuilder.AppendBulletProperty(CommonWorkflowStrings.Adjustments, proxySummary[2]);
                }
                return summaryBuilder.ToString();
            }

            // Any other value, including null, gives an empty summary.
            return string.Empty;
        }
    }
}
