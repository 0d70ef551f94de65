/*
 * Replaces the workflow's initiator with the caller's identity when the request names no usable
 * initiator, or names someone other than the caller who is not allowed to impersonate. It does
 * nothing once SecurityContext.InitiatorIsAuthorizedToStartWorkflow has a value, which
 * FormsInitiatorCheck sets for authorized forms machines. A replacement is written to the LfUser,
 * LfUserSID and LfUserEmail parameters and to Context.Initiator.
 */
using System;
using System.Security.Principal;
using Obnevio.Connection;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    internal class InitiatorCheck : IStartWorkflowOperation
    {
        #region Public Fields

        internal Initiator Initiator { get; set; }

        private StartWorkflowDirectlyContext Context { get; set; }

        #endregion Public Fields

        public void Initialize(StartWorkflowDirectlyContext context)
        {
            Initiator = context.LoadInitiator();
            Context = context;
        }

        public void Run()
        {
            if (!Context.SecurityContext.InitiatorIsAuthorizedToStartWorkflow.HasValue)
            {
                Boolean isGroup;
                Initiator initiator = null;                
                // Holds the initiator's name, used only for the trace message.
                String sid = Initiator != null ? Initiator.Name : String.Empty;
                String incomingSID = Initiator != null ? Initiator.SID : String.Empty;

                IPrincipal principal = Context.InitiatingPrincipal;
                // With no initiator SID, the caller's identity becomes the initiator, but only
                // when the context insists on one and a principal exists.
                if (Initiator == null || String.IsNullOrEmpty(Initiator.SID))
                {
                    if (Context.EnsureWorkflowHasAnInitiator)
                    {
                        WfLog.Trace("Operation {0}: Initiator SID not specified for user: {1}.", Context.WcfContext.OperationId, sid);
                        if (principal != null && principal.Identity != null)
                        {
                            var identity = principal.Identity;
                            initiator = new Initiator { Name = identity.Name, SID = IdentityHelper.GetSecurityIdentifierForIdentity(identity, out isGroup) };
                            incomingSID = initiator.SID;
                        }
                    }
                }

                String callerSID = null;
                if (principal != null && principal.Identity != null)
                {
                    callerSID = IdentityHelper.GetSecurityIdentifierForIdentity(principal.Identity, out isGroup);
                    // Also replaces when the SIDs differ (case-insensitive), e.g. incoming "A" and
                    // caller "B" with no impersonation right and verification on; an initiator
                    // already built above is kept.
                    if (initiator == null && !String.Equals(incomingSID, callerSID, StringComparison.OrdinalIgnoreCase) && !Context.IsAuthorizedToImpersonate && Context.VerifyInitiatorIsSameAsCaller)
                    {
                        var identity = principal.Identity;
                        initiator = new Initiator { Name = identity.Name, SID = IdentityHelper.GetSecurityIdentifierForIdentity(identity, out isGroup) };
                    }

                    if (initiator != null)
                    {
                        WfLog.Trace("Operation {0}: Initiator changed to '{1}'.", Context.WcfContext.OperationId, String.Format("{0}//{1}", initiator.Name, initiator.SID));
                        UpdateWorkflowParametersWithRealInitiator(initiator);
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty email is stored as an empty string so the parameter is always present.
        /// </summary>
        private void UpdateWorkflowParametersWithRealInitiator(Initiator newInitiator)
        {
            Context.CreationDetails.Parameters["LfUser"] = newInitiator.Name;
            Context.CreationDetails.Parameters["LfUserSID"] = newInitiator.SID;

            String initiatorEmail = newInitiator.Email;
            if (String.IsNullOrEmpty(initiatorEmail))
            {
                initiatorEmail = String.Empty;
            }
            Context.CreationDetails.Parameters["LfUserEmail"] = initiatorEmail;
            Context.Initiator = newInitiator;
        }
    }
}
