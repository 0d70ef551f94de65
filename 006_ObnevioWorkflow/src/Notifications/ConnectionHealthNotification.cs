

/*
 * Describes a change in whether the workflow server can be reached; the notification type follows
 * IsHealthy.
 */
namespace Obnevio.Workflow.Notifications
{
    /// <summary>The workflow server became reachable again, or stopped being so.</summary>
    public class ConnectionHealthNotification : DesignerNotification
    {
        public ConnectionHealthNotification(bool healthy)
        {
            this.IsHealthy = healthy;
        }

        public bool IsHealthy { get; private set; }

        public override DesignerNotificationType Type
        {
            // The type is derived on each read: true gives QueueServerConnected and false gives
            // QueueServerDisconnected.
            get { return this.IsHealthy ? DesignerNotificationType.QueueServerConnected : DesignerNotificationType.QueueServerDisconnected; }
        }
    }
}
