/*
 * Wraps one row of the server's activity report, a RunningActivityFullData, as an
 * IWorkflowReportResult. It exposes the row's name, version, instance counts and timing figures as
 * read-only properties. Each property reads straight from the wrapped data on every access.
 */
using System;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// What the server's activity report found for one version of a workflow
    /// (<see cref="WorkflowReporting.CreateActivityReport"/>).
    /// </summary>
    public class RunningActivitiesResult : IWorkflowReportResult
    {
        /// <summary>
        /// The only state. It is set once by the internal constructor, so only code in this
        /// assembly creates results.
        /// </summary>
        private readonly RunningActivityFullData data;

        internal RunningActivitiesResult(RunningActivityFullData data)
        {
            this.data = data;
        }

        /// <summary>The workflow's id.</summary>
        public int Id { get { return this.data.Id; } }

        public string Name { get { return this.data.Name; } }

        public int Version { get { return this.data.Version; } }

        public int Count { get { return this.data.Count; } }

        public int ExecutingCount { get { return this.data.ExecutingCount; } }

        public int FinishedCount { get { return this.data.FinishedCount; } }

        public int CanceledCount { get { return this.data.CanceledCount; } }

        public TimeSpan AverageTime { get { return this.data.AverageTime; } }

        public TimeSpan MaxTime { get { return this.data.MaxTime; } }

        public TimeSpan MinTime { get { return this.data.MinTime; } }
    }
}
