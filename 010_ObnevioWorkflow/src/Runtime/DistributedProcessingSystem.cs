using System.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The link to the distributed-processing cluster that the schedule-OCR task hands its jobs
    /// to; started and told of workflow runtimes like the other workflow subsystems.
    /// </summary>
    [DisplayName("Distributed Computing Cluster")]
    public sealed class DistributedProcessingSystem : WorkflowSubsystem
    {
    }
}
