using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// Represents a parameter that is passed from a Starting Workflow Properties
    /// provider to a Obnevio Workflow Processes.
    /// </summary>
    [ComVisible(false)]
    public class StartingWorkflowParameter
    {
        /// <summary>
        /// Name and untyped value pair passed to a workflow process when it starts.
        /// </summary>
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
