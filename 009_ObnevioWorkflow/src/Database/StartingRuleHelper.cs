using System.Collections.Generic;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// The rules that start workflows (starting_rule): by start type, with their XML (the
    /// condition, trigger or instructions document) when asked for.
    /// </summary>
    public class StartingRuleHelper : DbHelper
    {
        public static StartingRuleHelper Instance { get; } = new StartingRuleHelper();

        public List<WorkflowStartingRuleInfo> GetAllStartingRulesForWorkflow(int workflowId, WorkflowStartType type, bool tryDesrialize)
        {
            return GetStartingRules(workflowId, type, false, tryDesrialize);
        }

        public List<WorkflowStartingRuleInfo> GetAllStartingRules(WorkflowStartType type, bool enabledOnly, bool includeConditions)
        {
            return GetStartingRules(null, type, enabledOnly, includeConditions);
        }

        public string GetStartingRuleXml(int ruleId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.StartingRules.BuildGetStartingRuleXmlCommand(command);
                CommandBuilder.AddParameterValue(command, "rule_id", ruleId);
                return CommandExecutor.ExecuteScalar(command, true) as string;
            }
        }

        public void DisableStartingRule(int ruleId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.StartingRules.BuildDisableStartingRuleCommand(command);
                CommandBuilder.AddParameterValue(command, "rule_id", ruleId);
                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        private List<WorkflowStartingRuleInfo> GetStartingRules(int? workflowId, WorkflowStartType type, bool enabledOnly, bool includeConditions)
        {
            var rules = new List<WorkflowStartingRuleInfo>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.StartingRules.BuildGetStartingRulesByTypeCommand(command, workflowId.HasValue, enabledOnly, includeConditions);
                CommandBuilder.AddParameterValue(command, "rule_type", (short)type);
                if (workflowId.HasValue)
                    CommandBuilder.AddParameterValue(command, "workflow_id", workflowId.Value);
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    while (reader.Read())
                    {
                        rules.Add(new WorkflowStartingRuleInfo
                        {
                            RuleId = CommandReader.GetReaderInt32(reader, 0),
                            Name = CommandReader.GetReaderString(reader, 1),
                            WorkflowId = CommandReader.GetReaderInt32(reader, 2),
                            WorkflowName = CommandReader.GetReaderStringNull(reader, 3),
                            IsActive = CommandReader.GetReaderBoolean(reader, 4),
                            ConditionXml = CommandReader.GetReaderStringNull(reader, 5),
                        });
                    }
                }
            }
            return rules;
        }
    }
}
