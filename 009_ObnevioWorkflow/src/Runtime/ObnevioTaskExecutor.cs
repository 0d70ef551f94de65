using System;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Implementation of IExecutor for Obnevio tasks
    /// </summary>
    public sealed class ObnevioTaskExecutor : ObnevioTaskExecutorBase
    {
        /// <summary>
        /// Method for handling delegation to the ObnevioTaskService SubSystem
        /// </summary>
        /// <param name="runtime">WorkflowRuntime of the DelegationWorkflow</param>
        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            // Each new delegation runtime gets its own task service, bound to this executor's task
            // runtime.
            runtime.AddService(new ObnevioTaskService(this.Runtime));
        }

        /// <summary>
        /// Method for handling the Runtime without a TaskRuntimeService defined.
        /// More can be used if the SubSystem can handle Tasks other than
        /// ObnevioSubSystemTasks
        /// </summary>
        /// <param name="runtime">WorkflowRuntime of the DelegationWorkflow</param>
        /// <param name="taskServiceType">type of the taskService</param>
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // this is the base handler, but it can support others...
            if (typeof(IObnevioTaskService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new ObnevioTaskService(this.Runtime));
                return true;
            }
            return false;
        }
    }
}
