using System;
using System.Workflow.ComponentModel;
using System.ServiceModel;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    /// <summary>
    /// Synchronize data between the runtime and the designer
    /// </summary>
    [Serializable]
    public class SyncableInvokeRuntimeData
    {
        //------------------------------
        // Holder for the ID of the transient queue that was created to listen and respond to asynchronous
        // invocations.
        //
        // This needs to be a GUID since the transient queue was created with it as its name.
        private Guid queueName = Guid.NewGuid();

        private DateTime startTimeUTC = DateTime.UtcNow;

        /// <summary>
        /// Negative one means no queue id has been assigned yet.
        /// </summary>
        private Int64 queueId = -1;

        public Guid QueueName
        {
            get { return queueName; }
            set { queueName = value; }
        }

        public DateTime StartTimeUTC
        {
            get { return startTimeUTC; }
            set { startTimeUTC = value; }
        }

        public Int64 QueueId
        {
            get { return queueId; }
            set { queueId = value; }
        }
    }
}
