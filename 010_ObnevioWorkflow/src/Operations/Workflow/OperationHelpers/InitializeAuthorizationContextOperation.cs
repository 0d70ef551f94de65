/*
 * Builds a StartWorkflowAuthorizationContext for a direct workflow start and stores it on the
 * shared StartWorkflowDirectlyContext. Initialize must run before Run, because Run reads the
 * context, principal and workflow id that Initialize captures. Run first sets editor and viewer
 * flags from permission checks, which also change impersonation and starting-rule enforcement on
 * the shared context. It then records the caller's remote address, and stores the new context only
 * if both steps finish without throwing.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security.Principal;
using WorkflowComponentModel = Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    /// <summary>
    /// Used to initialize the authorization context.
    /// </summary>
    internal class InitializeAuthorizationContextOperation : IStartWorkflowOperation
    {
        internal int WorkflowID { get; set; }
        internal IPrincipal WcfPrincipal { get; set; }
        internal StartWorkflowDirectlyContext Context { get; set; }

        public void Initialize(StartWorkflowDirectlyContext context)
        {
            Context = context;
            WcfPrincipal = Context.InitiatingPrincipal;
            WorkflowID = context.WorkflowId;
        }

        public void Run()
        {
            StartWorkflowAuthorizationContext newSecurityContext = new StartWorkflowAuthorizationContext();

            AuthorizeCaller(newSecurityContext);
            ExtractAddress(newSecurityContext);

            // store the security context
            Context.SecurityContext = newSecurityContext;
        }

        private void AuthorizeCaller(StartWorkflowAuthorizationContext context)
        {
            // The checks go from strongest to weakest. Modifying rights imply viewing rights, so a
            // caller who passes the first check is both editor and viewer. Only a caller who fails
            // it is checked for the properties right.
            if (PermissionChecker.IsAuthorized(WorkflowComponentModel.WorkflowServerActionTypes.ModifyingOperations, WorkflowID, WcfPrincipal))
            {
                context.IsWorkflowEditor = true;
                context.IsWorkflowViewer = true;
            }
            else if (PermissionChecker.IsAuthorized(WorkflowComponentModel.WorkflowServerActionTypes.GetPropertiesOperations, WorkflowID, WcfPrincipal))
            {
                context.IsWorkflowEditor = false;
                context.IsWorkflowViewer = true;
            }
            else
            {
                context.IsWorkflowEditor = false;
                context.IsWorkflowViewer = false;
            }

            // Editors may impersonate. Starting rules are switched off for editors only when the
            // call did not come through the workflow web service.
            if (context.IsWorkflowEditor)
            {
                Context.IsAuthorizedToImpersonate = true;

                if (!Context.IsFromWorkflowWebService && context.IsWorkflowEditor)
                {
                    Context.EnforceStartingRules = false;
                }
            }

            // Example: with AllowWorkflowViewers true, a viewer-only caller gets true. With it
            // false, the same caller gets false. Editors always get true.
            context.CanBypassRuleChecks = (Context.AllowWorkflowViewers && context.IsWorkflowViewer) || context.IsWorkflowEditor;

            // The pending flag is cleared whether or not the caller may bypass, so this decision
            // is made only once per context. Only a caller who may bypass turns enforcement off
            // here.
            if (Context.StartingRuleEnforcementPending)
            {
                Context.StartingRuleEnforcementPending = false;

                if (context.CanBypassRuleChecks)
                    Context.EnforceStartingRules = false;
            }
        }

        private void ExtractAddress(StartWorkflowAuthorizationContext context)
        {
            object messageObject;
            // TryGetValue leaves messageObject null when the property is absent, so the 'as' cast
            // below also yields null in that case.
            Context.RealWcfOperationContext.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out messageObject);

            RemoteEndpointMessageProperty endpointProperty = messageObject as RemoteEndpointMessageProperty;
            if (endpointProperty != null)
            {
                context.RemoteEndpointAddressRaw = endpointProperty.Address;
            }
            else
            {
                // With no remote endpoint, the start fails unless this server option is set. When
                // it is set, RemoteEndpointAddressRaw stays unset.
                object option = Context.Options.GetServerOption(WorkflowComponentModel.WorkflowServerOptionType.ServiceIgnoresActivityAuthentication);
                if (!(bool)option)
                {
                    throw WER.NewInvalidOperationException(WFErr.RemoteEndpointRequired);
                }
            }
        }
    }
}
