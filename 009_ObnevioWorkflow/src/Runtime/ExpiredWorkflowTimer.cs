using System;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Represents an expired timer for a workflow instance.
    /// </summary>
	public struct ExpiredWorkflowTimer
	{
		/// <summary>
		/// The constructor copies all three values unchecked. A default instance has owner 0,
		/// Guid.Empty and DateTime.MinValue.
		/// </summary>
		private int ownerId;
		private Guid instanceId;
		private DateTime expiredAtTime;

        /// <summary>
        /// Creates a new instance of timer expiration information.
        /// </summary>
        /// <param name="ownerId">The owner of the workflow instance.</param>
        /// <param name="instanceId">The workflow instance ID.</param>
        /// <param name="expiredAtTime">The last time at which the instance expired.</param>
        public ExpiredWorkflowTimer(int ownerId, Guid instanceId, DateTime expiredAtTime)
		{
			// This is a struct, so the setters change only the copy they are called on. A copy
			// stored in a collection must be assigned back.
			this.ownerId = ownerId;
			this.instanceId = instanceId;
			this.expiredAtTime = expiredAtTime;
		}

        /// <summary>
        /// The owner of the workflow instance.
        /// </summary>
        public int OwnerId
        {
            get
            {
                return this.ownerId;
            }
            set
            {
                this.ownerId = value;
            }

        }

        /// <summary>
        /// The workflow instance.
        /// </summary>
        public Guid InstanceId
        {
            get
            {
                return this.instanceId;
            }
            set
            {
                this.instanceId = value;
            }
        }

        /// <summary>
        /// The last time at which the instance expired.
        /// </summary>
        public DateTime ExpiredAtTime
        {
            get
            {
                return this.expiredAtTime;
            }
            set
            {
                this.expiredAtTime = value;
            }
        }
	}
}
