/*
 * Keeps the per-execution state of an entity step and lets nested steps report to the nearest
 * enclosing entity step. Each helper walks up the activity's parent chain to the first
 * EntityStepActivity whose RuntimeDataProperty holds runtime data. RecordStepRunning adds a
 * history entry there; SetParentStep copies that step's id and name into the task options and
 * marks this step as having a parent; NotifyParentThatStepIsFinished closes the matching entry.
 * Closing an entry adds the child's elapsed time to the parent's ChildDuration, which
 * GetChildDurations returns. NotifyParentThatStepIsFinished does nothing unless SetParentStep
 * found a parent first.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    public class EntityStepRuntimeData
    {
        EntityStepHistory history = new EntityStepHistory();
        public const byte Initial_Phase = 1;
        DateTime? endDate;
        long entityId;
        long stepId;
        /// <summary>
        /// No initializer, so Phase reads 0, not Initial_Phase, until it is assigned.
        /// </summary>
        byte phase;
        bool childRunning = false;
        bool cancelTaskRunning = false;
        bool initialTaskRun;
        /// <summary>
        /// Set in UTC when the object is constructed, so StartDate is the creation time unless it
        /// is overwritten.
        /// </summary>
        DateTime startDate = DateTime.UtcNow;
        /// <summary>
        /// Set only by SetParentStep, and tested by NotifyParentThatStepIsFinished before it walks
        /// the parents.
        /// </summary>
        bool hasParentStep;
        long parentStepId;
        string stepName;
        DateTime? dueDate;
        string reportingId;

        public DateTime? EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        public string ReportingId
        {
            get { return reportingId; }
            set { reportingId = value; }
        }

        public EntityStepHistory History
        {
            get { return history; }
            set { history = value; }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public long EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }

        public byte Phase
        {
            get { return phase; }
            set { phase = value; }
        }

        public long StepId
        {
            get { return stepId; }
            set { stepId = value; }
        }

        public string StepName
        {
            get { return stepName; }
            set { stepName = value; }
        }

        public bool InitialTaskRun
        {
            get { return initialTaskRun; }
            set { initialTaskRun = value; }
        }

        public bool CancelTaskRunning
        {
            get { return cancelTaskRunning; }
            set { cancelTaskRunning = value; }
        }

        public bool ChildRunning
        {
            get { return childRunning; }
            set { childRunning = value; }
        }

        public long ParentStepId
        {
            get { return parentStepId; }
            set { parentStepId = value; }
        }

        public DateTime? DueDate
        {
            get { return dueDate; }
            set { dueDate = value; }
        }

        public void RecordStepRunning(ActivityExecutionContext executionContext, string stepName, long stepId, DateTime startTime)
        {
            // The walk starts at the parent, so a step is never treated as its own parent step.
            Activity parentActivity = executionContext.Activity.Parent;
            while (parentActivity != null)
            {
                // An EntityStepActivity that has no runtime data is skipped, and the walk
                // continues higher.
                if (parentActivity is EntityStepActivity)
                {
                    EntityStepRuntimeData parentData = parentActivity.GetValue(EntityStepActivity.RuntimeDataProperty) as EntityStepRuntimeData;
                    if (parentData != null)
                    {
                        // Writes to the parent's history field directly; only the nearest ancestor
                        // step with runtime data receives the entry.
                        parentData.history.NotifyStepRunning(stepName, stepId, startTime);
                        break;
                    }
                }

                parentActivity = parentActivity.Parent;
            }
        }
        
        public void SetParentStep(ActivityExecutionContext executionContext, Obnevio.Workflow.Activities.BusinessProcess.Runtime.EntityStepTaskOptions taskOptions)
        {
            Activity parentActivity = executionContext.Activity.Parent;
            Stack<string> stackOrder = new Stack<string>();
            while (parentActivity != null)
            {
                stackOrder.Push(parentActivity.Name);
                if (parentActivity is EntityStepActivity)
                {
                    EntityStepRuntimeData parentData = parentActivity.GetValue(EntityStepActivity.RuntimeDataProperty) as EntityStepRuntimeData;
                    if (parentData != null)
                    {
                        // The parent's StepId and StepName are copied as they are at this moment.
                        // If no parent is found, taskOptions is left untouched and hasParentStep
                        // stays false.
                        taskOptions.ParentStep = parentData.StepId;
                        taskOptions.ParentStepName = parentData.StepName;
                        this.parentStepId = parentData.StepId;
                        this.hasParentStep = true;
                        break;
                    }
                }

                parentActivity = parentActivity.Parent;
            }
        }

        public void NotifyParentThatStepIsFinished(ActivityExecutionContext executionContext, DateTime endTime)
        {
            if (hasParentStep)
            {
                Activity parentActivity = executionContext.Activity.Parent;
                while (parentActivity != null)
                {
                    if (parentActivity is EntityStepActivity)
                    {
                        EntityStepRuntimeData parentData = parentActivity.GetValue(EntityStepActivity.RuntimeDataProperty) as EntityStepRuntimeData;
                        if (parentData != null)
                        {
                            // The parent is found again by walking up the chain rather than
                            // through a stored reference. The entry is matched by this step's
                            // stepId.
                            parentData.history.NotifyStepEnded(stepId, endTime);
                            break;
                        }
                    }

                    parentActivity = parentActivity.Parent;
                }
            }
        }

        public TimeSpan GetChildDurations()
        {
            return history.ChildDuration;
        }
    }

    [Serializable]
    public class EntityStepHistory
    {
        List<Item> items = new List<Item>();
        TimeSpan childDuration = TimeSpan.Zero;
        /// <summary>
        /// Sum of elapsed times of child steps that have ended, built up by NotifyStepEnded.
        /// </summary>
        public TimeSpan ChildDuration
        {
            get { return childDuration; }
            set { childDuration = value; }
        }

        [Serializable]
        public class Item
        {
            public Item()
            {

            }

            public Item(string name, long stepId, DateTime startTime)
            {
                this.name = name;
                this.stepId = stepId;
                this.startTime = startTime;
            }

            string name;
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            long stepId;
            public long StepId
            {
                get { return stepId; }
                set { stepId = value; }
            }
            
            DateTime startTime;
            public DateTime StartTime
            {
                get { return startTime; }
                set { startTime = value; }
            }

            public override string ToString()
            {
                // Produces, for example, "local start: name [Id=7; elapsed]". The elapsed time is
                // measured against DateTime.UtcNow, so it is meaningful only when startTime is in
                // UTC.
                return string.Format("{0}: {1} [Id={2}; {3}]",
                    startTime.ToLocalTime(),
                    name,
                    stepId,
                    Obnevio.Workflow.CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(DateTime.UtcNow - this.startTime, 2, false));
            }
        }

        public void NotifyStepRunning(string name, long stepId, DateTime startTime)
        {
            // Entries are appended without a duplicate check, so the same stepId can appear more
            // than once.
            items.Add(new Item(name, stepId, startTime));
        }

        public void NotifyStepEnded(long stepId, DateTime endDate)
        {
            if (items.Count > 0)
            {
                // Searches from the newest entry, so with duplicate ids the latest start is closed
                // first, and only one entry is removed. Example: a child started at 10:00 and
                // ended at 10:05 adds 5 minutes to childDuration. An unknown stepId changes
                // nothing.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item item = items[i];
                    if (item.StepId == stepId)
                    {
                        childDuration = childDuration + (endDate - item.StartTime);
                        items.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
}
