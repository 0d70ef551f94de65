/*
 * Applies a control action to a workflow, or to one of its instances, through WorkflowManager.
 * Initialize reads the action, the reason text, an optional instance id, the workflow id and the
 * version. It rejects a missing or non-positive workflow id and checks ManageItems permission for
 * that workflow. Execute forwards all the stored values in a single call.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.DataContracts;
using MiteNix;

namespace Obnevio.Workflow.Operations.Workflow
{
    internal sealed class ExecuteWorkflowOperation : WcfOperationBase
    {
        private WorkflowInstanceControlAction action;
        private string reason;
        private int workflowId;
        private System.Guid? instanceId;
        private int workflowVersion;
        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.ExecuteWorkflow;
            }
        }

        public override void Initialize(WcfOperationContext context)
        {
            // A missing Action parameter becomes enum value 0.
            this.action = context.Parameters.GetNullableParameter<WorkflowInstanceControlAction>("Action") ?? 0;
            this.reason = context.Parameters.GetParameter<string>("Value");
            // Null when no id is sent. The value is passed unchanged to ExecuteAction.
            this.instanceId = context.Parameters.GetIdParameter<System.Guid>();
            this.workflowId = context.Parameters.GetNullableParameter<int>("WorkflowId") ?? 0;
            // Without a Version parameter, the current workflow version constant is used.
            this.workflowVersion = context.Parameters.GetNullableParameter<int>("Version") ?? WorkflowBase.WorkflowVersionCurrent;
            // A missing WorkflowId becomes 0 and fails here, just as a negative id does. For
            // example, an absent WorkflowId gives 0, which throws out-of-range.
            if (this.workflowId <= 0)
            {
                throw WER.NewArgumentOutOfRangeException("WorkflowId", workflowId);
            }

            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageItems, this.workflowId);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            WorkflowManager.ExecuteAction(this.workflowId, this.instanceId, this.action, this.reason, this.workflowVersion);
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
