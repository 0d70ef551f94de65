/*
 * Describes a workflow-runtime timer whose queue name is passed in separately, so the queue can
 * differ from the subscription id handed to the base.
 */
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Deadline
{
    [System.Serializable]
    public class AltRouteTimerEventSubscription : TimerEventSubscription
    {
        public AltRouteTimerEventSubscription(
            System.Guid queueName, 
            System.Guid subscriptionId, 
            System.Guid workflowInstanceId, 
            System.DateTime expiresAt)
            : base(subscriptionId, workflowInstanceId, expiresAt)
        {
            QueueName = queueName;
        }
    }
}
