using System;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>How the server treats a registered instance queue.</summary>
    [Flags]
    public enum ActivityQueueServiceFlags
    {
        None = 0,

        /// <summary>The queue's record is removed when the instance ends.</summary>
        RemoveEntryWhenInstanceCompleted = 1
    }

    /// <summary>
    /// Keeps, in the workflow database, the workflow queues on which instances wait for a message
    /// from outside (for example the answer of an invoked workflow).
    /// </summary>
    public interface IInstanceQueueService
    {
        InstanceQueueToken RegisterInstanceQueue(int workflowId, Guid instanceId, Guid queueName, string activityName,
                                                 string queueType, string queueData, DateTime? expirationTime, ActivityQueueServiceFlags flags);

        void DeleteInstanceQueue(long queueId);
    }

    /// <summary>A registered instance queue: its record's id and the workflow queue's name.</summary>
    [Serializable]
    public class InstanceQueueToken
    {
        public long QueueId { get; set; }

        public Guid QueueName { get; set; }
    }

    /// <summary>The queues of an instance whose records go when the instance ends; kept on the root activity.</summary>
    [Serializable]
    public class InstanceQueueTokenCollection : Collection<InstanceQueueToken>
    {
        public static readonly DependencyProperty InstanceQueueTokenCollectionProperty =
            DependencyProperty.RegisterAttached("InstanceQueueTokenCollection", typeof(InstanceQueueTokenCollection), typeof(InstanceQueueTokenCollection));
    }
}
