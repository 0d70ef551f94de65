/*
 * Registers a SpinLockService with each workflow runtime that is added, before the base subsystem
 * handles the new runtime.
 */
using System.ComponentModel;
using System.Workflow.Runtime;


namespace Obnevio.Workflow.Runtime
{
    using Obnevio.Workflow.Runtime.Systems;
    using Obnevio.Workflow.Runtime.Synchronization;
    [DisplayName("Workflow Runtime Services")]
    public class WorkflowRuntimeServiceSystem : WorkflowSubsystem
    {
        public override void WorkflowRuntimeAdded(WorkflowRuntime workflowRuntime)
        {
            workflowRuntime.AddService(new SpinLockService());
            base.WorkflowRuntimeAdded(workflowRuntime);
        }
    }
}
