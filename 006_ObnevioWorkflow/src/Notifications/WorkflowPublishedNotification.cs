using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Notifications
{
    /// <summary>A workflow was published (new, or a new version of one the server had).</summary>
    public class WorkflowPublishedNotification : DesignerNotification
    {
        public WorkflowPublishedNotification(PublishedWorkflow workflow, bool createdNew)
        {
            this.WorkflowObject = workflow;
            this.CreatedNew = createdNew;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.WorkflowPublished; }
        }

        public PublishedWorkflow WorkflowObject { get; private set; }
        public bool CreatedNew { get; private set; }

        /// <summary>Whether the publish was asked for by running the workflow.</summary>
        public bool PublishedFromRunWorkflow { get; set; }
    }
}
