using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    public static partial class CommandBuilder
    {
        /// <summary>
        /// Reports over the tracking and business process tables.
        /// </summary>
        public static class Reporting
        {
            /// <summary>
            /// One row per participant of each step of the workflow's business processes started
            /// from start_time (and, with filterEnd, before end_time).
            /// </summary>
            public static void BuildBPReportCommand(DbCommand command, bool filterEnd)
            {
                Text(command, "select SI.instance_id, BPI.bpi_start_date, BPI.bpi_end_date, BPI.bpi_status, BPI.bpi_name, BPI.bpi_avg_duration_ms, BPS.bps_report_id, BPS.bps_name, BPS.bps_start_date, BPS.bps_end_date, BPS.bps_avg_duration_ms, BPS.bps_due_date, BPS.bps_instructions, BPS.bps_resolution, "
                    + "BPP.bpp_id, BPP.bpp_start_time, BPP.bpp_end_time, BPP.bpp_delegated_from_id, BPP.bpp_delegated_to_id, BPT.bpt_account_name, BPT.bpt_display_name, BPT.bpt_email, BPR.bpr_name "
                    + "from bp_instance BPI join search_instance SI on SI.search_id = BPI.bpi_id join bp_step BPS on BPS.bpi_id = BPI.bpi_id "
                    + "left join bp_participant BPP on BPP.bps_id = BPS.bps_id left join bp_trustee BPT on BPT.bpt_id = BPP.bpt_id left join bp_role BPR on BPR.bpr_id = BPP.bpr_id "
                    + "where BPI.workflow_id = @workflow_id and BPI.bpi_start_date >= @start_time" + (filterEnd ? " and BPI.bpi_start_date < @end_time" : "")
                    + " order by BPI.bpi_id, BPS.bps_id, BPP.bpp_id");
            }

            /// <summary>
            /// One row per error of each instance terminated since last_run (an instance without
            /// errors gives one row with null error columns).
            /// </summary>
            public static void BuildGetTerminatedWorkflowsSinceTimeCommand(DbCommand command)
            {
                Text(command, "select SI.search_id, SI.instance_id, SI.workflow_id, SI.version, SS.start_time, SS.status_time, IUN.user_name, IRN.rule_name, BPI.bpi_name, BPI.bpi_status, SM.activity_name, SMI.message, SM.time "
                    + "from search_instance SI join search_status SS on SS.search_id = SI.search_id "
                    + "left join index_user_name IUN on IUN.user_name_id = SI.workflow_user left join index_rule_name IRN on IRN.rule_name_id = SI.workflow_rule "
                    + "left join bp_instance BPI on BPI.bpi_id = SI.search_id "
                    + "left join search_activity_messages SM on SM.search_id = SI.search_id and SM.activity_message_type = 1 left join search_message SMI on SMI.message_id = SM.message_id "
                    + "where SS.status = 3 and SS.status_time > @last_run order by SI.search_id, SM.time");
            }

            /// <summary>
            /// Instances of the workflow counted by status, user and start day (and hour): columns
            /// workflow id, status, user, day as yyyyMMdd, count[, hour].
            /// </summary>
            public static void BuildStatusReportCommand(DbCommand command, bool filterWorkflow, bool filterStart, bool filterEnd, bool includeHours)
            {
                string hour = "extract(hour from SS.start_time)::int";
                Text(command, "select SI.workflow_id, SS.status, IUN.user_name, to_char(SS.start_time, 'YYYYMMDD'), count(*)::int" + (includeHours ? ", " + hour : "")
                    + " from search_instance SI join search_status SS on SS.search_id = SI.search_id left join index_user_name IUN on IUN.user_name_id = SI.workflow_user where true"
                    + (filterWorkflow ? " and SI.workflow_id = @workflow_id" : "") + (filterStart ? " and SS.start_time >= @start_time" : "") + (filterEnd ? " and SS.start_time < @end_time" : "")
                    + " group by SI.workflow_id, SS.status, IUN.user_name, to_char(SS.start_time, 'YYYYMMDD')" + (includeHours ? ", " + hour : "") + " order by 4");
            }
        }
    }
}
