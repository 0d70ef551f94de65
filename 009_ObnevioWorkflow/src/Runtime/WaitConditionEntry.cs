using System;
using System.Workflow.Activities;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Describes a condition that a workflow instance is waiting on.
    /// </summary>
    class WaitConditionEntry
    {
        /// <summary>
        /// The type of notification, which can be a polling interval, a queue event, or an EventArg event.
        /// </summary>
        public WaitConditionEntryType EntryType { get; set; }

        /// <summary>
        /// Gets or sets the InstanceId.
        /// </summary>
        public Guid InstanceId { get; set; }

        /// <summary>
        /// Specifies the name of the queue to which the notification event is being sent.
        /// </summary>
        public Guid QueueName { get; set; }
    }
}
