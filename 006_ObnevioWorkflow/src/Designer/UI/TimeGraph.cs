/*
 * Draws one group of bars for each report result: its shortest, average and longest run time, all
 * in seconds. The scale labels turn those seconds back into short time texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>How long each workflow's instances ran: the shortest, average and longest time side by side.</summary>
    public class TimeGraph : BaseChartControl
    {
        public TimeGraph(string title)
            : base(title)
        {
        }

        protected override string[] SeriesNames
        {
            get { return new[] { "Shortest", CommonWorkflowStrings.AverageTime, "Longest" }; }
        }

        protected override bool Stacked
        {
            // The three values are drawn next to each other rather than stacked, because adding a
            // minimum, an average and a maximum together would give a meaningless total.
            get { return false; }
        }

        protected override IEnumerable<ChartBar> CreateBars()
        {
            return this.Results.Select(result => CreateBar(result));
        }

        /// <summary>The scale's values are seconds.</summary>
        protected override string FormatValue(double value)
        {
            return CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(TimeSpan.FromSeconds(value), 2, false);
        }

        protected static ChartBar CreateBar(IWorkflowReportResult result)
        {
            // Each time span is passed as a total number of seconds, so a minimum of 1 minute 30
            // seconds becomes 90, which FormatValue turns back into a TimeSpan for the scale
            // label.
            return new ChartBar(GetLabel(result), result.MinTime.TotalSeconds, result.AverageTime.TotalSeconds, result.MaxTime.TotalSeconds);
        }
    }
}
