using System;

namespace Obnevio.Workflow.Runtime.InstanceCallback
{
    /// <summary>
    /// Context required to process a callback
    /// </summary>
    public class CustomInstanceCallbackContext
    {
        /// <summary>
        /// Gets or sets exception if any, that occured while running the workflow instance
        /// </summary>
        public Exception Error { get; set; }

        /// <summary>
        /// Gets or sets user declared data
        /// </summary>
        public string UserData { get; set; }

        /// <summary>
        /// Gets or sets Id of the instance whose results have to be sent to the queue
        /// </summary>
        public Guid CompletedInstanceId { get; set; }

        /// <summary>
        /// Fully qualified name of the completed workflow
        /// </summary>
        public string WorkflowDisplayName { get; set; }

        /// <summary>
        /// Version of completed workflow
        /// </summary>
        public int WorkflowId { get; set; }

        /// <summary>
        /// Gives results if the workflow instance has either completed or faulted.
        /// </summary>
        public bool CompletedSuccessfully { get; set; }

        /// <summary>
        /// Reason to terminate the workflow instance
        /// </summary>
        public string TerminationReason { get; set; }

        /// <summary>
        /// Out parameters of the workflow instance
        /// </summary>
        public string OutputParameterXml { get; set; }
    }
}
