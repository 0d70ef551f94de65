/*
 * Supplies search-specific texts for the first-row, limited and all-rows cases;
 * ResultSetSizeSummaryAttribute decides which of them the summary uses.
 */
using Obnevio.Workflow.Activities.Common;
using static Obnevio.Workflow.Summaries;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public class SearchResultsSizeSummaryAttribute : ResultSetSizeSummaryAttribute
    {
        public SearchResultsSizeSummaryAttribute()
        {
            FirstRow = SearchResultsFirst;
            LimitedRows = SearchResultsLimited;
            AllRows = SearchResultsAll;
        }
    }
}
