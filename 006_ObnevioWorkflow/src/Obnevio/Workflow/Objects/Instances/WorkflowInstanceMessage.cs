using System;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects.Instances
{
    public enum WorkflowInstanceMessageType
    {
        ActivityStatus,
        CompositeActivityStart,
        CompositeActivityExit,
        BusinessProcessStepMessage,
    }

    /// <summary>How an activity of an instance stands (the close status tracking keeps: 0 open, 1 closed, 2 cancelled).</summary>
    public enum WorkflowActivityStatus
    {
        Running = 0,
        Finished = 1,
        Canceled = 2,
        Completed = 3,
    }

    /// <summary>What the server's tracking recorded of one activity of a workflow instance.</summary>
    public class WorkflowInstanceMessage
    {
        public WorkflowInstanceMessageType MessageType { get; protected set; }

        public string ActivityName { get; protected set; }

        public long ActivityId { get; protected set; }

        /// <summary>When it happened (UTC).</summary>
        public DateTime Timestamp { get; protected set; }
    }

    /// <summary>An activity's run: started at Timestamp, ended at EndTime (null while it runs).</summary>
    public class WorkflowInstanceActivityStatusMessage : WorkflowInstanceMessage
    {
        internal WorkflowInstanceActivityStatusMessage(ActivityDetail detail)
        {
            this.MessageType = WorkflowInstanceMessageType.ActivityStatus;
            this.ActivityName = detail.Name;
            this.ActivityId = detail.ActivityId;
            this.Timestamp = detail.StartTime;
            this.Status = (WorkflowActivityStatus)detail.ActivityStatusFlag;
            this.EndTime = this.Status == WorkflowActivityStatus.Running ? (DateTime?)null : detail.EndTime;
            this.WorkTime = detail.WorkTime;
        }

        public WorkflowActivityStatus Status { get; private set; }

        public DateTime? EndTime { get; private set; }

        public TimeSpan? WorkTime { get; private set; }
    }

    /// <summary>A business process step that an activity of the instance stands for.</summary>
    public class WorkflowInstanceBusinessProcessStepMessage : WorkflowInstanceMessage
    {
        public long StepId { get; private set; }
    }
}
