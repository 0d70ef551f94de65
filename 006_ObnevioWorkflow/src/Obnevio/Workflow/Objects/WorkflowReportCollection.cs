/*
 * Keeps running sums of one workflow's report lines: each AddResult call folds one version's line
 * into the counts, extremes and weighted average and keeps the line in Results. Results starts
 * empty, and the first line added sets MaxTime and MinTime outright.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// The activity report's lines of one workflow (one per version) and their sums: the counts
    /// added up, the longest and shortest times over the versions and the average weighted by the
    /// versions' instance counts. Its Version is -1 (all versions).
    /// </summary>
    public class WorkflowReportCollection : IWorkflowReportResult
    {
        public WorkflowReportCollection(string name, int id)
        {
            this.Name = name;
            this.Id = id;
            this.Results = new List<RunningActivitiesResult>();
        }

        /// <summary>
        /// Takes the name and id from the first line and then adds it.
        /// </summary>
        public WorkflowReportCollection(RunningActivitiesResult result)
            : this(result.Name, result.Id)
        {
            this.AddResult(result);
        }

        public List<RunningActivitiesResult> Results { get; private set; }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public int Version
        {
            get { return -1; }
        }

        public int Count { get; private set; }

        public int ExecutingCount { get; private set; }

        public int FinishedCount { get; private set; }

        public int CanceledCount { get; private set; }

        public TimeSpan AverageTime { get; private set; }

        public TimeSpan MaxTime { get; private set; }

        public TimeSpan MinTime { get; private set; }

        public void AddResult(RunningActivitiesResult result)
        {
            // Weighted sum computed before Count grows. Example: average 10s over 2 instances,
            // then a line averaging 40s over 1: 20s + 40s = 60s, and 60s / 3 = 20s.
            long ticks = this.AverageTime.Ticks * this.Count + result.AverageTime.Ticks * result.Count;
            // The first line sets the extreme, since the zero default would otherwise win.
            if (this.Results.Count == 0 || result.MaxTime > this.MaxTime)
            {
                this.MaxTime = result.MaxTime;
            }
            if (this.Results.Count == 0 || result.MinTime < this.MinTime)
            {
                this.MinTime = result.MinTime;
            }
            this.Results.Add(result);
            this.Count += result.Count;
            this.ExecutingCount += result.ExecutingCount;
            this.FinishedCount += result.FinishedCount;
            this.CanceledCount += result.CanceledCount;
            // While Count stays zero, the latest line's average is taken instead of dividing by
            // zero.
            this.AverageTime = this.Count == 0 ? result.AverageTime : TimeSpan.FromTicks(ticks / this.Count);
        }
    }
}
