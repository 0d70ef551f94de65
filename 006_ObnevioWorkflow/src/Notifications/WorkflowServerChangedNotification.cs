namespace Obnevio.Workflow.Notifications
{
    /// <summary>The designer now works with another workflow server.</summary>
    public class WorkflowServerChangedNotification : DesignerNotification
    {
        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.ServerStateChanged; }
        }
    }
}
