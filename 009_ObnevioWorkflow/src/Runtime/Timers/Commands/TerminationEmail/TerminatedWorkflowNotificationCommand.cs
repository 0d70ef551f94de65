using System.Xml.Serialization;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime.Timers.Commands.TerminationEmail
{
    /// <summary>
    /// A timer command that sends a notification if any workflow instances failed since
    /// the timer was last run.
    /// </summary>
    class TerminatedWorkflowNotificationCommand : WorkflowNotificationCommand
    {
        public TerminatedWorkflowNotificationCommand(WorkflowServerTimerData timerData)
            : base(timerData)
        {
        }

        /// <summary>
        /// The window starts at the timer's last run; null makes the strategy use midnight UTC
        /// today.
        /// </summary>
        protected override INotificationStrategy CreateNotificationStrategy()
        {
            return new TerminatedWorkflowNotificationStrategy(TimerData.LastRun);
        }
    }
}
