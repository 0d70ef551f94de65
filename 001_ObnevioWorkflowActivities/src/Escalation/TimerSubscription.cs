/*
 * Timer subscription whose queue name is set separately from its subscription id, so the firing is
 * delivered to a caller-chosen workflow queue.
 */
using System;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Escalation
{
  [Serializable]
  public class TimerSubscription : TimerEventSubscription
  {
    public TimerSubscription(Guid queueName, Guid subscriptionId, Guid workflowInstanceId, DateTime expiresAt)
      : base(subscriptionId, workflowInstanceId, expiresAt)
    {
      // Boxes the Guid so it can be stored as the IComparable queue name.
      this.QueueName = (IComparable) queueName;
    }

    public TimerSubscription(IComparable queueName, Guid subscriptionId, Guid workflowInstanceId, DateTime expiresAt)
      : base(subscriptionId, workflowInstanceId, expiresAt)
    {
      this.QueueName = queueName;
    }
  }
}
