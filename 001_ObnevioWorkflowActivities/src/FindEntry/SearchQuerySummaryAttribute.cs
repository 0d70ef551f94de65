/*
 * Lists an AdvancedQuery's settings as summary lines: the query text if not blank, the
 * fuzzy-search mode and its measure, shortcut handling, root variations when enabled, and the
 * display name of the case/accent option.
 */
using static Obnevio.Workflow.Summaries;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public class SearchQuerySummaryAttribute : Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute
    {
        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            System.Text.StringBuilder summaryBuilder = new System.Text.StringBuilder();
            AdvancedQuery query = context.Value as AdvancedQuery;
            if (!string.IsNullOrWhiteSpace(query.Query))
            {
                summaryBuilder.AppendSummaryLine(SearchQuery, query.Query);
            }

            // Only the measure line under fuzzy search passes true to AppendSummaryLine. Either
            // the percentage or the letter count is shown, chosen by UsePercentageOfWord.
            if (query.FuzzySearch == true)
            {
                summaryBuilder.AppendSummaryLine(SearchRepository_SummaryFuzzySearch, false);
                if (query.UsePercentageOfWord == true)
                {
                    summaryBuilder.AppendSummaryLine(string.Format(SearchRepository_SummaryUsePercentageOfWord, query.FuzzySearchPercentageOfWord), true);
                }
                else
                {
                    // Counts above 1 use the plural wording; 1, and also 0 or a negative count,
                    // use the singular one. Example: 3 gives the plural format with 3.
                    string summary = query.FuzzySearchNumberOfLetters > 1 ? SearchRepository_SummaryUseNumberOfLetters : SearchRepository_SummaryUseNumberOfLetterSingle;
                    summaryBuilder.AppendSummaryLine(string.Format(summary, query.FuzzySearchNumberOfLetters), true);
                }
            }
            summaryBuilder.AppendSummaryLine((query.ResolveShortcuts) ? SearchResolveShortcut : SearchKeepShortcut, false);

            if (query.IncludeVariationsOfRoot == true)
            {
                summaryBuilder.AppendSummaryLine(SearchRepository_SummaryIncludeVariations, false);
            }

            var caseAccentSensitivity = Obnevio.AttributeHelper.GetDisplayName<AdvancedQuery.CaseAccentSensitivity>(query.CaseAccentSensitivityType);
            summaryBuilder.AppendSummaryLine(caseAccentSensitivity, false);

            return summaryBuilder.ToString();
        }
    }
}
