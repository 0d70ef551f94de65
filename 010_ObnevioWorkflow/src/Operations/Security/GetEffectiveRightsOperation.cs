/*
 * Reports which access rights, View and Edit, the caller holds on one object. Initialize reads and
 * checks the Id and Type parameters into fields, then Execute tests each right and returns the
 * combined flags as a uint.
 */
using System;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Configuration.ObjectAccess;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Operations.Security
{
    class GetEffectiveRightsOperation : WcfOperationBase
    {
        AuditObjectType objectType;
        int objectId;

        protected override KnownOperation Operation
        {
            get { return KnownOperation.RetrieveEffectiveRights; }
        }
        public override void Initialize(WcfOperationContext context)
        {
            // Both Id and Type are required. A missing one fails the request here, before
            // base.Initialize runs.
            int? id = context.Parameters.GetIdParameter<int>();
            if (id == null)
                throw WER.NewArgumentNullException("Id");

            int? type = context.Parameters.GetNullableParameter<int>("Type");
            if (type == null)
                throw WER.NewArgumentNullException("Type");

            objectId = id.Value;
            objectType = (AuditObjectType)type.Value;

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            WorkflowServerAccessRightTypes access = 0;
            // View is checked with the request context and Edit with the id alone. A caller with
            // both rights gets View | Edit, and a caller with neither gets 0.
            if (PermissionChecker.IsAuthorizedToViewWorkflow(objectId, context))
            {
                access |= WorkflowServerAccessRightTypes.View;
            }

            if (PermissionChecker.IsAuthorizedToEditWorkflow(objectId)){
                access |= WorkflowServerAccessRightTypes.Edit;
            }
			
            return WcfOperationResult.Create((uint)access);
        }
    }
}
