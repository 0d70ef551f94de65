using System;
using System.Drawing;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.ComponentModel.Search
{
    /// <summary>One line of an instance's activity log: an activity's run as the tracking recorded it.</summary>
    public class ActivityLogInfo
    {
        public ActivityLogInfo(string name, string typeName, DateTime startTime, DateTime? endTime, WorkflowActivityStatus status, Image icon, long activityId, TimeSpan? workTime)
        {
            this.Name = name;
            this.TypeName = typeName;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Status = status;
            this.Icon = icon;
            this.ActivityId = activityId;
            this.WorkTime = workTime;
        }

        public string Name { get; private set; }

        public string TypeName { get; private set; }

        public DateTime StartTime { get; private set; }

        /// <summary>Null while the activity runs.</summary>
        public DateTime? EndTime { get; private set; }

        public WorkflowActivityStatus Status { get; private set; }

        public Image Icon { get; private set; }

        public long ActivityId { get; private set; }

        public TimeSpan? WorkTime { get; private set; }

        /// <summary>How long the activity ran (so far, while it runs).</summary>
        public TimeSpan Duration
        {
            get { return (this.EndTime ?? DateTime.UtcNow) - this.StartTime; }
        }

        /// <summary>Whether the log marks the line (an activity that took long).</summary>
        public bool IsInteresting { get; set; }

        /// <summary>Whether the activity was made while the instance ran (it is not on the workflow as designed).</summary>
        public bool IsDynamicActivity { get; set; }

        public bool IsComposite { get; set; }
    }
}
