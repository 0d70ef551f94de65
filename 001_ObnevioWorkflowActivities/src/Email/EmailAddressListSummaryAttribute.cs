/*
 * Builds an activity summary from an address list. When the summarized value is a sequence of
 * strings, the entries are joined with "; " (two addresses give "a; b"); any other value, null
 * included, gives an empty string.
 */
namespace Obnevio.Workflow.Activities.Email
{
    using System.Collections.Generic;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Sumary attribute of an email address list.
    /// </summary>
    public class EmailAddressListSummaryAttribute : SummaryGenerationAttribute
    {
        /// <inheritdoc />
        public override string GetSummary(ActivitySummaryContext context)
        {
            var emailAddresses = context.Value as IEnumerable<string>;
            if (emailAddresses != null)
            {
                return string.Join("; ", emailAddresses);
            }

            return string.Empty;
        }
    }
}
