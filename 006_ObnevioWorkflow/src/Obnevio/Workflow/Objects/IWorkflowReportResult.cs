using System;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// One line of a workflow activity report: a workflow's instances by status and how long they
    /// ran, for one version or (Version -1) for all versions of the workflow.
    /// </summary>
    public interface IWorkflowReportResult
    {
        int Id { get; }

        string Name { get; }

        int Version { get; }

        int Count { get; }

        int ExecutingCount { get; }

        int FinishedCount { get; }

        int CanceledCount { get; }

        TimeSpan AverageTime { get; }

        TimeSpan MaxTime { get; }

        TimeSpan MinTime { get; }
    }
}
