using System.Workflow.Runtime;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The workflow a runtime runs, read from the runtime (each published workflow has a runtime
    /// of its own that knows its id and names).
    /// </summary>
    public static class WorkflowRuntimeExtensions
    {
        public static int GetWorkflowId(this WorkflowRuntime runtime)
        {
            return ((IWorkflowRuntimeInfo)runtime).WorkflowId;
        }

        public static string GetDisplayName(this WorkflowRuntime runtime)
        {
            return ((IWorkflowRuntimeInfo)runtime).DisplayName;
        }

        public static string GetSafeName(this WorkflowRuntime runtime)
        {
            return ((IWorkflowRuntimeInfo)runtime).SafeName;
        }
    }
}
