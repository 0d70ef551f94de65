using System;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The state of a workflow instance that was asked for is not in the workflow database.
    /// </summary>
    [Serializable]
    public class WorkflowNotPersistedException : Exception
    {
        public WorkflowNotPersistedException(string message, Guid instanceId, int ownerId)
            : base(message)
        {
            this.InstanceId = instanceId;
            this.OwnerId = ownerId;
        }

        public Guid InstanceId { get; private set; }

        /// <summary>The workflow whose runtime asked for the instance.</summary>
        public int OwnerId { get; private set; }
    }
}
