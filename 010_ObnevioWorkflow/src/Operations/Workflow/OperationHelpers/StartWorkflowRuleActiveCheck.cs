using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using System.Collections.Generic;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    /// <summary>
    /// Implementation of logic that checks whether starting rules for a workflow are active.
    /// </summary>
    internal class StartWorkflowRuleActiveCheck : IStartWorkflowOperation
    {
        internal StartWorkflowDirectlyContext CreationContext 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Initializes the context for this operation.
        /// </summary>
        /// <param name="context"></param>
        public void Initialize(StartWorkflowDirectlyContext context)
        {
            CreationContext = context;
        }

        /// <summary>
        /// Checks if the starting rules for the given workflow are inactive and will throw an 
        /// exception if they are.
        /// </summary>
        public void Run()
        {
            // Starting rules are skipped entirely when the context has decided not to enforce
            // them, so none of the lookups below run.
            if (!CreationContext.EnforceStartingRules)
            {
                return;
            }

            bool recheckClientRuleFilters = CreationContext.RecheckClientRuleMetadataFilter ||
                CreationContext.RecheckClientRuleRequirementsFilter ||
                CreationContext.RecheckClientRuleSecurityFilter;

            int workflowId = CreationContext.WorkflowId;
            // The cached option is read as an int with three states: -1 means not yet known, 1
            // means active, 0 means inactive.
            int isClientRuleActive = (int) CreationContext.Options.GetWorkflowOption(workflowId, WorkflowServerOptionType.BusinessProcessIsActive, true);
            
            // On a cache miss the first user starting rule decides the state, and the result is
            // written back so later starts skip the database.
            if (isClientRuleActive == -1)
            {
                using (StartingRuleHelper StartingRuleHelper = new StartingRuleHelper())
                {
                    List<WorkflowStartingRuleInfo> existingStartingRules = new List<WorkflowStartingRuleInfo>(
                        StartingRuleHelper.GetAllStartingRulesForWorkflow(workflowId, WorkflowStartType.User, recheckClientRuleFilters));
                    // With no rules, isClientRuleActive stays -1, so the check below never throws
                    // for that workflow.
                    if (existingStartingRules.Count > 0) // if there are 0, then there are no client starting rules.
                    {
                        isClientRuleActive = existingStartingRules[0].IsActive ? 1 : 0;
                        CreationContext.Options.SetWorkflowOption(workflowId, WorkflowServerOptionType.BusinessProcessIsActive, existingStartingRules[0].IsActive);

                        // Keeping the condition XML here lets LoadClientRuleXml return it without
                        // a second database query.
                        CreationContext.ClientRuleXml = existingStartingRules[0].ConditionXml;
                    }
                }
            }

            // Only an inactive rule blocks the start, and callers whose security context allows
            // bypassing rule checks are exempt.
            if (isClientRuleActive == 0 && !CreationContext.SecurityContext.CanBypassRuleChecks)
            {
                string workflowName = CreationContext.CreationDetails.WorkflowName;
                var excep = WER.NewInvalidOperationException(WFErr.FailedToStartDisabledBusinessProcess, workflowName);
                // The name and id travel in Data so handlers can report which workflow was
                // refused.
                excep.Data["WorkflowName"] = workflowName;
                excep.Data["WorkflowId"] = workflowId;
                throw excep;
            }
        }
    }
}
