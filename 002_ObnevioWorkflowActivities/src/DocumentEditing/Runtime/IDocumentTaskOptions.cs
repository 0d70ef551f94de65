using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DocumentEditing.Runtime
{
    /// <summary>The options of a document editing task, as its activity hands them to the task service.</summary>
    public interface IDocumentTaskOptions : ITaskOptionsSerialize
    {
    }
}
