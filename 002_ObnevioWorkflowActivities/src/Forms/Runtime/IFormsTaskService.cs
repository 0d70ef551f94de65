namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    /// <summary>The service the Forms activities submit their tasks to.</summary>
    public interface IFormsTaskService : ITaskServiceBase
    {
    }
}
