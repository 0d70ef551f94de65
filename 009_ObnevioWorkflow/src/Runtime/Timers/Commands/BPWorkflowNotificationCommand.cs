/*
 * Provides the timer-driven notification command for business-process steps, supplying a new
 * PendingNotificationStrategy whenever the base command asks for a strategy.
 */
namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    internal class BPWorkflowNotificationCommand : WorkflowNotificationCommand
    {
        public BPWorkflowNotificationCommand(Obnevio.Workflow.ComponentModel.DataContracts.WorkflowServerTimerData timerData) : base(timerData) { }

        protected override INotificationStrategy CreateNotificationStrategy()
        {
            return new PendingNotificationStrategy();
        }
    }
}
