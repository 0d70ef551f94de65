/*
 * Reports that published workflows were deleted from the server, passing along the workflows given
 * to the constructor.
 */
using System.Collections.Generic;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Notifications
{
    /// <summary>Published workflows were deleted from the workflow server.</summary>
    public class WorkflowsDeletedNotification : DesignerNotification
    {
        public WorkflowsDeletedNotification(IEnumerable<PublishedWorkflow> workflows)
        {
            this.Workflows = workflows;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.WorkflowsDeleted; }
        }

        /// <summary>
        /// The sequence is stored as passed, so a lazy query runs again each time it is enumerated.
        /// </summary>
        public IEnumerable<PublishedWorkflow> Workflows { get; private set; }
    }
}
