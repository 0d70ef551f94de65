/*
 * Builds the SQL for publishing and reading workflows: the workflow row and its display-name
 * index, the code and assemblies kept per version, script assemblies, running-instance checks,
 * templates, object links and starting rules. BuildAddWorkflowCommand yields the workflow_id that
 * the version commands key on. BuildCodeStorageCommand stores a version and moves current_ver in
 * one statement, and the script-assembly updates only match a version row that already exists. The
 * starting-rule readers share StartingRuleColumns, so they return the same columns in the same
 * positions.
 */
using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    public static partial class CommandBuilder
    {
        /// <summary>
        /// Published workflows (workflow), the code and assemblies of each version
        /// (workflow_code) and the objects a version links to (workflow_link).
        /// </summary>
        public static class PublishedWorkflows
        {
            /// <summary>
            /// Appended as SQL text to both running-instance queries, so the two filter on the same
            /// statuses.
            /// </summary>
            const string Running = "status not in (1, 2, 3)";

            public static void BuildGetAllWorkflowsCommand(DbCommand command)
            {
                Text(command, "select workflow_id, name, description from workflow order by name");
            }

            public static void BuildGetWorkflowInfoCommand(DbCommand command)
            {
                Text(command, "select workflow_id, name, description from workflow where workflow_id = @workflow_id");
            }

            public static void BuildGetWorkflowIdFromNameCommand(DbCommand command)
            {
                // Looks the workflow up by standard_name, not by the name column that
                // BuildAddWorkflowCommand's conflict test uses.
                Text(command, "select workflow_id from workflow where standard_name = @workflow_name");
            }

            public static void BuildGetWorkflowNameFromIdCommand(DbCommand command)
            {
                Text(command, "select name from workflow where workflow_id = @workflow_id");
            }

            public static void BuildGetWorkflowDisplayNameFromIdCommand(DbCommand command)
            {
                Text(command, "select name from workflow where workflow_id = @workflow_id");
            }

            /// <summary>
            /// Stores a version's code and assembly and makes it the workflow's current version.
            /// </summary>
            /// <summary>The workflow of the name, made when there is none; gives its id.</summary>
            public static void BuildAddWorkflowCommand(DbCommand command)
            {
                // When the name already exists, only description changes and standard_name keeps
                // its first value. Because the conflict update also returns the row, the command
                // gives back the existing workflow_id, so adding the same name twice yields the
                // same id both times.
                Text(command, "insert into workflow (name, standard_name, description) values (@workflow_name, @standard_name, @description) "
                    + "on conflict (name) do update set description = excluded.description returning workflow_id");
            }

            /// <summary>The name the tracking reports show for the workflow.</summary>
            public static void BuildIndexWorkflowNameCommand(DbCommand command)
            {
                // Keeps one display name per workflow_id: indexing again replaces the stored name
                // instead of adding a row. The conflict target needs a unique constraint on
                // workflow_id.
                Text(command, "insert into index_workflow_name (workflow_id, workflow_name) values (@workflow_id, @workflow_name) "
                    + "on conflict (workflow_id) do update set workflow_name = excluded.workflow_name");
            }

            public static void BuildCodeStorageCommand(DbCommand command)
            {
                // The CTE inserts the version or, when that workflow_id and version pair already
                // exists, replaces its code, assembly and last_update. It then returns the pair so
                // the update can set workflow.current_ver. For example, storing version 3 of
                // workflow 7 while version 4 exists rewrites version 3 and still sets current_ver
                // to 3.
                Text(command, "with stored as (insert into workflow_code (workflow_id, version, code, assembly, last_update) values (@workflow_id, @version, @code, @assembly, @last_update) "
                    + "on conflict (workflow_id, version) do update set code = excluded.code, assembly = excluded.assembly, last_update = excluded.last_update returning workflow_id, version) "
                    + "update workflow set current_ver = stored.version from stored where workflow.workflow_id = stored.workflow_id");
            }

            public static void BuildUpdateCSharpScriptAssembly(DbCommand command)
            {
                // Updates an existing version row only; until BuildCodeStorageCommand has stored
                // that version, it changes zero rows.
                Text(command, "update workflow_code set cs_script_assembly = @assembly where workflow_id = @workflow_id and version = @version");
            }

            public static void BuildUpdateVBScriptAssembly(DbCommand command)
            {
                Text(command, "update workflow_code set vb_script_assembly = @assembly where workflow_id = @workflow_id and version = @version");
            }

            public static void BuildGetCustomActivityAssembliesCommand(DbCommand command)
            {
                Text(command, "select assembly_name, assembly_path from custom_activity order by assembly_name");
            }

            public static void BuildGetScriptAssemblyCommand(DbCommand command, bool visualBasic)
            {
                // visualBasic picks the column: true reads vb_script_assembly and false reads
                // cs_script_assembly.
                Text(command, "select " + (visualBasic ? "vb" : "cs") + "_script_assembly from workflow_code where workflow_id = @workflow_id and version = @version");
            }

            public static void BuildGetWorkflowAssemblyCommand(DbCommand command)
            {
                Text(command, "select assembly from workflow_code where workflow_id = @workflow_id and version = @version");
            }

            public static void BuildGetWorkflowCodeCommand(DbCommand command)
            {
                Text(command, "select code from workflow_code where workflow_id = @workflow_id and version = @version");
            }

            public static void BuildGetLastestVersionInfoCommand(DbCommand command)
            {
                // Returns the highest version with its last_update, and no row at all when the
                // workflow has no stored code.
                Text(command, "select version, last_update from workflow_code where workflow_id = @workflow_id order by version desc limit 1");
            }

            public static void BuildGetLatestWorkflowVersionNumberCommand(DbCommand command)
            {
                // coalesce turns the null max of an empty set into 0, so this always returns
                // exactly one row, and a workflow with no code gives 0.
                Text(command, "select coalesce(max(version), 0) from workflow_code where workflow_id = @workflow_id");
            }

            public static void BuildGetWorkflowVersionsCommand(DbCommand command)
            {
                Text(command, "select version, last_update from workflow_code where workflow_id = @workflow_id order by version");
            }

            public static void BuildDeleteWorkflowVersionCommand(DbCommand command)
            {
                Text(command, "delete from workflow_code where workflow_id = @workflow_id and version = @version");
            }

            public static void BuildDeleteCodeCommand(DbCommand command)
            {
                Text(command, "delete from workflow_code where workflow_id = @workflow_id");
            }

            public static void BuildDeleteWorkflowCommand(DbCommand command)
            {
                Text(command, "delete from workflow where workflow_id = @workflow_id");
            }

            /// <summary>
            /// Persisted instances that have not completed, been suspended or terminated.
            /// </summary>
            public static void BuildGetDoesWorkflowHaveRunningInstancesQuery(DbCommand command)
            {
                // limit 1 makes this an existence check: it returns one instance_id if the
                // workflow owns any instance matching Running, and no row otherwise.
                Text(command, "select instance_id from instance_state where owner_id = @workflow_id and " + Running + " limit 1");
            }

            public static void BuildGetCountRunningInstancesCommand(DbCommand command)
            {
                // Unlike the existence check, this is limited to one version, and count(*) always
                // returns one row, holding 0 when none match.
                Text(command, "select count(*) from instance_state where owner_id = @workflow_id and version = @version and " + Running);
            }

            public static void BuildUpdateWorkflowSearchInstanceVersionCommand(DbCommand command)
            {
                Text(command, "update search_instance set version = @version where instance_id = @instance_id");
            }

            public static void BuildPublishWorkflowTemplateCommand(DbCommand command)
            {
                // The new id comes back in a result column named templated, so a reader that goes
                // by column name must use that name.
                Text(command, "insert into workflow_template (name, description) values (@name, @description) returning template_id as templated");
            }
        }

        /// <summary>
        /// Workflow templates and their designer code.
        /// </summary>
        public static class TemplateWorkflows
        {
            public static void BuildGetWorkflowTemplatesCommand(DbCommand command)
            {
                Text(command, "select template_id, name, description from workflow_template order by name");
            }

            public static void BuildGetTemplateIdFromNameCommand(DbCommand command)
            {
                // Applying lower to both sides makes the match ignore case, so "Invoice" finds a
                // template stored as "INVOICE".
                Text(command, "select template_id from workflow_template where lower(name) = lower(@template_name)");
            }

            public static void BuildGetWorkflowTemplateCodeCommand(DbCommand command)
            {
                Text(command, "select code from workflow_template_code where template_id = @template_id");
            }

            public static void BuildInsertWorkflowTemplateCodeCommand(DbCommand command)
            {
                // Use the insert for a template that has no code yet, because
                // BuildUpdateWorkflowTemplateCodeCommand changes zero rows when no code row
                // exists.
                Text(command, "insert into workflow_template_code (template_id, code, last_update) values (@template_id, @code, @last_update)");
            }

            public static void BuildUpdateWorkflowTemplateCodeCommand(DbCommand command)
            {
                Text(command, "update workflow_template_code set code = @code, last_update = @last_update where template_id = @template_id");
            }

            public static void BuildUpdateWorkflowTemplateCommand(DbCommand command)
            {
                // The description parameter is named @desc here.
                Text(command, "update workflow_template set name = @name, description = @desc where template_id = @template_id");
            }

            public static void BuildDeleteWorkflowTemplateCodeCommand(DbCommand command)
            {
                Text(command, "delete from workflow_template_code where template_id = @template_id");
            }

            public static void BuildDeleteWorkflowTemplateCommand(DbCommand command)
            {
                Text(command, "delete from workflow_template where template_id = @template_id");
            }
        }

        /// <summary>
        /// Stores one row per object linked to a workflow version, holding the object's id, type
        /// and uuid; the insert returns nothing.
        /// </summary>
        public static class WorkflowLinks
        {
            public static void BuildAddPropertyCommand(DbCommand command)
            {
                Text(command, "insert into workflow_link (workflow_id, workflow_version, object_id, object_type, object_uuid) values (@workflow_id, @workflow_version, @object_id, @object_type, @object_uuid)");
            }
        }

        /// <summary>
        /// The rules that start workflows.
        /// </summary>
        public static class StartingRules
        {
            public static void BuildGetWorkflowsStartingRulesCommand(DbCommand command, bool enabledOnly, bool includeConditions)
            {
                // Reads the id, name, type and action_id of the rules whose action_id is the
                // workflow, in rule_id order.
                Text(command, "select rule_id, rule_name, rule_type, action_id from starting_rule where action_id = @workflow_id order by rule_id");
            }

            /// <summary>
            /// The rules of one start type (of one workflow): id, name, workflow id and name, whether
            /// active, and the rule's XML when the conditions are asked for.
            /// </summary>
            public static void BuildGetStartingRulesByTypeCommand(DbCommand command, bool forWorkflow, bool enabledOnly, bool includeConditions)
            {
                // Example with forWorkflow and enabledOnly true: the StartingRuleColumns select is
                // followed by " where SR.rule_type = @rule_type and SR.action_id = @workflow_id
                // and SR.is_active order by SR.rule_id". Each optional filter carries its own
                // leading space because StartingRuleColumns ends without one.
                Text(command, StartingRuleColumns(includeConditions) + " where SR.rule_type = @rule_type"
                    + (forWorkflow ? " and SR.action_id = @workflow_id" : string.Empty) + (enabledOnly ? " and SR.is_active" : string.Empty) + " order by SR.rule_id");
            }

            /// <summary>The rules of every start type, as BuildGetStartingRulesByTypeCommand reads them.</summary>
            public static void BuildGetAllStartingRulesCommand(DbCommand command, bool includeConditions)
            {
                Text(command, StartingRuleColumns(includeConditions) + " order by SR.rule_id");
            }

            /// <summary>
            /// The columns a rule is read with: id, name, workflow id and name, whether active, the XML (or null), the
            /// events it reacts to, which entries it starts on, its description and start type.
            /// </summary>
            private static string StartingRuleColumns(bool includeConditions)
            {
                // Selecting null in place of rule_xml keeps the column count and positions the
                // same either way, so the XML is always the sixth column. The left join on
                // workflow keeps a rule whose action_id matches no workflow, with a null name. The
                // text has no trailing space, so callers start theirs with one.
                return "select SR.rule_id, SR.rule_name, SR.action_id, W.name, SR.is_active, " + (includeConditions ? "SR.rule_xml" : "null")
                    + ", SR.creation_trigger, SR.trigger_on_entry, SR.trigger_on_source_folder, SR.trigger_on_destination_folder, SR.trigger_on_copied_entry_source, SR.description, SR.rule_type"
                    + " from starting_rule SR left join workflow W on W.workflow_id = SR.action_id";
            }

            /// <summary>Adds a rule (parameters as the columns' names); gives its id.</summary>
            public static void BuildInsertStartingRuleCommand(DbCommand command)
            {
                // The rule's workflow is stored in action_id, and the new rule_id is the command's
                // result.
                Text(command, "insert into starting_rule (rule_name, rule_type, action_id, is_active, rule_xml, description, creation_trigger, trigger_on_entry, trigger_on_source_folder,"
                    + " trigger_on_destination_folder, trigger_on_copied_entry_source) values (@rule_name, @rule_type, @action_id, @is_active, @rule_xml, @description, @creation_trigger,"
                    + " @trigger_on_entry, @trigger_on_source_folder, @trigger_on_destination_folder, @trigger_on_copied_entry_source) returning rule_id");
            }

            /// <summary>Changes the rule @rule_id (parameters as BuildInsertStartingRuleCommand's, but its workflow).</summary>
            public static void BuildUpdateStartingRuleCommand(DbCommand command)
            {
                Text(command, "update starting_rule set rule_name = @rule_name, rule_type = @rule_type, is_active = @is_active, rule_xml = @rule_xml, description = @description,"
                    + " creation_trigger = @creation_trigger, trigger_on_entry = @trigger_on_entry, trigger_on_source_folder = @trigger_on_source_folder,"
                    + " trigger_on_destination_folder = @trigger_on_destination_folder, trigger_on_copied_entry_source = @trigger_on_copied_entry_source where rule_id = @rule_id");
            }

            public static void BuildGetStartingRuleXmlCommand(DbCommand command)
            {
                Text(command, "select rule_xml from starting_rule where rule_id = @rule_id");
            }

            public static void BuildDisableStartingRuleCommand(DbCommand command)
            {
                // Only clears is_active, so the rule stays in the table but
                // BuildGetStartingRulesByTypeCommand with enabledOnly no longer returns it.
                Text(command, "update starting_rule set is_active = false where rule_id = @rule_id");
            }

            public static void BuildDeleteStaringRuleByWorkflowIdCommand(DbCommand command)
            {
                // Removes all rules of one workflow; the workflow id is bound here as @action_id,
                // not @workflow_id.
                Text(command, "delete from starting_rule where action_id = @action_id");
            }
        }
    }
}
