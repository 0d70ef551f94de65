/*
 * Sets the SQL text of a caller's DbCommand for each read and write of business process instances,
 * steps, roles, trustees, participants, data rows, events and activity links. Each builder only
 * calls Text; the caller then adds parameters under the names used in the SQL and runs the
 * command. Inserts that create rows end in "returning <id>", so the caller reads the new key as a
 * scalar. The select column lists set the ordinals that readers rely on, so reordering a list
 * changes what each ordinal holds.
 */
using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    public static partial class CommandBuilder
    {
        /// <summary>
        /// Business process instances (bp_instance, keyed by the instance's search id), their
        /// steps, roles, trustees, participants, data, events and activity links.
        /// </summary>
        public static class BusinessProcess
        {
            /// <summary>
            /// The fragment ends with the from clause and a trailing space, so callers append a
            /// where clause or another join straight after it. The inner join drops participants
            /// that have no trustee row. The left join keeps participants whose bpr_id is null and
            /// returns null in the role columns for them.
            /// </summary>
            const string ParticipantColumns = "BPP.bpp_id, BPP.bps_id, BPP.bpr_id, BPP.bpt_id, BPP.bpp_delegated_to_id, BPP.bpp_delegated_from_id, BPP.bpp_start_time, BPP.bpp_end_time, BPP.bpp_flags, "
                + "BPT.bpt_sid, BPT.bpt_account_name, BPT.bpt_display_name, BPT.bpt_email, BPT.bpt_flags, BPR.workflow_id, BPR.bpr_name, BPR.bpr_flags, BPR.bpr_is_active "
                + "from bp_participant BPP join bp_trustee BPT on BPT.bpt_id = BPP.bpt_id left join bp_role BPR on BPR.bpr_id = BPP.bpr_id ";

            public static void BuildInsertBusinessProcessInstanceCommand(DbCommand command)
            {
                // The start date comes from UTCDateFunction in the SQL, not from a parameter, and
                // bpi_end_date stays null; the notification query treats a null end date as an
                // open instance.
                Text(command, "insert into bp_instance (bpi_id, bpi_name, bpi_status, workflow_id, bpi_start_date, bpi_flags, bpi_due_date, bpi_avg_duration_ms) values (@bpi_id, @bpi_name, @bpi_status, @workflow_id, " + UTCDateFunction + ", @bpi_flags, @bpi_due_date, @bpi_avg_duration_ms)");
            }

            public static void BuildInsertBusinessProcessInstanceAsClosedCommand(DbCommand command)
            {
                // Start and end both take the same @datetime, so the instance is stored as closed
                // with zero duration and adds 0 ms to BuildGetEntityStatsCommand's total.
                Text(command, "insert into bp_instance (bpi_id, bpi_name, bpi_status, workflow_id, bpi_start_date, bpi_end_date, bpi_flags, bpi_due_date, bpi_avg_duration_ms) values (@bpi_id, @bpi_name, @bpi_status, @workflow_id, @datetime, @datetime, @bpi_flags, @bpi_due_date, @bpi_avg_duration_ms)");
            }

            public static void BuildUpdateBusinessProcessCommand(DbCommand command)
            {
                // The key parameter is @bp_id, not @bpi_id as elsewhere. Every listed column is
                // overwritten, so callers must pass the current values of the fields they are not
                // changing.
                Text(command, "update bp_instance set bpi_end_date = @bpi_end_date, bpi_status = @bpi_status, bpi_name = @bpi_name, bpi_flags = @bpi_flags, bpi_due_date = @bpi_due_date, bpi_avg_duration_ms = @bpi_avg_duration_ms where bpi_id = @bp_id");
            }

            public static void BuildLookupInstanceByInstanceIdCommand(DbCommand command)
            {
                // The coalesce returns 0 instead of null when no average is stored, so the last
                // column can always be read as a number.
                Text(command, "select bpi_id, bpi_name, bpi_status, bpi_start_date, bpi_end_date, workflow_id, bpi_flags, bpi_due_date, coalesce(bpi_avg_duration_ms, 0) from bp_instance where bpi_id = @bpi_id");
            }

            public static void BuildInsertBusinessProcessStepCommand(DbCommand command)
            {
                Text(command, "insert into bp_step (bpi_id, bps_name, bps_report_id, bps_start_date, bps_due_date, bps_parent_step_id, bps_flags, bps_instructions, bps_avg_duration_ms) values (@bpi_id, @bps_name, @bps_report_id, " + UTCDateFunction + ", @bps_due_date, @bps_parent_step_id, @bps_flags, @bps_instructions, @bps_avg_duration_ms) returning bps_id");
            }

            public static void BuildCloseBusinessProcessStepCommand(DbCommand command)
            {
                // This does not end the step's participants;
                // BuildCloseBusinessProcessStepParticipantsCommand does that separately.
                Text(command, "update bp_step set bps_end_date = @bps_end_date, bps_active_duration_ms = @bps_active_duration_ms, bps_flags = @bps_flags, bps_resolution = @bps_resolution, bps_avg_duration_ms = @bps_avg_duration_ms where bps_id = @bps_id");
            }

            public static void BuildCloseBusinessProcessStepParticipantsCommand(DbCommand command)
            {
                // Only rows with a null end time are changed, so a participant that was already
                // ended, for example by delegation, keeps its earlier end time.
                Text(command, "update bp_participant set bpp_end_time = @bpp_end_time where bps_id = @bps_id and bpp_end_time is null");
            }

            public static void BuildUpdateStepDueDateCommand(DbCommand command)
            {
                Text(command, "update bp_step set bps_due_date = @bps_due_date where bps_id = @bps_id");
            }

            public static void BuildUpdateStepInstructionsCommand(DbCommand command)
            {
                Text(command, "update bp_step set bps_instructions = @bps_instructions where bps_id = @bps_id");
            }

            public static void BuildLookupInstanceStepsByInstanceIdCommand(DbCommand command)
            {
                Text(command, "select bps_id, bpi_id, bps_name, bps_start_date, bps_end_date, bps_active_duration_ms, bps_due_date, bps_report_id, bps_parent_step_id, bps_instructions, bps_flags, bps_avg_duration_ms, bps_resolution from bp_step where bpi_id = @bpi_id order by bps_id");
            }

            public static void BuildInsertBusinessProcessRoleCommand(DbCommand command)
            {
                Text(command, "insert into bp_role (workflow_id, bpr_name, bpr_flags) values (@workflow_id, @bpr_name, @bpr_flags) returning bpr_id");
            }

            public static void BuildUpdateBusinessProcessRole(DbCommand command)
            {
                Text(command, "update bp_role set bpr_flags = @bpr_flags, bpr_is_active = @bpr_is_active where bpr_id = @bpr_id");
            }

            public static void BuildGetAllRolesByWorkflowId(DbCommand command, bool activeOnly)
            {
                // activeOnly adds a bare test on the boolean column: true gives "... where
                // workflow_id = @workflow_id and bpr_is_active order by bpr_id".
                Text(command, "select bpr_id, workflow_id, bpr_name, bpr_flags, bpr_is_active from bp_role where workflow_id = @workflow_id" + (activeOnly ? " and bpr_is_active" : "") + " order by bpr_id");
            }

            public static void BuildInsertBusinessProcessTrusteeCommand(DbCommand command)
            {
                Text(command, "insert into bp_trustee (bpt_sid, bpt_account_name, bpt_display_name, bpt_email, bpt_flags) values (@bpt_sid, @bpt_account_name, @bpt_display_name, @bpt_email, @bpt_flags) returning bpt_id");
            }

            public static void BuildUpdateBusinessProcessTrusteeByID(DbCommand command)
            {
                // Despite the method name, the row is matched on bpt_sid, and the SID itself is
                // never changed.
                Text(command, "update bp_trustee set bpt_account_name = @bpt_account_name, bpt_display_name = @bpt_display_name, bpt_email = @bpt_email, bpt_flags = @bpt_flags where bpt_sid = @bpt_sid");
            }

            public static void BuildFindBusinessProcessTrusteeBySID(DbCommand command)
            {
                Text(command, "select bpt_id, bpt_sid, bpt_account_name, bpt_display_name, bpt_email, bpt_flags from bp_trustee where bpt_sid = @bpt_sid");
            }

            public static void BuildInsertBusinessProcessParticipantCommand(DbCommand command)
            {
                // The start time is stamped by the database, and bpp_end_time and
                // bpp_delegated_to_id stay null; a participant counts as active while its end time
                // is null.
                Text(command, "insert into bp_participant (bps_id, bpr_id, bpt_id, bpp_delegated_from_id, bpp_start_time, bpp_flags) values (@bps_id, @bpr_id, @bpt_id, @bpp_delegated_from_id, " + UTCDateFunction + ", @bpp_flags) returning bpp_id");
            }

            public static void BuildDelegateParticipantCommand(DbCommand command)
            {
                // Delegation ends this participant and points it at its successor. The successor's
                // row, added by BuildInsertBusinessProcessParticipantCommand, points back through
                // @bpp_delegated_from_id, so the chain can be followed in both directions.
                Text(command, "update bp_participant set bpp_end_time = @bpp_end_time, bpp_delegated_to_id = @bpp_delegated_to_id where bpp_id = @bpp_id");
            }

            public static void BuildLookupParticipantsByStepIdCommand(DbCommand command, bool activeOnly)
            {
                // With activeOnly the filter becomes "where BPP.bps_id = @bps_id and
                // BPP.bpp_end_time is null", which leaves out ended and delegated participants.
                Text(command, "select " + ParticipantColumns + "where BPP.bps_id = @bps_id" + (activeOnly ? " and BPP.bpp_end_time is null" : "") + " order by BPP.bpp_id");
            }

            public static void BuildLookupInstanceParticipantsByInstanceIdCommand(DbCommand command)
            {
                // The extra join through bp_step filters participants by instance, because
                // bp_participant holds only the step id.
                Text(command, "select " + ParticipantColumns + "join bp_step BPS on BPS.bps_id = BPP.bps_id where BPS.bpi_id = @bpi_id order by BPP.bpp_id");
            }

            /// <summary>
            /// Adds a data row to the instance, or to one of its steps; returns its id.
            /// </summary>
            public static void BuildUpdateBusinessProcessDataCommand(DbCommand command)
            {
                // Each call adds a new row and never replaces one, so several rows of the same
                // type can build up. To replace rows, a caller uses the update-by-integer or clear
                // builders.
                Text(command, "insert into bp_data (bpi_id, bps_id, bpd_type, bpd_str_data, bpd_int_data) values (@bpi_id, @bps_id, @bpd_type, @bpd_str_data, @bpd_int_data) returning bpd_id");
            }

            public static void BuildUpdateBusinessProcessDataByIntegerCommand(DbCommand command, bool hasStep)
            {
                // Without hasStep the match ignores bps_id, so it changes rows of that type and
                // integer on every step as well as on the instance itself.
                Text(command, "update bp_data set bpd_str_data = @bpd_str_data where bpi_id = @bpi_id and bpd_type = @bpd_type and bpd_int_data = @bpd_int_data" + (hasStep ? " and bps_id = @bps_id" : ""));
            }

            public static void BuildDeleteBusinessProcessDataByTypeAndIntegerCommand(DbCommand command, bool hasStep)
            {
                // The same hasStep rule applies here: with hasStep false, matching rows are
                // deleted from all steps and from the instance.
                Text(command, "delete from bp_data where bpi_id = @bpi_id and bpd_type = @bpd_type and bpd_int_data = @bpd_int_data" + (hasStep ? " and bps_id = @bps_id" : ""));
            }

            public static void BuildClearBusinessProcessDataCommand(DbCommand command, bool hasStep)
            {
                // This removes every row of one type. With hasStep false that covers the whole
                // instance, and with hasStep true only one step.
                Text(command, "delete from bp_data where bpi_id = @bpi_id and bpd_type = @bpd_type" + (hasStep ? " and bps_id = @bps_id" : ""));
            }

            public static void BuildInsertBusinessProcessEventCommand(DbCommand command)
            {
                // event_time is stamped by the database; the returned bpev_id is what
                // BuildLinkActivityToEventCommand takes.
                Text(command, "insert into bp_event (bpi_id, event_type, data1, data2, data3, event_time) values (@bpi_id, @event_type, @data1, @data2, @data3, " + UTCDateFunction + ") returning bpev_id");
            }

            public static void BuildLookupInstanceEventsByInstanceIdCommand(DbCommand command)
            {
                Text(command, "select bpev_id, bpi_id, event_type, data1, data2, data3, event_time from bp_event where bpi_id = @bpi_id order by bpev_id");
            }

            public static void BuildLinkActivityToStepCommand(DbCommand command)
            {
                // The literal link_type 0 marks link_object_id as a step id (bps_id).
                Text(command, "insert into bp_activity_link (bpi_id, bpi_activity, link_type, link_object_id) values (@bpi_id, @bpi_activity, 0, @bps_id)");
            }

            public static void BuildLinkActivityToEventCommand(DbCommand command)
            {
                // The literal link_type 1 marks link_object_id as an event id (bpev_id), so
                // readers must check link_type before they interpret link_object_id.
                Text(command, "insert into bp_activity_link (bpi_id, bpi_activity, link_type, link_object_id) values (@bpi_id, @bpi_activity, 1, @bpev_id)");
            }

            public static void BuildLookupInstanceLinksByInstanceIdCommand(DbCommand command)
            {
                Text(command, "select bpl_id, bpi_id, bpi_activity, link_type, link_object_id from bp_activity_link where bpi_id = @bpi_id order by bpl_id");
            }

            /// <summary>
            /// The open steps of open instances with their active participants, for due-date
            /// notifications.
            /// </summary>
            public static void BuildGetNotificationDataCommand(DbCommand command)
            {
                // The query returns one row per active participant, so a step with three open
                // participants appears three times, and a step with none is dropped by the inner
                // join. Sorting by instance and then step keeps each step's rows together for
                // callers that group them.
                Text(command, "select BPI.bpi_id, BPI.workflow_id, BPI.bpi_name, BPI.bpi_status, BPS.bps_id, BPS.bps_name, BPS.bps_start_date, BPS.bps_due_date, BPS.bps_instructions, BPS.bps_report_id, "
                    + "BPR.bpr_id, BPR.bpr_name, BPR.bpr_flags, BPT.bpt_id, BPT.bpt_account_name, BPT.bpt_display_name, BPT.bpt_email, BPP.bpp_id, BPP.bpp_flags "
                    + "from bp_instance BPI join bp_step BPS on BPS.bpi_id = BPI.bpi_id join bp_participant BPP on BPP.bps_id = BPS.bps_id and BPP.bpp_end_time is null "
                    + "join bp_trustee BPT on BPT.bpt_id = BPP.bpt_id left join bp_role BPR on BPR.bpr_id = BPP.bpr_id "
                    + "where BPI.bpi_end_date is null and BPS.bps_end_date is null order by BPI.bpi_id, BPS.bps_id");
            }

            /// <summary>
            /// Count and total active milliseconds of the closed steps of a reporting id.
            /// </summary>
            public static void BuildGetEntityStepStatsCommand(DbCommand command)
            {
                // sum skips null durations and the coalesce gives 0 when no steps match. For
                // closed steps with 1000, 2000 and null ms, the result is count 3 and total 3000.
                Text(command, "select count(*), coalesce(sum(bps_active_duration_ms), 0) from bp_step where bps_report_id = @bps_report_id and bps_end_date is not null");
            }

            /// <summary>
            /// Count and total running milliseconds of the workflow's closed instances.
            /// </summary>
            public static void BuildGetEntityStatsCommand(DbCommand command)
            {
                // extract(epoch ...) gives the difference in seconds, which is multiplied by 1000.
                // An instance that runs from 10:00:00 to 10:00:02.5 adds 2500 ms; open instances
                // are left out.
                Text(command, "select count(*), coalesce(sum(extract(epoch from (bpi_end_date - bpi_start_date)) * 1000), 0) from bp_instance where workflow_id = @workflow_id and bpi_end_date is not null");
            }
        }
    }
}
