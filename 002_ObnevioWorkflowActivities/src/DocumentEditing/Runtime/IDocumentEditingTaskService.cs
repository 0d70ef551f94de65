namespace Obnevio.Workflow.Activities.DocumentEditing.Runtime
{
    /// <summary>The service the document editing activities submit their tasks to.</summary>
    public interface IDocumentEditingTaskService : ITaskServiceBase
    {
    }
}
