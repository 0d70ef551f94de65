/*
 * Builds the one-line summary for a single CreateTokenInformation entry. It combines the entry's
 * token reference, its value text, and a format chosen by whether the entry clears, appends or
 * assigns. Any other value yields an empty string.
 */
using System;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateToken
{
    public class CreateTokenInformationSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            CreateTokenInformation createTokenInformation = context.Value as CreateTokenInformation;
            if (createTokenInformation != null)
            {
                // Title is the full name for existing-token entries and the bare token name for
                // new ones.
                string assignOrAppend = TokenParser.CreateToken(createTokenInformation.Title, true);

                string tokenValue = string.Empty;
                // Multivalued entries join all values with ", ", so {"a", "b"} becomes "a, b".
                // Others show only the first value.
                if (createTokenInformation.IsMultivalued)
                {
                    if (createTokenInformation.TokenValue != null)
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        for (int i = 0; i < createTokenInformation.TokenValue.Length; i++)
                        {
                            if (sb.Length > 0)
                                sb.Append(", ");
                            sb.Append(createTokenInformation.TokenValue[i]);
                        }
                        tokenValue = sb.ToString();
                    }
                }
                else
                {
                    if (createTokenInformation.TokenValue != null && createTokenInformation.TokenValue.Length > 0)
                        tokenValue = createTokenInformation.TokenValue[0];
                }

                string detailedValue = string.Empty;
                // Multivalued {"", ""} joins to ", ", which is not empty, so it is shown as
                // assigned rather than cleared. With no value, an existing token reads as cleared
                // and a new token shows just its reference.
                if (string.IsNullOrEmpty(tokenValue))
                {
                    if (createTokenInformation.IsExistingToken)
                    {
                        if (createTokenInformation.IsMultivalued)
                            detailedValue = String.Format(Summaries.ClearValuesFormat, assignOrAppend);
                        else
                            detailedValue = String.Format(Summaries.ClearValueFormat, assignOrAppend);
                    }
                    else
                        detailedValue = assignOrAppend;
                }
                else if (createTokenInformation.IsExistingToken && createTokenInformation.AppendToExistingTokenValues)
                    detailedValue = string.Format(Summaries.AppendValueFormat, assignOrAppend, tokenValue);
                else
                    detailedValue = string.Format(Summaries.AssignValueFormat, assignOrAppend, tokenValue);

                // Multivalued entries get the lowercase Multivalued label in parentheses after the
                // chosen text.
                if (createTokenInformation.IsMultivalued)
                    detailedValue = String.Format("{0} ({1})", detailedValue, CommonWorkflowStrings.Multivalued.ToLower());
                return detailedValue;
            }

            return string.Empty;
        }
    }
}
