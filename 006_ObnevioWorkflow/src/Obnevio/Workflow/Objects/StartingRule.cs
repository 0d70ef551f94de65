using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A rule that starts a published workflow, as the workflow server keeps it
    /// (<see cref="WorkflowDatabase.GetAllStartingRules"/>, <see cref="PublishedWorkflow.StartingRules"/>). A rule made by
    /// <see cref="PublishedWorkflow.ConstructNewStartingRule"/> is not on the server until <see cref="Create"/>; Create and
    /// Update go to the server over a connection of their own.
    /// </summary>
    public class StartingRule
    {
        internal StartingRule(WorkflowStartingRuleInfo info)
        {
            this.Info = info;
        }

        /// <summary>The rule as the server sends and keeps it.</summary>
        internal WorkflowStartingRuleInfo Info { get; }

        /// <summary>The rule's id on the server; 0 until it is created.</summary>
        public int RuleId
        {
            get { return this.Info.RuleId; }
        }

        public string Name
        {
            get { return this.Info.Name; }
            set { this.Info.Name = value; }
        }

        public string Description
        {
            get { return this.Info.Description; }
            set { this.Info.Description = value; }
        }

        public bool IsActive
        {
            get { return this.Info.IsActive; }
            set { this.Info.IsActive = value; }
        }

        public StartingRuleType RuleType
        {
            get { return (StartingRuleType)this.Info.RuleType; }
        }

        /// <summary>What the rule holds for its kind: a condition's XML, a schedule's trigger text, a business process's rule document.</summary>
        public string RuleValue
        {
            get { return this.Info.ConditionXml; }
            set { this.Info.ConditionXml = value; }
        }

        public int WorkflowId
        {
            get { return this.Info.WorkflowId; }
        }

        public string WorkflowName
        {
            get { return this.Info.WorkflowName; }
        }

        /// <summary>Whether the rule is on the server (created, or read from it).</summary>
        public bool IsLiveObject
        {
            get { return this.Info.RuleId != 0; }
        }

        /// <summary>Adds the rule to its workflow on the server.</summary>
        public void Create()
        {
            this.Update();
        }

        /// <summary>Writes the rule to the server (a new rule is added).</summary>
        public void Update()
        {
            var command = new OperationCommand(KnownOperation.SaveStartingRule);
            command.SetParameter("Value", this.Info);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                this.Info.RuleId = (int)connection.ExecuteCommand(command).Value;
            }
        }

        /// <summary>The rule of its kind: a condition rule as a <see cref="ConditionStartingRule"/>.</summary>
        internal static StartingRule FromInfo(WorkflowStartingRuleInfo info)
        {
            return info.RuleType == WorkflowStartType.EventedActivity ? new ConditionStartingRule(info) : new StartingRule(info);
        }
    }
}
