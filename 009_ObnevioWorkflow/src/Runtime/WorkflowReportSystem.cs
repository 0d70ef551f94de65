using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Provides report generation for a workflow.
    /// </summary>
    public class WorkflowReportSystem : WorkflowSubsystem
    {
        /// <summary>
        /// Generate a report for the specified workflow.
        /// </summary>
        /// <param name="workflowId">Workflow id of the process to report on.</param>
        public void GenerateReport(int workflowId, int workflowType)
        {
        }
    }
}
