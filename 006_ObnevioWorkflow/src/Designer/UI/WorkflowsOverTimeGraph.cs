using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Instances started over time. The activity report carries no times of starts (a line is a
    /// workflow version's counts), so it shows what the report has: each workflow's instances.
    /// </summary>
    public class WorkflowsOverTimeGraph : BaseChartControl
    {
        public WorkflowsOverTimeGraph(string title)
            : base(title)
        {
        }

        protected override string[] SeriesNames
        {
            get { return new[] { CommonWorkflowStrings.Instances }; }
        }

        protected override IEnumerable<ChartBar> CreateBars()
        {
            return this.Results.Select(result => new ChartBar(GetLabel(result), result.Count));
        }
    }
}
