/*
 * Enforces the authentication and role requirements for starting a workflow. When the business
 * process requires an authenticated user, the caller's principal must be authenticated. The
 * initiating principal is then demanded against each role in the global demands and, if the local
 * demands differ, against those too. A failed role demand becomes an access-denied exception
 * carrying the role, the demands string and the identity details.
 */
using System;
using System.Security;
using System.Security.Permissions;
using Obnevio.Workflow.ServiceManagement;
using WER = Obnevio.Workflow.WER;
using System.Security.Principal;


namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    internal class StartWorkflowHardSecurityCheck : IStartWorkflowOperation
    {
        #region Internal

        internal StartWorkflowHardSecurityCheck()
        { }

        #endregion Internal

        #region Public Fields

        internal StartWorkflowDirectlyContext CreationContext { get; set; }

        #endregion Public Fields

        public void Initialize(StartWorkflowDirectlyContext context)
        {
            CreationContext = context;
        }

        #region Public Methods

        public void Run()
        {
            Int32 workflowTemplateDefinitionId = CreationContext.WorkflowId;
            string globalDemands = CreationContext.GlobalDemands;
            Boolean requiresAuthenticatedUser = CreationContext.RequiresAuthenticatedUser;

            var principal = CreationContext.Principal;

            //Make sure user is authenticated or not according to the business process
            if (requiresAuthenticatedUser)
            {
                // This test uses CreationContext.Principal, while the role demands below use
                // InitiatingPrincipal.
                if ((principal == null || principal.Identity == null || !principal.Identity.IsAuthenticated))
                {
                    throw WER.NewInvalidOperationException(WFErr.AccessIsDenied, WER.NewInvalidOperationException(WFErr.AuthenticatedUsersAreRequriedToStartWorkflows));
                }
            }

            //Check if caller is authorized to start the business process (are they in the role according to the global demands)
            principal = CreationContext.InitiatingPrincipal;
            DemandRoles(principal, globalDemands, requiresAuthenticatedUser);

            String localDemands = CreationContext.LocalDemands;

            //local demands are not part of the business process document
            if (globalDemands != localDemands)
            {
                DemandRoles(principal, localDemands, requiresAuthenticatedUser);
            }
        }

        #endregion Public Methods

        /// <summary>
        /// Roles are separated by '|' and empty segments are skipped, e.g. "Admins||Starters"
        /// demands Admins and then Starters; the first failure stops the loop.
        /// </summary>
        static void DemandRoles(IPrincipal principal, String value, Boolean authenticated)
        {
            if (!String.IsNullOrEmpty(value))
            {
                foreach (var role in value.Split('|'))
                {
                    if (!String.IsNullOrEmpty(role))
                    {
                        try
                        {
                            // This exception is not a SecurityException, so it leaves without the
                            // role details added below.
                            if ((principal == null || principal.Identity == null) && authenticated)
                            {
                                throw WER.NewInvalidOperationException(WFErr.AccessIsDenied);
                            }

                            var demand = new PrincipalPermission(principal.Identity.Name, role, authenticated);
                            demand.Demand();
                        }
                        catch (SecurityException e)
                        {
                            e.Data[WcfConstants.Role] = role;
                            e.Data[WcfConstants.Authenticated] = authenticated;
                            e.Data[WcfConstants.Demands] = value;
                            if (principal != null && principal.Identity != null)
                            {
                                var identity = principal.Identity;
                                e.Data[WcfConstants.Principal] = identity.Name;
                                e.Data[WcfConstants.AuthenticationType] = identity.AuthenticationType;
                                e.Data[WcfConstants.IsAuthenticated] = identity.IsAuthenticated;
                            }
                            throw WER.NewInvalidOperationException(WFErr.AccessIsDenied, e);
                        }
                    }
                }
            }
        }
    }
}
