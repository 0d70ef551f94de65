/*
 * Two server-timer operations share one pattern. Initialize reads and validates the request
 * parameter into a field, checks the ManageServerTimers permission and then calls the base
 * initializer. Execute later hands that field to the TimerSystem and returns the default success
 * result. Execute depends on Initialize having run first, because it uses only the stored field.
 */
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Diagnostics
{
    class TriggerTimerOperation : WcfOperationBase
    {
        int timerID;
        protected override KnownOperation Operation { get { return KnownOperation.TriggerTimerOperation;} }

        public override void Initialize(WcfOperationContext context)
        {
            int? id = context.Parameters.GetIdParameter<int>();
            // A missing Id is rejected before the permission check, so a malformed request fails
            // on the argument rather than on rights.
            if(id == null)
                throw WER.NewArgumentNullException("Id");
            timerID = (int)id;
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageServerTimers);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            ServerApplication.GetSystem<TimerSystem>().TriggerTimer(timerID);
            return WcfOperationResult.DefaultSuccess;
        }
    }

    class UpdateWorkflowServerTimerOperation : WcfOperationBase
    {
        ComponentModel.DataContracts.WorkflowServerTimerData timerData;
        protected override KnownOperation Operation { get { return KnownOperation.UpdateWorkflowServerTimerOperation;} }

        public override void Initialize(WcfOperationContext context)
        {
            timerData = context.Parameters.GetParameter<ComponentModel.DataContracts.WorkflowServerTimerData>("Value");
            // Value must be present, since Execute passes this exact object to UpdateTimer.
            if (timerData == null)
                throw WER.NewArgumentNullException("Value");
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageServerTimers);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            ServerApplication.GetSystem<TimerSystem>().UpdateTimer(timerData);
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
