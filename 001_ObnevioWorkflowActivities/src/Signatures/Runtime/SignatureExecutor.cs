/*
 * Registers the signature task service with the workflow runtime. The service is added as soon as
 * a runtime is attached, and again on demand when the runtime reports a missing service type that
 * ISignatureService can be assigned to. SignatureService adds only its task type string to the
 * base class.
 */
using System;
using System.Workflow.Runtime;
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    public class SignatureExecutor : ObnevioTaskExecutorBase
    {
        public override void NotifyWorkflowRuntimeAdded(System.Workflow.Runtime.WorkflowRuntime runtime)
        {
            runtime.AddService(new SignatureService(Runtime));
        }

        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // Returning true tells the caller the missing service is now present; false leaves the
            // type for other handlers.
            if (typeof(ISignatureService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new SignatureService(Runtime));
                return true;
            }

            return false;
        }

        internal class SignatureService : TaskRuntimeServiceBase, ISignatureService
        {
            public SignatureService(ITaskRuntime runtime)
                : base(runtime)
            {
            }

            protected override string TaskType
            {
                get { return "ObnevioSignatures"; }
            }
        }
    }
}
