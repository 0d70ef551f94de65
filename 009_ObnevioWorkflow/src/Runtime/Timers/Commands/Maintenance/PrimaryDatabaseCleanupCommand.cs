/*
 * Runs the primary database cleanup as a timer action. Execute wraps the timer context in a
 * logging context. Its callbacks write timestamped lines into the context's message log and send
 * progress lines to the trace log. Execute then calls the maintenance system if one is registered
 * and finally copies the first logged error back onto the context.
 */
using System;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Timers.Commands.Maintenance;
using Obnevio.Project.TaskScheduler;

namespace Obnevio.Workflow.Runtime.Timers.Commands.Maintenance
{
    /// <summary>
    /// Clean up command for the primary database.
    /// </summary>
    public class PrimaryDatabaseCleanupCommand : MaintenanceTimerBase
    {
        public PrimaryDatabaseCleanupCommand(WorkflowServerTimerData data)
            : base(data)
        {
        }

        public override void Execute(TimerActionContext context, DateTime eventTime)
        {
            SystemLoggingContext logContext = new SystemLoggingContext(null, LogMessage, LogMessageProgress);
            // The context travels as UserState so that LogMessage, which receives it as state, can
            // cast it back and reach its MessageLog.
            logContext.UserState = context;

            // When no maintenance system is registered, the cleanup call is skipped.
            var maintenance = ServerApplication.GetSystemInterface<IWorkflowMaintenanceSystem>();
            if (maintenance != null)
            {
                maintenance.PerformPrimaryDatabaseCleanup(logContext);
            }

            context.Error = logContext.FirstError;
        }

        private void LogMessage(string message, object state)
        {
            message = string.Format("{0}: {1}", DateTime.Now, message);
            TimerActionContext context = (TimerActionContext)state;

            context.MessageLog.AppendLine(message);
        }

        /// <summary>
        /// Progress arrives as two numbers, so a progress of 3 of 10 is traced as "3/10: message".
        /// </summary>
        private void LogMessageProgress(string message, float progress, float total, object state)
        {
            WfLog.Trace(string.Format("{0}/{1}: {2}", progress, total, message));
        }

        public override void HandleException(TimerActionContext context, Exception error)
        {
        }
    }
}
