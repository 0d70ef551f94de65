/*
 * Holds per-start security flags shared by the start operations;
 * InitiatorIsAuthorizedToStartWorkflow stays null until a check decides, and FormsInitiatorCheck
 * setting it makes InitiatorCheck skip.
 */
using System;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    /// <summary>
    /// Placeholder for data collected and used by StartWorkflowDirectly
    /// </summary>
    internal class StartWorkflowAuthorizationContext
    {
        public Boolean IsWorkflowEditor { get; set; }
        public Boolean IsWorkflowViewer { get; set; }
        public Boolean CanBypassRuleChecks { get; set; }
        public String RemoteEndpointAddressRaw { get; set; }
        public Boolean? InitiatorIsAuthorizedToStartWorkflow { get; set; }
    }
}
