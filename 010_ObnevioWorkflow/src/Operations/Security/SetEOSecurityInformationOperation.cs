/*
 * Saves a trustee's EO rights while stopping a caller who is not an administrator from raising a
 * new or non-admin trustee to admin when that trustee is the caller or one of the caller's groups.
 * Initialize takes the trustee from the Value parameter and requires ManageUser. Execute reads the
 * stored record, resolves the caller, runs the admin guard, writes the rights, clears the
 * permission cache and logs one or two audit messages describing the change. The guard runs before
 * the write, so a rejected request leaves the database unchanged.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Security
{
    sealed class SetEOSecurityInformationOperation : WcfOperationBase
    {
        WorkflowUserInformation userInfo;

        protected override KnownOperation Operation
        {
            get { return KnownOperation.RegisterDirectory; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            // A missing Value fails the request. The ManageUser check follows, so a caller without
            // it is rejected before Execute.
            userInfo = context.Parameters.GetParameter<WorkflowUserInformation>("Value");
            if (userInfo == null)
                throw WER.NewArgumentNullException("Value");

            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageUser);

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            using (Obnevio.Workflow.Database.UserDbHelper dbHelper = new Obnevio.Workflow.Database.UserDbHelper())
            {
                // Builds the SID from the trustee's binary Sid starting at offset 0. existingUser
                // is null when the trustee has not been stored yet, and that decides both whether
                // the guard applies and which audit wording is used.
                SecurityIdentifier sid = new SecurityIdentifier(userInfo.Sid, 0);
                WorkflowUserInformation existingUser = dbHelper.GetUser(sid);

                // The caller defaults to an empty record named Unknown. The request principal is
                // preferred and the thread principal is the fallback. GetUser may return null for
                // a caller with no stored record, so principal is null-checked below.
                bool principalIsKnown = false;
                WorkflowUserInformation principal = new WorkflowUserInformation();
                string principalName = CommonWorkflowStrings.Unknown;
                if (context.Principal != null && context.Principal.Identity != null)
                {
                    principal = dbHelper.GetUser(new SecurityIdentifier(IdentityHelper.GetSecurityIdentifierForIdentity(context.Principal.Identity, out principalIsKnown)));
                    principalName = context.Principal.Identity.Name;
                }
                else if (System.Threading.Thread.CurrentPrincipal != null)
                {
                    principal = dbHelper.GetUser(new SecurityIdentifier(IdentityHelper.GetSecurityIdentifierForIdentity(System.Threading.Thread.CurrentPrincipal.Identity, out principalIsKnown)));
                    principalName = System.Threading.Thread.CurrentPrincipal.Identity.Name;
                }

                // The guard applies only when all of these hold: the request makes the trustee
                // admin, the trustee is not admin already, and the caller is admin neither
                // directly nor through a group. For example, non-admin 'bob' saving 'bob' as admin
                // hits the self check and throws.
                if (userInfo.IsAdmin()
                    && (existingUser == null || !existingUser.IsAdmin())
                    && !(principal != null && principal.IsAdmin())
                    && !IsExecutorAdminThroughGroup(context.Principal))
                {
                    // Granting user admin rights to themselves is not allowed, let's check if this is the case
                    if (principalName == userInfo.Name)
                    {
                        WfLog.Trace("User {0} is not an administrator, so they cannot grant administrator rights to themselves.", principalName);
                        Exception ex = WER.NewMiteNixException(WFErr.AccessIsDenied_ManageAdminRightsSelf, principalName);
                        WfLog.HandleException(ex);
                        throw ex;
                    }
                    // Also, cannot grant administrative rights to their own group
                    List<WorkflowUserInformation> groups = GetGroupsUserIsIn(context.Principal);

                    // Names are compared with ==, so the match is exact and case-sensitive. Any
                    // group of the caller with the trustee's name blocks the grant.
                    foreach (WorkflowUserInformation group in groups)
                    {
                        if (userInfo.Name == group.Name)
                        {
                            WfLog.Trace("User {0} is not an administrator, so they cannot grant administrator rights to the group {1} they are a member of.", principalName, userInfo.Name);
                            Exception ex = WER.NewMiteNixException(WFErr.AccessIsDenied_ManageAdminRightsGroup, principalName);
                            WfLog.HandleException(ex);
                            throw ex;
                        }
                    }
                }

                // A group change clears the whole permission cache, while a user change clears
                // only the entry keyed by the SID's string form.
                dbHelper.SetUserEORights(userInfo);
                if (userInfo.IsGroup())
                {
                    PermissionChecker.ClearCache();
                }
                else
                {
                    PermissionChecker.ClearCache(sid.ToString());
                }

                if (existingUser == null)
                {
                    WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeAdded, userInfo.Name, principalName));
                }
                else
                {
                    // isLogged records whether a specific message was written. When none was, as
                    // for admin saved as admin or an unchanged ManageUsers right, a general
                    // security-changed entry is logged instead.
                    bool isLogged = false;
                    // Revoking admin while keeping ManageUsers logs two entries: the admin revoke
                    // and a ManageUsers grant.
                    if (existingUser.IsAdmin() && !userInfo.IsAdmin())
                    {
                        WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeAdminRevoke, userInfo.Name, principalName));
                        if (userInfo.HasPermission(WorkflowServerPermissionTypes.ManageUsers))
                        {
                            WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeManageTrusteeGrant, userInfo.Name, principalName));
                        }
                        isLogged = true;
                    }
                    else if (!existingUser.IsAdmin() && userInfo.IsAdmin())
                    {
                        WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeAdminGrant, userInfo.Name, principalName));
                        isLogged = true;
                    }
                    else if (!existingUser.IsAdmin() && !userInfo.IsAdmin())
                    {
                        if (existingUser.HasPermission(WorkflowServerPermissionTypes.ManageUsers) && !userInfo.HasPermission(WorkflowServerPermissionTypes.ManageUsers))
                        {
                            WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeManageTrusteeRevoke, userInfo.Name, principalName));
                            isLogged = true;
                        }
                        else if (!existingUser.HasPermission(WorkflowServerPermissionTypes.ManageUsers) && userInfo.HasPermission(WorkflowServerPermissionTypes.ManageUsers))
                        {
                            WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeManageTrusteeGrant, userInfo.Name, principalName));
                            isLogged = true;
                        }
                    }
                    if (!isLogged)
                    {
                        WfLog.Log(string.Format(CommonWorkflowStrings.TrusteeSecurityChanged, userInfo.Name, principalName));
                    }
                }
                return WcfOperationResult.DefaultSuccess;
            }
        }

        /// <summary>
        /// Opens its own UserDbHelper and returns true at the first admin group the principal
        /// belongs to. A principal with no groups gets false.
        /// </summary>
        private bool IsExecutorAdminThroughGroup(IPrincipal userPrincipal)
        {
            using (UserDbHelper dbHelper = new UserDbHelper())
            {
                List<WorkflowUserInformation> groups = dbHelper.GetAllGroupsUserIsIn(userPrincipal);
                foreach (WorkflowUserInformation group in groups)
                {
                    if (group.IsAdmin())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Lists the principal's groups through a separate UserDbHelper, which is disposed once the
        /// list is returned.
        /// </summary>
        private List<WorkflowUserInformation> GetGroupsUserIsIn(IPrincipal userPrincipal)
        {
            using (UserDbHelper dbHelper = new UserDbHelper())
            {
                return dbHelper.GetAllGroupsUserIsIn(userPrincipal);
            }
        }
    }
}
