/*
 * Task runtime service for document editing that stores the task type given by its creator and
 * returns it through the TaskType override.
 */
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow.Activities.DocumentEditing.Runtime
{
  public class DocumentEditingTaskService : TaskRuntimeServiceBase, IDocumentEditingTaskService
  {
    private string taskType;
    
    #region Constructors

    public DocumentEditingTaskService(ITaskRuntime runtime, string taskType)
      : base(runtime)
    {
      this.taskType = taskType;
    }

    #endregion

    #region Overrides

    protected override string TaskType
    {
      get { return taskType; }
    }
    #endregion
  }
}
