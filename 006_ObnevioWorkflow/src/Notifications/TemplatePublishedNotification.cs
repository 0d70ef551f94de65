using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Notifications
{
    /// <summary>A workflow was published as a template (new, or over a template the server had).</summary>
    public class TemplatePublishedNotification : DesignerNotification
    {
        public TemplatePublishedNotification(TemplateWorkflow template, bool createdNew)
        {
            this.WorkflowObject = template;
            this.CreatedNew = createdNew;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.BlueprintPublished; }
        }

        public TemplateWorkflow WorkflowObject { get; private set; }
        public bool CreatedNew { get; private set; }
    }
}
