/*
 * Builds the activity summary text: a field line with the chosen field name, a Values heading with
 * an empty value, then one line for each value to add.
 */
using System.Text;
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.LfAdmin.UI
{
    public class AddListFieldValueSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            AddListFieldValueOptions options = context.Value as AddListFieldValueOptions;
            if (options != null)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendPropertySummary(CommonWorkflowStrings.ObnevioField, options.FieldName, ActivitySummaryFormatFlags.NoQuotes);
                builder.AppendPropertySummary(CommonWorkflowStrings.Values, string.Empty, ActivitySummaryFormatFlags.NoQuotes);
                foreach(string value in options.NewValues)
                {
                    builder.AppendSummaryLine(value, true);
                }

                return builder.ToString();
            }

            // Values of any other type, including null, give an empty summary.
            return string.Empty;
        }
    }
}
