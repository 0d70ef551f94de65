namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    /// <summary>The service the FindEntry activities submit their tasks to.</summary>
    public interface ISearchService : ITaskServiceBase
    {
    }
}
