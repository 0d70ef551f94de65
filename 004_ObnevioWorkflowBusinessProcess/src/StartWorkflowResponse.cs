using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// Describes the result of starting a Workflow instance.
    /// </summary>
    [ComVisible(false)]
    public class StartWorkflowResponse : IStartWorkflowResponse
    {

        /// <summary>
        /// Describes the returned error code of starting a workflow via the SDK.
        /// </summary>
        public ResponseErrorCode ResponseErrorCode { get; set; }

        /// <summary>
        /// The specific and implementation-specific result returned from Workflow's API when starting a workflow instance.
        /// </summary>
        public int DetailedErrorCode { get; set; }

        /// <summary>
        /// Describes the service or underlying API's startup error in plain text
        /// </summary>
        public string DetailedErrorMessage { get; set; }

        /// <summary>
        /// A string representation of a workflow instance's ID, as returned by Workflow, in plain text.
        /// </summary>
        public string WorkflowInstanceId { get; set; }
    }
}
