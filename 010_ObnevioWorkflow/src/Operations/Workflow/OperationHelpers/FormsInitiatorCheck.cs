/*
 * Handles workflow starts sent by a forms server. Run lets the start through when a workflow
 * editor made it and forms-specific parameters are present. Otherwise, for the forms pseudo-user
 * with no SID, it checks the originating machine against the authorized forms machines, marks the
 * initiator as authorized in the shared SecurityContext, and fills in a default rule name.
 * Initialize must run first to load the context and initiator.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Obnevio.Connection;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    internal class FormsInitiatorCheck : IStartWorkflowOperation
    {
        private const String s_FormsPseudoUser = "FormsRouting";

        private const String s_StartedFromformsRuleName = "Started from Obnevio Forms";

        public StartWorkflowDirectlyContext Context { get; set; }

        internal Initiator Initiator { get; set; }

        public FormsInitiatorCheck()
        {}

        #region Public Methods

        public void Initialize(StartWorkflowDirectlyContext context)
        {
            this.Context = context;
            this.Initiator = context.LoadInitiator();
        }

        public void Run()
        {
            bool shouldTrustWorkflowEditors = DetectOtherFormsIndicators();
            // Editor trust applies only when a forms instance or submission id is among the
            // parameters; an editor without them falls through to the checks below.
            if (shouldTrustWorkflowEditors && Context.SecurityContext.IsWorkflowEditor)
            {
                //the editor authenticated this start, thus we don't require the machine credentials
                return;
            }

            //null check is in here to cover RequiresAuthenticatedUser for forms submission requests
            if (Initiator != null && String.IsNullOrEmpty(Initiator.SID) && String.Equals(Initiator.Name, s_FormsPseudoUser))
            {
                //Querying whether forms machine is authorized to start workflow
                String machineCreatingProcess = Context.LoadOriginMachine();
                // An unauthorized or unknown machine stops the start with its name in the message.
                Boolean machineIsAuthorized = Context.LoadAuthorizedFormsMachines().MatchesFilter(machineCreatingProcess);
                if (!machineIsAuthorized)
                {
                    throw WER.NewInvalidOperationException(WFErr.NotAnAuthorizedFormsMachine, machineCreatingProcess);
                }

                // Once this has a value, InitiatorCheck skips its initiator replacement.
                Context.SecurityContext.InitiatorIsAuthorizedToStartWorkflow = true;

                // Only an empty or default rule name is replaced, e.g. machine "FORMS01" gives the
                // default text followed by " on FORMS01"; an empty machine name keeps the plain
                // default.
                if (String.IsNullOrEmpty(Context.CreationDetails.RuleName) ||
                    String.Equals(Context.CreationDetails.RuleName, s_StartedFromformsRuleName, StringComparison.OrdinalIgnoreCase))
                {
                    if(!String.IsNullOrEmpty(machineCreatingProcess))
                    {
                        Context.CreationDetails.RuleName = String.Format("Started from Obnevio Forms on {0}", machineCreatingProcess);
                    }
                    else
                    {
                        Context.CreationDetails.RuleName = s_StartedFromformsRuleName;
                    }
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Either parameter key marks the request as coming from forms.
        /// </summary>
        private Boolean DetectOtherFormsIndicators()
        {
            return Context.CreationDetails.Parameters.ContainsKey("FormsBPInstanceID") || Context.CreationDetails.Parameters.ContainsKey("FormsSubmissionID");
        }

        #endregion Private Methods
    }
}
