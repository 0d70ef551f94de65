/*
 * Turns a FieldNameInformation value into its one-line summary, choosing the text format by
 * whether Index is null, zero, positive or negative.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue.UI
{
    public class FieldNameInformationSummary : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            FieldNameInformation fieldNameInformation = context.Value as FieldNameInformation;
            if (fieldNameInformation != null)
            {
                // A null Index shows the bare field name and 0 uses the all-values format. A
                // positive Index uses the from-start format with that number; a negative one uses
                // the from-end format with the number negated, so -2 is shown as 2.
                if (fieldNameInformation.Index == null)
                {
                    return fieldNameInformation.Field;
                }
                if (fieldNameInformation.Index == 0)
                {
                    return string.Format(Summaries.RetrieveFieldValueActivity_Summary_MVField_All, fieldNameInformation.Field);
                }
                if (fieldNameInformation.Index > 0)
                {
                    return string.Format(Summaries.RetrieveFieldValueActivity_Summary_MVField_Start, fieldNameInformation.Field, fieldNameInformation.Index);
                }
                if (fieldNameInformation.Index < 0)
                {
                    return string.Format(Summaries.RetrieveFieldValueActivity_Summary_MVField_End, fieldNameInformation.Field, -fieldNameInformation.Index);
                }
            }
            // Also reached for values that are not FieldNameInformation, including null.
            return string.Empty;
        }
    }
}
