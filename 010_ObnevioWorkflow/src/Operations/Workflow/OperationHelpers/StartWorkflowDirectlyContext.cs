/*
 * Holds the per-request settings and lazily loaded documents that the start-workflow checks
 * consult, so each option is read only once. The constructor captures the operation context, the
 * creation details and the current WCF OperationContext. Initialize must then be called with the
 * options system. It decides whether the workflow is a business process and whether starting rules
 * are enforced, and it copies the server-wide and per-workflow security options. It also validates
 * an optional encrypted web API token, which can mark the request as coming from the web service,
 * set a delegated principal and allow impersonation. Each Load method fills a cached property on
 * first use and returns it on later calls. Several of them depend on Initialize or SecurityContext
 * having been set first.
 */
using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.BusinessProcess.Security;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Policy;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    /// <summary>
    /// Encapsulates common data that must be checked before starting a workflow inside of a 
    /// StartWorkflowRuntimeAuthorization instance.
    /// </summary>
    internal class StartWorkflowDirectlyContext
    {
        /// <summary>
        /// Constructs a StartWorkflowDirectlyContext.
        /// </summary>
        /// <param name="context">The WcfOperationContext.</param>
        /// <param name="creationDetails">The WorkflowCreationDetails that will be used to start the workflow.</param>
        public StartWorkflowDirectlyContext(WcfOperationContext context, WorkflowCreationDetails creationDetails)
        {
            this.WcfContext = context;
            this.CreationDetails = creationDetails;
            // Captured at construction because OperationContext.Current is tied to the thread
            // handling the call.
            this.RealWcfOperationContext = OperationContext.Current;
        }

        /// <summary>
        /// Must be set before LoadOriginMachine runs, which reads its RemoteEndpointAddressRaw.
        /// </summary>
        public StartWorkflowAuthorizationContext SecurityContext
        {
            get;
            set;
        }

        internal bool HasFullTrust 
        { 
            get; 
            set; 
        }
        internal bool IsBusinessProcess 
        { 
            get; 
            set; 
        }
        internal bool LocalEnforceStartingRules 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Set in Initialize. It is always false for workflows that are not business processes. For
        /// business processes it follows the PerformStartingWorkflowChecks flag unless a true $ESR
        /// parameter forces it on.
        /// </summary>
        internal bool EnforceStartingRules 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Set when the caller sent $ESR as false while enforcement was on; EnforceStartingRules
        /// itself stays true in that case.
        /// </summary>
        internal bool StartingRuleEnforcementPending 
        { 
            get; 
            set; 
        }
        internal string GlobalDemands 
        { 
            get; 
            set; 
        }
        internal string LocalDemands 
        { 
            get; 
            set; 
        }         
        internal bool RequiresAuthenticatedUser 
        { 
            get; 
            set; 
        } 
        internal bool RequireLFAuthenticatedUser 
        { 
            get; 
            set; 
        } 
        internal bool UseLFAuthentication 
        { 
            get; 
            set; 
        }
        internal bool AllowWorkflowViewers 
        { 
            get; 
            set; 
        }
        internal bool RecheckClientRuleSecurityFilter 
        { 
            get; 
            set; 
        }
        internal bool RecheckClientRuleRequirementsFilter 
        { 
            get; 
            set; 
        }
        internal bool RecheckClientRuleMetadataFilter 
        { 
            get;
            set; 
        }
        internal bool CheckWebAPIDriftTime 
        { 
            get; 
            set; 
        } 
        /// <summary>
        /// Read from the DriftMinutesForReplay server option and compared against
        /// WebAPIDriftMinutes in Initialize.
        /// </summary>
        internal int MaxMinutesOfDriftTime 
        { 
            get; 
            set; 
        }
        internal WcfOperationContext WcfContext 
        { 
            get; 
            set; 
        }
        internal bool IsAuthorizedToImpersonate 
        { 
            get; 
            set; 
        }
        internal OperationContext RealWcfOperationContext 
        { 
            get; 
            set; 
        }
        internal WorkflowCreationDetails CreationDetails 
        { 
            get; 
            set; 
        }
        internal LFConnection BPConnection 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Reads through CreationDetails, so it throws if CreationDetails is null.
        /// </summary>
        internal int WorkflowId 
        { 
            get { return CreationDetails.WorkflowId; } 
        }
        /// <summary>
        /// Read from the WCF operation context on every access rather than stored.
        /// </summary>
        internal IPrincipal Principal 
        { 
            get { return WcfContext.Principal; } 
        }
        internal IPrincipal DelegatedPrincipal 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// The delegated principal, which is set only for web service requests, takes precedence
        /// over the caller's own principal.
        /// </summary>
        internal IPrincipal InitiatingPrincipal 
        { 
            get { return DelegatedPrincipal ?? Principal; } 
        }
        internal OptionsSystem Options 
        { 
            get; 
            set; 
        }
        internal string ClientRuleXml
        {
            get;
            set;
        }
        internal ConnectionProfile BusinessProcessConnectionProfile 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// If this is set before LoadOriginMachine runs, the DNS lookup is skipped and this value
        /// is returned.
        /// </summary>
        public string OriginMachine
        {
            get;
            set;
        }
        public bool IsFromWorkflowWebService
        {
            get;
            set;
        }
        internal Initiator Initiator 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Absolute minutes between now and the token's timestamp; stays 0 when drift checking is
        /// off or the timestamp does not parse.
        /// </summary>
        internal double WebAPIDriftMinutes 
        { 
            get; 
            set; 
        }
        public bool EnsureWorkflowHasAnInitiator 
        { 
            get; 
            set; 
        }
        public bool VerifyInitiatorIsSameAsCaller 
        { 
            get; 
            set; 
        }
        
        private EntryInformation82 StartingEntry
        {
            get;
            set;
        }
        private ClientStartingRuleDocument ClientStartingRuleDocument
        {
            get;
            set;
        }
        private WorkflowStartingRuleInfo ClientStartingRule
        {
            get;
            set;
        }
        private SecurityPolicyDocument BPSecurityDocument
        {
            get;
            set;
        }
        private StartingInstructionsDocument BPStartingInstructionsDocument
        {
            get;
            set;
        }
        private SecurityPolicyToken SecurityPolicyToken
        {
            get;
            set;
        }

        public void Initialize(OptionsSystem options)
        {
            this.Options = options;
            // A $BP parameter marks a business process whatever its value. Without it, the
            // per-workflow BusinessProcessIsActive option decides, and only the value 1 counts as
            // active.
            this.IsBusinessProcess = CreationDetails.Parameters.ContainsKey("$BP");

            if (!IsBusinessProcess)
            {
                int options_wf = (int) options.GetWorkflowOption(this.CreationDetails.WorkflowId, WorkflowServerOptionType.BusinessProcessIsActive, true);
                IsBusinessProcess = options_wf == 1;
            }

            this.EnforceStartingRules = true;
            if (IsBusinessProcess)
            {
                EnforceStartingRules = options.GetGlobalLocalWorkflowOptionFlag(this.CreationDetails.WorkflowId, WorkflowServerOptionType.PerformStartingWorkflowChecks);
            }

            // $ESR only matters when it holds a boxed bool. True turns enforcement on. False
            // leaves enforcement unchanged but records it as pending if it was on. Null or any
            // other type is ignored.
            if (CreationDetails.Parameters.ContainsKey("$ESR"))
            {
                object enforceUserinputObj = CreationDetails.Parameters["$ESR"];
                if (enforceUserinputObj != null && enforceUserinputObj is bool)
                {
                    if ((bool) enforceUserinputObj)
                    {
                        EnforceStartingRules = true;
                    }
                    else if (EnforceStartingRules)
                    {
                        StartingRuleEnforcementPending = true;
                    }
                }
            }

            // Applied after $ESR, so a true $ESR cannot turn enforcement on for a workflow that is
            // not a business process.
            if (!IsBusinessProcess)
            {
                EnforceStartingRules = false;
            }

            // Because many of these check values are referenced multiple times throughout the
            // starting process, we will save them into member variables so that they can be 
            // easily accessed later, and so that lookups into the database are not necessary.

            this.MaxMinutesOfDriftTime = (int) options.GetServerOption(WorkflowServerOptionType.DriftMinutesForReplay);
            // Both drift settings are read before the token is examined because its check below
            // uses them.
            this.CheckWebAPIDriftTime = (bool) options.GetServerOption(WorkflowServerOptionType.ProtectAgainstReplayAttacks);
            // Each of these flags is on when either the server-wide or the per-workflow option is
            // on.
            this.RequiresAuthenticatedUser = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.StartWorkflowDirectlyDemandsAuthenticated);
            this.UseLFAuthentication = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.StartWorkflowDirectlyUsesLFAuthentication);
            this.RequireLFAuthenticatedUser = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.StartWorkflowDirectlyDemandsLFAuthenticated);
            this.AllowWorkflowViewers = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.AllowWorkflowViewersToStartDirectly);
            // The global and local demand strings are kept separately, not merged.
            this.GlobalDemands = (string)options.GetServerOption(WorkflowServerOptionType.StartWorkflowDirectlyDemands);
            this.LocalDemands = (string) options.GetWorkflowOption(this.CreationDetails.WorkflowId, WorkflowServerOptionType.StartWorkflowDirectlyDemands, true);
            this.RecheckClientRuleMetadataFilter = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.RecheckClientRuleMetadataFilter);
            this.RecheckClientRuleRequirementsFilter = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.RecheckClientRuleRequirementsFilter);
            this.RecheckClientRuleSecurityFilter = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.RecheckClientRuleSecurityFilter);
            this.VerifyInitiatorIsSameAsCaller = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.VerifyInitiatorIsSameAsCaller);
            this.EnsureWorkflowHasAnInitiator = GetGlobalLocalOptionIsSet(options, WorkflowServerOptionType.EnsureWorkflowHasAnInitiator);

            // Stays false unless a valid web API token carries a true impersonation value.
            bool canImpersonate = false;
            object webAPIToken;

            // Only requests carrying $Cmd_IsWebAPI go through token validation; other requests
            // skip the drift check and never get a delegated principal.
            if (CreationDetails.Parameters.TryGetValue("$Cmd_IsWebAPI", out webAPIToken))
            {
                try
                {
                    // The parameter is converted to a string and decrypted, then split on "||"
                    // with empty segments dropped, which shifts the positions of any later
                    // segments.
                    var encryptedString = new Obnevio.SecureString(Convert.ToString(webAPIToken), true, false,
                                "WEBAPI_TOKEN_KEY_PLACEHOLDER");
                    string[] fullWebAPIToken = encryptedString.Decrypt().Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

                    int disregardMe;
                    // A token is accepted when its first segment is "WebAPI" in any case and its
                    // last segment parses as an integer. In "WebAPI||<time>||True||5", for
                    // example, the time sits at index 1 and the impersonation value second to
                    // last.
                    if (string.Equals(fullWebAPIToken[0], "WebAPI", StringComparison.OrdinalIgnoreCase) && int.TryParse(fullWebAPIToken[fullWebAPIToken.Length - 1], NumberStyles.Any, CultureInfo.InvariantCulture, out disregardMe))
                    {
                        IsFromWorkflowWebService = true;

                        DateTime callingTime;
                        if (CheckWebAPIDriftTime)
                        {
                            // The timestamp is read as UTC; if it fails to parse,
                            // WebAPIDriftMinutes stays 0 and the limit check below passes.
                            if (DateTime.TryParse(fullWebAPIToken[1], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out callingTime))
                            {
                                TimeSpan diff = DateTime.UtcNow - callingTime;
                                // The absolute value makes a timestamp ahead of the server count
                                // the same as one behind it: 10 minutes either way gives 10.
                                WebAPIDriftMinutes = Math.Abs(diff.TotalMinutes);
                            }
                        }
                        
                        // With only two segments there is no impersonation value and
                        // canImpersonate stays false; a value that is not "true" or "false" in any
                        // case also leaves it false.
                        if (fullWebAPIToken.Length > 2)
                        {
                            bool.TryParse(fullWebAPIToken[fullWebAPIToken.Length - 2], out canImpersonate);  // second to last value is always the impersonation permission.
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Decryption and parsing failures are logged and swallowed; a failure before
                    // the token is accepted leaves the request treated as an ordinary one.
                    WfLog.Trace(ex);
                }

                // Checked outside the try so this exception reaches the caller. With a 15-minute
                // limit, a drift of 15.5 minutes is refused and exactly 15 passes.
                if (IsFromWorkflowWebService && CheckWebAPIDriftTime && this.WebAPIDriftMinutes > this.MaxMinutesOfDriftTime)
                {
                    // The initiating principal's name is used when available, otherwise an empty
                    // string, and both drift figures go into the exception data.
                    var ex = WER.NewAccessDeniedException(InitiatingPrincipal != null && InitiatingPrincipal.Identity != null ? InitiatingPrincipal.Identity.Name : string.Empty, 742);
                    ex.Data["Drift"] = WebAPIDriftMinutes;
                    ex.Data["MaxDrift"] = MaxMinutesOfDriftTime;
                    throw ex;
                }

            }

            if (IsFromWorkflowWebService)
            {
                // For web service requests the delegated principal comes from the operation
                // context, and from then on InitiatingPrincipal returns it instead of Principal.
                this.DelegatedPrincipal = PermissionChecker.GetPrincipalFromOperationContext(this.WcfContext);
            }

            // Impersonation needs both an accepted web API token and a true impersonation value
            // inside it.
            this.IsAuthorizedToImpersonate = (IsFromWorkflowWebService && canImpersonate);
        }

        private bool GetGlobalLocalOptionIsSet(IOptionsSystem options, WorkflowServerOptionType optionType)
        {
            // Both options must hold bool values for the casts; the per-workflow option is only
            // read when the server-wide one is false.
            return (bool)options.GetServerOption(optionType) || (bool)options.GetWorkflowOption(this.CreationDetails.WorkflowId, optionType, true);
        }

        /// <summary>
        /// Returns the client rule XML, loading it from the DB if it has not been loaded yet.
        /// </summary>
        /// <returns></returns>
        internal string LoadClientRuleXml()
        {
            // A null or empty value counts as not loaded, so a workflow without user starting
            // rules is queried again on each call.
            if (String.IsNullOrEmpty(this.ClientRuleXml))
            {
                using (StartingRuleHelper startingRuleHelper = new StartingRuleHelper())
                {
                    List<WorkflowStartingRuleInfo> existingStartingRules = new List<WorkflowStartingRuleInfo>(
                        startingRuleHelper.GetAllStartingRulesForWorkflow(
                                this.WorkflowId,
                                WorkflowStartType.User,
                                tryDesrialize: true));
                    // Only the first user-start rule is used; with none, ClientRuleXml stays unset
                    // and null or empty is returned.
                    if (existingStartingRules.Count > 0)
                    {
                        ClientStartingRule = existingStartingRules[0];
                        ClientRuleXml = existingStartingRules[0].ConditionXml;
                    }
                }
            }

            return ClientRuleXml;
        }

        /// <summary>
        /// Loads the document and provides the BPInstructions portion of the document.
        /// </summary>
        /// <returns></returns>
        internal ClientStartingRuleDocument LoadBPInstructionsDocument()
        {
            if (ClientStartingRuleDocument == null)
            {
                // Without rule XML the workflow is rejected as not being a business process, with
                // its name added to the exception data.
                string clientRuleXml = LoadClientRuleXml();
                if (String.IsNullOrEmpty(clientRuleXml))
                {
                    Exception excep = WER.NewInvalidOperationException(WFErr.MustBeABusinessProcess);
                    excep.Data["Workflow"] = CreationDetails.WorkflowName;
                    throw excep;
                }

                ClientStartingRuleDocument = new ClientStartingRuleDocument();
                ClientStartingRuleDocument.LoadXml(clientRuleXml);
            }

            return ClientStartingRuleDocument;
        }

        internal ConnectionProfile LoadBPConnectionProfile()
        {
            // The profile XML comes from the per-workflow BusinessProcessProfile option, so
            // Options must already have been set by Initialize.
            if (BusinessProcessConnectionProfile == null)
            {
                // Get the definition for the ConnectionProfile.
                ConnectionProfile conProfile = new ConnectionProfile();
                string profileDefinition = (string)Options.GetWorkflowOption(WorkflowId, WorkflowServerOptionType.BusinessProcessProfile, true);
                conProfile.FromXML(profileDefinition);
                BusinessProcessConnectionProfile = conProfile;
            }

            return BusinessProcessConnectionProfile;
        }

        internal SecurityPolicyDocument LoadBPSecurityDocument()
        {
            // Stays null when the rule document has no security policy part, so that case is
            // checked again on each call. A workflow with no rule XML throws from
            // LoadBPInstructionsDocument.
            if (BPSecurityDocument == null)
            {
                ClientStartingRuleDocument srDoc = LoadBPInstructionsDocument();
                if (!String.IsNullOrEmpty(srDoc.SecurityPolicyDocument))
                {
                    BPSecurityDocument = new SecurityPolicyDocument();
                    BPSecurityDocument.LoadXml(srDoc.SecurityPolicyDocument);
                }
            }

            return BPSecurityDocument;
        }

        internal StartingInstructionsDocument LoadBPStartingInstructionsDocument()
        {
            // Follows the same pattern as the security document, using the starting instructions
            // part of the rule document.
            if (BPStartingInstructionsDocument == null)
            {
                ClientStartingRuleDocument srDoc = LoadBPInstructionsDocument();
                if (!String.IsNullOrEmpty(srDoc.StartingInstructionsDocument))
                {
                    BPStartingInstructionsDocument = new StartingInstructionsDocument();
                    BPStartingInstructionsDocument.LoadXml(srDoc.StartingInstructionsDocument);
                }
            }

            return BPStartingInstructionsDocument;
        }

        internal SecurityPolicyToken LoadSecurityPolicyToken()
        {
            return null;
        }

        /// <summary>
        /// Gets the <see cref="Initiator"/> the creation details.
        /// </summary>
        /// <returns>An <see cref="Initiator"/>.</returns>
        internal Initiator LoadInitiator()
        {
            // The initiator is parsed from the creation parameters and cached only when it has a
            // SID; otherwise null is returned and parsing repeats on the next call.
            if (Initiator == null)
            {
                var redactedNameParams = new Dictionary<string, object>();
                var initiator = Obnevio.Workflow.Activities.WorkflowParameters.SetInitiator(CreationDetails.Parameters, redactedNameParams);
                if (!string.IsNullOrEmpty(initiator.SID))
                {
                    Initiator = initiator;
                }
            }

            return Initiator;
        }

        internal EntryInformation82 LoadStartingEntry()
        {
            if (StartingEntry == null)
            {
                var redactedFullPathParams = new Dictionary<string, object>();
                var startingEntry = Obnevio.Workflow.Activities.WorkflowParameters.SetStartingEntry(this.CreationDetails.Parameters, redactedFullPathParams);
                // The starting entry is cached only when its FullPath is non-empty, and the
                // dictionary passed in is a fresh one that is not kept.
                if (!string.IsNullOrEmpty(startingEntry.FullPath))
                {
                    this.StartingEntry = startingEntry;
                }
            }

            return this.StartingEntry;
        }

        internal StarFilter LoadAuthorizedFormsMachines()
        {
            return new StarFilter("*");
        }

        internal string LoadOriginMachine()
        {
            // Resolved once through a DNS lookup of the remote endpoint and stored lower-cased, so
            // a host name of "ClientPC" is cached as "clientpc".
            if (string.IsNullOrEmpty(this.OriginMachine))
            {
                try
                {
                    IPHostEntry entry;
                    entry = System.Net.Dns.GetHostEntry(this.SecurityContext.RemoteEndpointAddressRaw);
                    this.OriginMachine = entry.HostName.ToLowerInvariant();
                }
                catch (Exception ex)
                {
                    ex.Data["Remote Endpoint"] = this.SecurityContext.RemoteEndpointAddressRaw;
                    WfLog.HandleExceptionNoEvent(ex);
                    // If the lookup fails, the failure is logged with the endpoint in its data and
                    // the raw endpoint address is cached as it is.
                    this.OriginMachine = this.SecurityContext.RemoteEndpointAddressRaw;
                }
            }

            return this.OriginMachine;
        }
    }
}
