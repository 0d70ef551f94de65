/*
 * Deletes a trustee identified by a SID string. Initialize reads the Id parameter and demands
 * ManageUser permission, and Execute removes the matching user record and writes an audit entry
 * naming who removed it.
 */
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Security
{
    sealed class RemoveSecuredUserOperation : WcfOperationBase
    {
        string sid;

        protected override KnownOperation Operation
        {
            get { return KnownOperation.RemoveDirectory; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            sid = context.Parameters.GetParameter<string>("Id");
            if (sid == null)
                throw WER.NewArgumentNullException("Id");

            // The check runs before base.Initialize, so a caller without ManageUser never reaches
            // Execute.
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageUser);

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // The SecurityIdentifier constructor throws if the string is not in SID format, so
            // nothing is deleted in that case.
            WorkflowUserInformation user = new WorkflowUserInformation(new System.Security.Principal.SecurityIdentifier(sid), null);

            using (UserDbHelper dbHelper = new UserDbHelper())
            {
                dbHelper.DeleteUser(user);
            }
            // The audit entry is written only when the caller's identity is available; the delete
            // itself does not depend on it.
            if (user != null && context.Principal != null && context.Principal.Identity != null)
            {
                WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeRemoved, user.Name, context.Principal.Identity.Name));
            }

            return WcfOperationResult.DefaultSuccess;
        }
    }
}
