/*
 * Chooses a localized summary template for a user, group or manager lookup activity and fills it
 * from the lookup options. The template depends on two things: the concrete proxy type of the
 * activity and whether the search option is checked. The search option also decides which option
 * values are passed to the format call. Any other value or activity type yields an empty string.
 */
using Obnevio.Workflow.ComponentModel;

#pragma warning disable 1591
namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// Generates the summary text for the options of a user, group or manager lookup activity.
    /// </summary>
    public class LookupTrusteeSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Override of the summary
        /// </summary>
        public override string GetSummary(ActivitySummaryContext context)
        {
            LookupTrusteeProxyOptions lookupOptions = context.Value as LookupTrusteeProxyOptions;
            if (lookupOptions != null)
            {
                string summary = string.Empty;

                // The type tests run in order. A proxy that matches none of the three leaves
                // summary empty, so the method returns an empty string below.
                if (context.Activity is LookupUserActivityProxy)
                {
                    if (lookupOptions.SearchForUserChecked)
                    {
                        summary = Obnevio.Workflow.Summaries.LookupUser_Options_Summary2;
                    }
                    else
                    {
                        summary = Obnevio.Workflow.Summaries.LookupUser_Options_Summary;
                    }
                }
                else if (context.Activity is LookupGroupActivityProxy)
                {
                    if (lookupOptions.SearchForUserChecked)
                    {
                        summary = Obnevio.Workflow.Summaries.LookupGroup_Options_Summary2;
                    }
                    else
                    {
                        summary = Obnevio.Workflow.Summaries.LookupGroup_Options_Summary;
                    }
                }
                else if (context.Activity is LookupManagerActivityProxy)
                {
                    if (lookupOptions.SearchForUserChecked)
                    {
                        summary = Obnevio.Workflow.Summaries.LookupManager_Options_Summary2;
                    }
                    else
                    {
                        summary = Obnevio.Workflow.Summaries.LookupManager_Options_Summary;
                    }
                }

                if (!string.IsNullOrEmpty(summary))
                {
                    // The search templates take three arguments: the raw lookup value, the
                    // provider display name and the lookup format display. The other templates
                    // take only the lookup value display and the provider display name.
                    if (lookupOptions.SearchForUserChecked)
                    {
                        return string.Format(summary, lookupOptions.LookupValue, lookupOptions.ProviderNameDisplay, lookupOptions.LookupFormatDisplay);
                    }
                    else
                    {
                        return string.Format(summary, lookupOptions.LookupValueDisplay, lookupOptions.ProviderNameDisplay);
                    }
                }

                return string.Empty;
            }

            return string.Empty;
        }
    }
}
#pragma warning restore 1591
