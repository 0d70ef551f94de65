/*
 * Runs a WCF operation as an executor task. Execute treats its options as a WcfOperationContext,
 * runs that context's operation under the caller's principal, and wraps the outcome in a
 * WorkResult that is never retried. The other interface members do nothing, and the class keeps no
 * state.
 */
using System;
using System.Security.Principal;
using System.Threading;
using System.Workflow.Runtime;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow.Operations
{
    internal sealed class OperationExecutor : IExecutor
    {
        // STATELESS
        public void Initialize(IRuntime runtime, TaskExecutorElement configuration)
        {
        }

        // STATELESS
        public IResult Execute(object options, SubsystemContextBase statusContext)
        {
            WorkResult result = new WorkResult();
            result.Retry = false;

            // The current principal is saved so the finally block can restore it even if the cast
            // or the operation throws, which leaves the thread's identity unchanged for later
            // work.
            IPrincipal threadPrincipal = Thread.CurrentPrincipal;

            try
            {
                WcfOperationContext wcfOperationContext = (WcfOperationContext)options;

                Thread.CurrentPrincipal = wcfOperationContext.Principal;

                WcfOperationResult operationResult = wcfOperationContext.Operation.Execute(wcfOperationContext);
                // The operation result is stored as the single element of an object array; any
                // exception, including a failed cast of options, is stored as CriticalError
                // instead.
                result.SetResult(new object[] { operationResult });
            }
            catch (Exception ex)
            {
                result.CriticalError = ex;
            }
            finally
            {
                Thread.CurrentPrincipal = threadPrincipal;
            }
            return result;
        }

        // STATELESS
        public bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // for this task, NEVER care if the taskService disappears
            return false;
        }

        // STATELESS
        public void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
        }

        // STATELESS
        public void NotifyWorkflowRuntimeDeleted(WorkflowRuntime runtime)
        {
        }

        // STATELESS
        public void PerformMaintenance(SubsystemContextBase subsystemContext, GCContext collectionContext)
        {
        }
    }
}
