/*
 * Keeps one timer action per starting rule in a single shared scheduler that runs each action in
 * isolation, and tracks those actions in a dictionary keyed by rule id so a rule's action can be
 * found, replaced or removed. CreateSchedule builds the action around a command that asks the
 * server application to create the rule's workflow when the trigger fires. DeleteScheduleSafe
 * removes the action only while the rule still points at the given workflow id. Every read or
 * change of the dictionary and of the scheduler's action list happens under the dictionary's lock,
 * so the two stay in step.
 */
using System;
using System.Collections.Generic;
using Obnevio.Project.TaskScheduler;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The schedules of scheduled starting rules: one timer action per rule in the server's own
    /// scheduler, which starts the rule's workflow whenever the rule's trigger fires.
    /// </summary>
    public static class ScheduledTaskHelper
    {
        private static readonly TimerActionScheduler scheduler = new TimerActionScheduler("ScheduledStartingRules") { RunActionsInIsolation = true };
        /// <summary>
        /// Maps a rule id to the action now in the scheduler for that rule. It holds at most one
        /// action per rule, and each action in it is also in the scheduler's action list.
        /// </summary>
        private static readonly Dictionary<int, TimerAction> schedules = new Dictionary<int, TimerAction>();

        public static bool DoesScheduleExist(int ruleId, int workflowId)
        {
            // A rule whose action starts a different workflow counts as having no schedule, so a
            // caller passing a stale workflow id gets false.
            lock (schedules)
                return schedules.TryGetValue(ruleId, out TimerAction action) && ((StartRuleWorkflowCommand)action.Command).WorkflowId == workflowId;
        }

        public static void CreateSchedule(int ruleId, Trigger trigger, string ruleName, int workflowId, string workflowName, bool isActive)
        {
            TimerAction action = new TimerAction(trigger, new StartRuleWorkflowCommand(workflowId, workflowName, ruleName)) { IsActive = isActive };
            lock (schedules)
            {
                // Recreating a rule's schedule takes its old action out of the scheduler first, so
                // the rule keeps a single action and can't fire twice per trigger.
                if (schedules.TryGetValue(ruleId, out TimerAction old))
                    scheduler.Actions.Remove(old);
                schedules[ruleId] = action;
                scheduler.Actions.Add(action);
                // Start is called after every change to the action list, even when the scheduler
                // is already running.
                scheduler.Start();
            }
        }

        /// <summary>Removes the rule's schedule if it has one; a failure is logged, not thrown.</summary>
        public static void DeleteScheduleSafe(int ruleId, int workflowId)
        {
            try
            {
                lock (schedules)
                {
                    // DoesScheduleExist takes the same lock again; C# locks are re-entrant on one
                    // thread, so this doesn't block.
                    if (DoesScheduleExist(ruleId, workflowId))
                    {
                        scheduler.Actions.Remove(schedules[ruleId]);
                        schedules.Remove(ruleId);
                        scheduler.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
        }

        private sealed class StartRuleWorkflowCommand : ITimerCommand
        {
            private readonly string workflowName;
            private readonly string ruleName;

            public StartRuleWorkflowCommand(int workflowId, string workflowName, string ruleName)
            {
                this.WorkflowId = workflowId;
                this.workflowName = workflowName;
                this.ruleName = ruleName;
            }

            public int WorkflowId { get; private set; }

            public void Execute(TimerActionContext context, DateTime eventTime)
            {
                // The event time isn't used. The rule name goes into the creation details, and the
                // workflow's display name is set on them separately.
                ServerApplication.Instance.CreateWorkflow(new WorkflowCreationDetails(this.WorkflowId, this.ruleName, null) { WorkflowName = this.workflowName });
            }

            public void HandleException(TimerActionContext context, Exception error)
            {
                WfLog.HandleException(error);
            }
        }
    }
}
