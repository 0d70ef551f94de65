/*
 * Each method opens its own connection, lets CommandBuilder.StartingRules write the SQL, adds
 * parameters by name and runs the command through CommandExecutor. Every list query ends in
 * ReadStartingRules, which reads columns 0 to 12 by position, so each command built for it must
 * return those columns in that order. The same rule type is written as a short in SaveStartingRule
 * and read back with GetReaderInt16. Instance gives one shared helper.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// The rules that start workflows (starting_rule): by start type, with their XML (the
    /// condition, trigger or instructions document) when asked for.
    /// </summary>
    public class StartingRuleHelper : DbHelper
    {
        /// <summary>
        /// Created once, when the type is first used, and shared by every caller.
        /// </summary>
        public static StartingRuleHelper Instance { get; } = new StartingRuleHelper();

        public List<WorkflowStartingRuleInfo> GetAllStartingRulesForWorkflow(int workflowId, WorkflowStartType type, bool tryDesrialize)
        {
            // enabledOnly is always false here, so disabled rules are included, and tryDesrialize
            // is passed on as the includeConditions flag.
            return GetStartingRules(workflowId, type, false, tryDesrialize);
        }

        public List<WorkflowStartingRuleInfo> GetAllStartingRules(WorkflowStartType type, bool enabledOnly, bool includeConditions)
        {
            // A null workflow id drops the workflow filter, so rules of every workflow of this
            // type are returned.
            return GetStartingRules(null, type, enabledOnly, includeConditions);
        }

        public string GetStartingRuleXml(int ruleId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.StartingRules.BuildGetStartingRuleXmlCommand(command);
                CommandBuilder.AddParameterValue(command, "rule_id", ruleId);
                // A NULL XML or a missing rule gives null rather than an exception.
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

        /// <summary>The rules of every start type.</summary>
        public List<WorkflowStartingRuleInfo> GetAllStartingRules(bool includeConditions)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.StartingRules.BuildGetAllStartingRulesCommand(command, includeConditions);
                // This command must also return the thirteen columns that ReadStartingRules reads
                // by position.
                return ReadStartingRules(command);
            }
        }

        /// <summary>Adds the rule (RuleId 0) to its workflow or changes it; gives its id.</summary>
        public int SaveStartingRule(WorkflowStartingRuleInfo rule)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                // A RuleId of 0 means an insert. The workflow id is passed as "action_id" only
                // then, so an update never moves a rule to another workflow.
                if (rule.RuleId == 0)
                {
                    CommandBuilder.StartingRules.BuildInsertStartingRuleCommand(command);
                    CommandBuilder.AddParameterValue(command, "action_id", rule.WorkflowId);
                }
                else
                {
                    CommandBuilder.StartingRules.BuildUpdateStartingRuleCommand(command);
                    CommandBuilder.AddParameterValue(command, "rule_id", rule.RuleId);
                }
                // The parameters from here on are shared by the insert and the update commands.
                CommandBuilder.AddParameterValue(command, "rule_name", rule.Name);
                // The type is stored as a short, and ReadStartingRules reads column 12 back with
                // GetReaderInt16.
                CommandBuilder.AddParameterValue(command, "rule_type", (short)rule.RuleType);
                CommandBuilder.AddParameterValue(command, "is_active", rule.IsActive);
                CommandBuilder.AddParameterValue(command, "rule_xml", rule.ConditionXml);
                CommandBuilder.AddParameterValue(command, "description", rule.Description);
                CommandBuilder.AddParameterValue(command, "creation_trigger", (int)rule.CreationTrigger);
                CommandBuilder.AddParameterValue(command, "trigger_on_entry", rule.TriggerOnEntry);
                CommandBuilder.AddParameterValue(command, "trigger_on_source_folder", rule.TriggerOnSourceFolder);
                CommandBuilder.AddParameterValue(command, "trigger_on_destination_folder", rule.TriggerOnDestinationFolder);
                CommandBuilder.AddParameterValue(command, "trigger_on_copied_entry_source", rule.TriggerOnCopiedEntrySource);
                if (rule.RuleId == 0)
                    return Convert.ToInt32(CommandExecutor.ExecuteScalar(command, true));
                CommandExecutor.ExecuteNonQuery(command, true);
                // The update returns the id it was given, whether or not a row matched.
                return rule.RuleId;
            }
        }

        private List<WorkflowStartingRuleInfo> GetStartingRules(int? workflowId, WorkflowStartType type, bool enabledOnly, bool includeConditions)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                // The HasValue flag tells the builder to add the workflow filter, and the
                // workflow_id parameter is added below only in that case, so the two always agree.
                CommandBuilder.StartingRules.BuildGetStartingRulesByTypeCommand(command, workflowId.HasValue, enabledOnly, includeConditions);
                CommandBuilder.AddParameterValue(command, "rule_type", (short)type);
                if (workflowId.HasValue)
                    CommandBuilder.AddParameterValue(command, "workflow_id", workflowId.Value);
                return ReadStartingRules(command);
            }
        }

        private static List<WorkflowStartingRuleInfo> ReadStartingRules(DbCommand command)
        {
            var rules = new List<WorkflowStartingRuleInfo>();
            using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
            {
                while (reader.Read())
                {
                    // Column positions must match every starting-rule command. Nullable text
                    // columns stay null, while NULL flags become false and NULL numbers become 0.
                    rules.Add(new WorkflowStartingRuleInfo
                    {
                        RuleId = CommandReader.GetReaderInt32(reader, 0),
                        Name = CommandReader.GetReaderString(reader, 1),
                        WorkflowId = CommandReader.GetReaderInt32(reader, 2),
                        WorkflowName = CommandReader.GetReaderStringNull(reader, 3),
                        IsActive = CommandReader.GetReaderBoolean(reader, 4),
                        ConditionXml = CommandReader.GetReaderStringNull(reader, 5),
                        CreationTrigger = (CreationTriggers)CommandReader.GetReaderInt32(reader, 6),
                        TriggerOnEntry = CommandReader.GetReaderBoolean(reader, 7),
                        TriggerOnSourceFolder = CommandReader.GetReaderBoolean(reader, 8),
                        TriggerOnDestinationFolder = CommandReader.GetReaderBoolean(reader, 9),
                        TriggerOnCopiedEntrySource = CommandReader.GetReaderBoolean(reader, 10),
                        Description = CommandReader.GetReaderStringNull(reader, 11),
                        RuleType = (WorkflowStartType)CommandReader.GetReaderInt16(reader, 12),
                    });
                }
            }
            return rules;
        }
    }
}
