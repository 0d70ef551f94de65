namespace Obnevio.Workflow.Activities.Web.Runtime
{
    /// <summary>The service the web request activity submits its tasks to.</summary>
    public interface IWebTaskService : ITaskServiceBase
    {
    }
}
