namespace Obnevio.Workflow.Activities.Json.Runtime
{
    /// <summary>The service the Json activities submit their tasks to.</summary>
    public interface IJsonActivityTaskService : ITaskServiceBase
    {
    }
}
