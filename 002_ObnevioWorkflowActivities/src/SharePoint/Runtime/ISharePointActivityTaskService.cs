namespace Obnevio.Workflow.Activities.SharePoint.Runtime
{
    /// <summary>The service the SharePoint list item activities submit their tasks to.</summary>
    public interface ISharePointActivityTaskService : ITaskServiceBase
    {
    }
}
