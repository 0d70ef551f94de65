/*
 * Saves a workflow starting rule. Initialize reads the rule from the Value parameter and checks
 * that the caller may edit its workflow. Execute stores the rule and, for a scheduled rule,
 * creates its schedule from the rule's condition XML. OnAfterExecute then stamps the server's rule
 * and schedule update times. The permission check runs before base.Initialize, so a refused caller
 * stops there.
 */
using System;
using Obnevio.Project.TaskScheduler;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Workflow
{
    /// <summary>
    /// Adds a starting rule (Value, a <see cref="WorkflowStartingRuleInfo"/> with RuleId 0) to its workflow or changes it;
    /// a schedule rule's schedule is set up at once. The result's value is the rule's id.
    /// </summary>
    internal sealed class SaveStartingRuleOperation : WcfOperationBase
    {
        private WorkflowStartingRuleInfo rule;

        protected override KnownOperation Operation
        {
            get { return KnownOperation.SaveStartingRule; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            // GetParameter gives null for a missing value and for one of another type, and both
            // end in the argument error.
            this.rule = context.Parameters.GetParameter<WorkflowStartingRuleInfo>("Value") ?? throw WER.NewArgumentNullException("Value");
            PermissionChecker.CheckPermissionToEditWorkflow(this.rule.WorkflowId);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // The id the helper returns replaces the rule's id, so the schedule and the result
            // both use the stored id.
            this.rule.RuleId = StartingRuleHelper.Instance.SaveStartingRule(this.rule);
            if (this.rule.RuleType == WorkflowStartType.Scheduled)
            {
                ScheduledTaskHelper.CreateSchedule(this.rule.RuleId, Trigger.Create(this.rule.ConditionXml), this.rule.Name, this.rule.WorkflowId, this.rule.WorkflowName, this.rule.IsActive);
            }
            return WcfOperationResult.Create(this.rule.RuleId);
        }

        protected override void OnAfterExecute(bool success, WcfOperationContext context)
        {
            // Both stamps are set whether or not execution succeeded.
            ServerApplication.Instance.RulesLastUpdated = DateTime.UtcNow;
            ServerApplication.Instance.SchedulesLastUpdated = DateTime.UtcNow;
            base.OnAfterExecute(success, context);
        }
    }
}
