/*
 * Draws one bar per report result, holding its executing, finished and canceled instance counts as
 * three series. The base class supplies the results and the label for each one.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>Each workflow's instances by status (executing, finished, canceled), stacked in one bar.</summary>
    public class StackedStatusGraph : BaseChartControl
    {
        public StackedStatusGraph(string title)
            : base(title)
        {
        }

        protected override string[] SeriesNames
        {
            get
            {
                // The order here must match the order of the values passed to ChartBar in
                // CreateBar: executing, finished, canceled.
                return new[] { SearchFilterOptions.WorkflowStatus.Executing.ToString(), SearchFilterOptions.WorkflowStatus.Finished.ToString(), SearchFilterOptions.WorkflowStatus.Canceled.ToString() };
            }
        }

        protected override IEnumerable<ChartBar> CreateBars()
        {
            return this.Results.Select(result => CreateBar(result));
        }

        protected static ChartBar CreateBar(IWorkflowReportResult result)
        {
            // For example, a result with 3 executing, 10 finished and 1 canceled instance gives
            // the values 3, 10 and 1, in the series order.
            return new ChartBar(GetLabel(result), result.ExecutingCount, result.FinishedCount, result.CanceledCount);
        }
    }
}
