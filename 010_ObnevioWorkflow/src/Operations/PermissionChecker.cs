/*
 * Maps an action to the permission bits it needs and compares them with the bits a principal
 * holds. The Check methods throw UnauthorizedAccessException, and the Is methods return a bool. A
 * principal's bits are computed once per SID, or per name when no SID is resolved, and cached for
 * the whole process, so changes to server_security take effect only after ClearCache. View checks
 * apply to the caller and also to the user named by the request's DelegatedUser parameter, when it
 * names one.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Principal;
using System.Threading;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Operations
{
    /// <summary>
    /// Decides what the caller of an operation may do on the workflow server. The account the
    /// server runs under, and the machine's administrators, have total control; every other
    /// trustee holds the rights that the server's security grants it and the groups it is in.
    /// </summary>
    internal static class PermissionChecker
    {
        /// <summary>
        /// Shared by all threads; entries stay until ClearCache removes them.
        /// </summary>
        private static readonly ConcurrentDictionary<string, WorkflowServerPermissionTypes> cache = new ConcurrentDictionary<string, WorkflowServerPermissionTypes>();

        public static void CheckPermission(WorkflowServerActionTypes action)
        {
            CheckPermission(action, 0);
        }

        public static void CheckPermission(WorkflowServerActionTypes action, int workflowId)
        {
            if (!IsAuthorized(action, workflowId, Thread.CurrentPrincipal))
            {
                // The message names the caller, empty when there is no identity, and the action
                // refused.
                throw new UnauthorizedAccessException(string.Format("'{0}' may not do '{1}' on the workflow server.", NameOf(Thread.CurrentPrincipal), action));
            }
        }

        public static void CheckPermissionToEditWorkflow(int workflowId)
        {
            CheckPermission(WorkflowServerActionTypes.ManageItems, workflowId);
        }

        public static void CheckPermissionToViewWorkflow(int workflowId, WcfOperationContext context)
        {
            if (!IsAuthorizedToViewWorkflow(workflowId, context))
            {
                throw new UnauthorizedAccessException(string.Format("'{0}' may not view workflow {1}.", NameOf(Thread.CurrentPrincipal), workflowId));
            }
        }

        public static bool IsAuthorized(WorkflowServerActionTypes action)
        {
            return IsAuthorized(action, null, Thread.CurrentPrincipal);
        }

        public static bool IsAuthorized(WorkflowServerActionTypes action, int? workflowId, IPrincipal principal)
        {
            WorkflowServerPermissionTypes needed = RequiredPermission(action);
            // Every needed bit must be held. Example: an action with ViewHistory and ManageItems
            // needs both bits, so holding ManageItems alone fails. An action that maps to no bit
            // needs None and always passes.
            return (GetPermissions(principal) & needed) == needed;
        }

        public static bool IsAuthorizedToEditWorkflow(int workflowId)
        {
            return IsAuthorized(WorkflowServerActionTypes.ManageItems, workflowId, Thread.CurrentPrincipal);
        }

        public static bool IsAuthorizedToViewWorkflow(int workflowId, WcfOperationContext context)
        {
            return IsAuthorizedToViewWorkflow(workflowId, Thread.CurrentPrincipal, GetPrincipalFromOperationContext(context));
        }

        public static bool IsAuthorizedToViewWorkflow(int workflowId, ItemData data)
        {
            return IsAuthorizedToViewWorkflow(workflowId, Thread.CurrentPrincipal, GetPrincipalFromItemData(data));
        }

        /// <summary>
        /// The caller, and the user it acts for when there is one, must both be allowed to view
        /// the workflow's history.
        /// </summary>
        public static bool IsAuthorizedToViewWorkflow(int workflowId, IPrincipal current, IPrincipal delegated)
        {
            // Short-circuits, so the delegated principal is checked only when the caller passes.
            return IsAuthorized(WorkflowServerActionTypes.ViewHistory, workflowId, current)
                && (delegated == null || IsAuthorized(WorkflowServerActionTypes.ViewHistory, workflowId, delegated));
        }

        /// <summary>Whether the caller may see the external object (trustee directory, data source) with this id.</summary>
        public static bool IsAuthorizedEO(int externalObjectId, IPrincipal principal)
        {
            return IsAuthorized(WorkflowServerActionTypes.AccessServerData, null, principal ?? Thread.CurrentPrincipal);
        }

        public static bool IsPermissionGranted(WorkflowServerPermissionTypes permission)
        {
            // The same all-bits rule, applied to a permission given directly rather than one
            // derived from an action.
            return (GetPermissions(Thread.CurrentPrincipal) & permission) == permission;
        }

        /// <summary>The user a download is requested for, when the request names one.</summary>
        public static IPrincipal GetPrincipalFromItemData(ItemData data)
        {
            // A null data, or an absent or empty DelegatedUser, gives null, which means there is
            // no second principal to check.
            return DelegatedPrincipal(data == null ? null : data.GetParameter<string>("DelegatedUser"));
        }

        /// <summary>The user an operation is run for, when the command names one.</summary>
        public static IPrincipal GetPrincipalFromOperationContext(WcfOperationContext context)
        {
            return DelegatedPrincipal(context == null ? null : context.Parameters.GetParameter<string>("DelegatedUser"));
        }

        public static void ClearCache()
        {
            // Call this after changing trustees so the next check rereads the database.
            cache.Clear();
        }

        public static void ClearCache(string sid)
        {
            WorkflowServerPermissionTypes ignored;
            // The key must be the SID string KeyOf builds; an entry cached under a name is not
            // removed by a SID.
            cache.TryRemove(sid, out ignored);
        }

        private static IPrincipal DelegatedPrincipal(string userName)
        {
            // A GenericIdentity with a non-empty name counts as authenticated, so lookup proceeds.
            // With no roles, every IsInRole test on it is false, so it gets no group or
            // Administrators rights.
            return string.IsNullOrEmpty(userName) ? null : new GenericPrincipal(new GenericIdentity(userName), new string[0]);
        }

        private static WorkflowServerPermissionTypes RequiredPermission(WorkflowServerActionTypes action)
        {
            WorkflowServerPermissionTypes needed = WorkflowServerPermissionTypes.None;
            // Each test maps a group of action bits to one permission bit, and an action with
            // several bits collects several. Example: AccessServerData needs UseClient, and Server
            // needs ManageServer.
            if ((action & (WorkflowServerActionTypes.UseClient | WorkflowServerActionTypes.AccessServerData | WorkflowServerActionTypes.GetPropertiesOperations)) != 0)
                needed |= WorkflowServerPermissionTypes.UseClient;
            if ((action & (WorkflowServerActionTypes.ViewHistory | WorkflowServerActionTypes.SearchInstances)) != 0)
                needed |= WorkflowServerPermissionTypes.ViewHistory;
            if ((action & (WorkflowServerActionTypes.ManageItems | WorkflowServerActionTypes.PublishAttachment | WorkflowServerActionTypes.ModifyingOperations)) != 0)
                needed |= WorkflowServerPermissionTypes.ManageItems;
            if ((action & (WorkflowServerActionTypes.ManageUser | WorkflowServerActionTypes.ModifyWorkflowUser | WorkflowServerActionTypes.SecurityView)) != 0)
                needed |= WorkflowServerPermissionTypes.ManageUsers;
            if ((action & WorkflowServerActionTypes.Server) != 0)
                needed |= WorkflowServerPermissionTypes.ManageServer;
            return needed;
        }

        private static WorkflowServerPermissionTypes GetPermissions(IPrincipal principal)
        {
            // Missing or unauthenticated principals get None and are not cached.
            if (principal == null || principal.Identity == null || !principal.Identity.IsAuthenticated)
            {
                return WorkflowServerPermissionTypes.None;
            }
            string key = KeyOf(principal);
            // The first result for a key serves every later principal with that key. Under
            // concurrent first calls, GetOrAdd may run ReadPermissions more than once, but only
            // one result is kept.
            return cache.GetOrAdd(key, k => ReadPermissions(principal, k));
        }

        private static WorkflowServerPermissionTypes ReadPermissions(IPrincipal principal, string key)
        {
            WindowsIdentity server = WindowsIdentity.GetCurrent();
            // The account the server process runs under, and members of BUILTIN\Administrators,
            // get Administrator without touching the database.
            if (string.Equals(principal.Identity.Name, server.Name, StringComparison.OrdinalIgnoreCase)
                || principal.IsInRole(@"BUILTIN\Administrators"))
            {
                return WorkflowServerPermissionTypes.Administrator;
            }
            using (var helper = new UserDbHelper())
            {
                WorkflowServerPermissionTypes permissions = WorkflowServerPermissionTypes.None;
                SecurityIdentifier sid = IdentityHelper.UserSid(principal.Identity);
                // Without a resolved SID there is no user row, but the groups below can still
                // grant rights.
                if (sid != null)
                {
                    WorkflowUserInformation user = helper.GetUser(sid);
                    if (user != null)
                    {
                        // Rights are the union of the user's row and all its groups' rows; no row
                        // takes a right away.
                        permissions |= user.Permission.Permissions;
                    }
                }
                foreach (WorkflowUserInformation group in helper.GetAllGroupsUserIsIn(principal))
                {
                    permissions |= group.Permission.Permissions;
                }
                return permissions;
            }
        }

        private static string KeyOf(IPrincipal principal)
        {
            SecurityIdentifier sid = IdentityHelper.UserSid(principal.Identity);
            // Falls back to the identity name, so principals without a SID share a cache entry by
            // name.
            return sid != null ? sid.Value : principal.Identity.Name;
        }

        private static string NameOf(IPrincipal principal)
        {
            return principal == null || principal.Identity == null ? string.Empty : principal.Identity.Name;
        }
    }
}
