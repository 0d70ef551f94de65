namespace Obnevio.Workflow.Activities.DownloadEntry.Runtime
{
    /// <summary>The service the DownloadEntry activities submit their tasks to.</summary>
    public interface IDownloadEntryService : ITaskServiceBase
    {
    }
}
