namespace Obnevio.Workflow.Activities.ZipFiles.Runtime
{
    /// <summary>The service the zip files activity submits its tasks to.</summary>
    public interface IZipFilesService : ITaskServiceBase
    {
    }
}
