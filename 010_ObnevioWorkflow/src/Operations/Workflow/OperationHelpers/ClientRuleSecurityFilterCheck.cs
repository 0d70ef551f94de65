/*
 * Checks whether the initiator may start a business process under the security policy embedded in
 * its client starting rule document. Initialize loads that document and parses its
 * SecurityPolicyDocument XML, so it must run before Run. Run resolves the initiator from the
 * creation parameters, rejects an empty SID, and evaluates Start access over a connection opened
 * from the business process profile, with group lookups going through SecurityGroupProvider.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.BusinessProcess.Security;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.ServiceManagement;
using WfLog = Obnevio.Workflow.WfLog;
using SecurityPolicyAccessType = Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyAccessType;
using SecurityPolicyToken = Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyToken;
using SecurityPolicyEvaluator = Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyEvaluator;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    internal class ClientRuleSecurityFilterCheck : IStartWorkflowOperation
    {
        #region Public Fields

        internal StartWorkflowDirectlyContext CreationContext { get; set; }
        internal ClientStartingRuleDocument StartingRuleDocument { get; set; }
        public SecurityPolicyDocument SecurityPolicy { get; set; }

        #endregion Public Fields

        public void Initialize(StartWorkflowDirectlyContext context)
        {
            this.CreationContext = context;
            this.StartingRuleDocument = context.LoadBPInstructionsDocument();

            this.SecurityPolicy = new SecurityPolicyDocument();
            // The starting rule document carries the policy as XML text, which is parsed here into
            // the policy object.
            this.SecurityPolicy.LoadXml(this.StartingRuleDocument.SecurityPolicyDocument);
        }

        public void Run()
        {
            Dictionary<String, Object> writeBackParameters = new Dictionary<String, Object>();
            Initiator initiatorWriteBack = WorkflowParameters.SetInitiator(CreationContext.CreationDetails.Parameters, writeBackParameters);

            // Rejected before any connection is opened, since evaluation needs a SID to look up.
            if (String.IsNullOrEmpty(initiatorWriteBack.SID))
            {
                throw WER.NewAccessDeniedException(initiatorWriteBack.Name, 213, WER.NewArgumentNullException("Initiator SID must be specified to start this business process."));
            }

            using (var connection = LFConnection.OpenConnection(CreationContext.LoadBPConnectionProfile().ToConnectionInfo()))
            {
                ISecurityGroupProvider securityGroupProvider = new SecurityGroupProvider(connection);
                SecurityPolicyEvaluator evaluator = new SecurityPolicyEvaluator(this.SecurityPolicy, securityGroupProvider);
                // Denial carries the workflow name in the exception Data.
                if (!evaluator.IsAuthorized(initiatorWriteBack.SID, SecurityPolicyAccessType.Start))
                {
                    Exception ex = WER.NewAccessDeniedException(initiatorWriteBack.Name, 742);
                    ex.Data[WcfConstants.Workflow] = CreationContext.CreationDetails.WorkflowName;
                    throw ex;
                }
            }
        }
    }

    /// <summary>
    /// Passes each lookup straight to the repository with no caching; the isGroup argument is
    /// ignored.
    /// </summary>
    internal class SecurityGroupProvider : ISecurityGroupProvider
    {
        public SecurityGroupProvider(LFConnection connection)
        {
            Connection = connection;
        }

        private LFConnection Connection { get; set; }

        public String[] GetAllGroupIdentifiers(String securityIdentifier, Boolean isGroup)
        {
            return Connection.Repository.GetAllGroupIdentifiers(securityIdentifier);
        }
    }
}
