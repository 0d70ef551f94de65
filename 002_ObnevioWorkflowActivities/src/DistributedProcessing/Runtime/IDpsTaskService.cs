namespace Obnevio.Workflow.Activities.DistributedProcessing.Runtime
{
    /// <summary>The service the distributed-processing activities submit their tasks to.</summary>
    public interface IDpsTaskService : ITaskServiceBase
    {
    }
}
