/*
 * Reads a workflow id, an option kind and a value, checks that the caller may manage items, and
 * then hands the three to the server's option store. The Id and Option parameters are required.
 * Value may be absent, in which case null is passed on.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using MiteNix;

namespace Obnevio.Workflow.Operations.Workflow
{
    /// <summary>Sets an option the server keeps for one published workflow (Id), e.g. who is mailed when its instances terminate.</summary>
    internal sealed class SetWorkflowOptionsOperation : WcfOperationBase
    {
        private int workflowId;
        private WorkflowServerOptionType option;
        private object value;

        protected override KnownOperation Operation
        {
            get { return KnownOperation.SetWorkflowOptions; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            this.workflowId = context.Parameters.GetIdParameter<int>() ?? throw WER.NewArgumentNullException("Id");
            // Option may arrive as the enum itself, as its name in any case, or as its number,
            // since the conversion accepts all three.
            this.option = context.Parameters.GetNullableParameter<WorkflowServerOptionType>("Option") ?? throw WER.NewArgumentNullException("Option");
            // Reading as object returns the stored value unconverted, whatever its type.
            this.value = context.Parameters.GetParameter<object>("Value");
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageItems, this.workflowId);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            ServerApplication.GetOptions().SetWorkflowOption(this.workflowId, this.option, this.value);
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
