/*
 * Turns a stored workflow server timer definition into scheduler actions. A timer that is not
 * enabled produces no actions. An enabled timer produces at most one action, chosen by its type:
 * step notifications, primary database cleanup or termination emails. Each action pairs the type's
 * command with a SegmentsTimer built from the command's parsed options. UpdateActions rebuilds a
 * running scheduler from one timer definition.
 */
using System.Collections.Generic;
using Obnevio.Workflow.Runtime.Timers.Commands;
using Obnevio.Project.TaskScheduler;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime.Timers.Commands.Maintenance;
using Obnevio.Workflow.Runtime.Timers.Commands.TerminationEmail;

namespace Obnevio.Workflow.Runtime.Timers
{
    public class DefaultTimerActionFactory : ITimerActionFactory
    {
        public IList<TimerAction> CreateActions(Obnevio.Workflow.ComponentModel.DataContracts.WorkflowServerTimerData timer)
        {
            List<TimerAction> actions = new List<TimerAction>();
    
            // A disabled timer yields an empty list, and so does an enabled timer whose type has
            // no case below.
            if (timer.TimerFlags.HasFlag(Obnevio.Workflow.ComponentModel.DataContracts.WorkflowServerTimerFlags.Enabled))
            {
                switch (timer.TimerType)
                {
                    // lookup the timer type
                    // create a timer for those action types
                    case Workflow.ComponentModel.DataContracts.WorkflowServerTimerType.DefaultProcessNotification:
                        // get timer options for this aciton and create the timer
                        TimerAction notificationAction = CreateNotificationAction(timer);
                        if (notificationAction != null)
                        {
                            actions.Add(notificationAction);
                        }
                        break;
                    case Workflow.ComponentModel.DataContracts.WorkflowServerTimerType.PrimaryDatabaseCleanup:
                        TimerAction dbcleanupAction = CreatePrimaryDatabaseCleanupAction(timer);
                        if (dbcleanupAction != null)
                        {
                            actions.Add(dbcleanupAction);
                        }
                        break;
                    case Workflow.ComponentModel.DataContracts.WorkflowServerTimerType.TerminationEmails:
                        TimerAction emailTerminated = CreateTerminatedWorkflowEmailAction(timer);
                        if (emailTerminated != null)
                        {
                            actions.Add(emailTerminated);
                        }
                        break;
                }
            }
            return actions;
        }

        private TimerAction CreatePrimaryDatabaseCleanupAction(Workflow.ComponentModel.DataContracts.WorkflowServerTimerData timer)
        {
            PrimaryDatabaseCleanupCommand cleanupCommand = new PrimaryDatabaseCleanupCommand(timer);
            // Segments come from the timer's XML options, which the command's base constructor
            // parsed.
            var action = new TimerAction(new SegmentsTimer(cleanupCommand.Options.Segments), cleanupCommand)
            {
                IsActive = timer.TimerFlags.HasFlag(Workflow.ComponentModel.DataContracts.WorkflowServerTimerFlags.Enabled)
            };
            return action;
        }

        private TimerAction CreateTerminatedWorkflowEmailAction(Workflow.ComponentModel.DataContracts.WorkflowServerTimerData timer)
        {
            TerminatedWorkflowNotificationCommand emailCommand = new TerminatedWorkflowNotificationCommand(timer);
            var timerAction = new TimerAction(new SegmentsTimer(emailCommand.Options.Segments), emailCommand)
            {
                IsActive = timer.TimerFlags.HasFlag(Workflow.ComponentModel.DataContracts.WorkflowServerTimerFlags.Enabled)
            };
            return timerAction;
        }
        
        /// <summary>
        /// Overridable, so a derived factory can supply a different notification command.
        /// </summary>
        protected virtual TimerAction CreateNotificationAction(Workflow.ComponentModel.DataContracts.WorkflowServerTimerData timer)
        {
            WorkflowNotificationCommand command = new BPWorkflowNotificationCommand(timer);
            var timerAction = new TimerAction(new SegmentsTimer(command.Options.Segments), command)
            {
                IsActive = timer.TimerFlags.HasFlag(Workflow.ComponentModel.DataContracts.WorkflowServerTimerFlags.Enabled)
            };
            return timerAction;
        }
        /// <summary>
        /// Replaces every action in the scheduler with those built for this one timer, so actions
        /// from other timers are dropped.
        /// </summary>
        public void UpdateActions(TimerActionScheduler scheduler, Workflow.ComponentModel.DataContracts.WorkflowServerTimerData timer)
        {
            // The scheduler is stopped while its action list is rebuilt and then restarted, even
            // when the new list is empty.
            scheduler.Stop();
            scheduler.Actions.Clear();
            scheduler.Actions.AddRange(this.CreateActions(timer));
            scheduler.Start();
        }
    }
}
