/*
 * Runs document-editing tasks for the workflow runtime and registers a DocumentEditingTaskService.
 * It does this when the runtime is added, or when a service assignable to
 * IDocumentEditingTaskService is requested but missing.
 */
using System;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.DocumentEditing.Runtime
{
  public class DocumentEditingTaskExecutor : TaskExecutorBase<ITaskOptionsSerialize>
  {
    public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
    {
      runtime.AddService(new DocumentEditingTaskService(Runtime, TaskType));
    }

    public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
    {
      if (typeof(IDocumentEditingTaskService).IsAssignableFrom(taskServiceType))
      {
        runtime.AddService(new DocumentEditingTaskService(Runtime, TaskType));
        return true;
      }

      return false;
    }

    /// <summary>
    /// Only ManipulateWordDocumentTaskOptions are run, through a new MailMergeTaskModule whose
    /// results and warnings go into the task result. Any other options return a TaskResult with
    /// nothing set.
    /// </summary>
    protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
    {
      TaskResult taskResult = new TaskResult();

      if (options is ManipulateWordDocumentTaskOptions)
      {
        MailMergeTaskModule mergeTasks = new MailMergeTaskModule();
        ManipulateWordDocumentTaskResults results = mergeTasks.Execute((ManipulateWordDocumentTaskOptions)options);
        taskResult.SetResult(results);
        taskResult.AddWarnings(mergeTasks.Warnings);
      }

      return taskResult;
    }
  }
}
