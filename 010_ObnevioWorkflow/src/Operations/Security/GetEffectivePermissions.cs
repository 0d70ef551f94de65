/*
 * Computes the caller's effective server permissions by testing every value of
 * WorkflowServerPermissionTypes with PermissionChecker, OR-ing the granted ones into one flag set
 * and returning it as a long.
 */
using System;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Operations.Security
{
    class GetEffectivePermissions : WcfOperationBase
    {
        protected override Obnevio.Workflow.Connection.KnownOperation Operation
        {
            get { return KnownOperation.RetrieveEffectivePermissions; }
        }
        public override void Initialize(WcfOperationContext context)
        {
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // Starts with no bits set. A zero member of the enum, if there is one, adds nothing
            // when granted, so a caller with no grants gets 0.
            WorkflowServerPermissionTypes effectivePermissions = 0;
            foreach (WorkflowServerPermissionTypes permission in Enum.GetValues(typeof(WorkflowServerPermissionTypes)))
            {
                if (PermissionChecker.IsPermissionGranted(permission))
                    effectivePermissions |= permission;
            }
            return WcfOperationResult.Create((long)effectivePermissions);
        }
    }
}
