using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.Subscriber
{
    public partial class WorkflowSubscriber
    {
        /// <summary>The wait conditions that instances hold on an entry of a repository.</summary>
        public List<WaitCondition> GetSubscriberConditions(string subscriberName, int entryId, string repository)
        {
            return GetSubscriberConditions(subscriberName, entryId, repository, false);
        }

        /// <summary>
        /// The wait conditions on an entry of a repository, with their XML: those whose primary entry
        /// it is, or for parent conditions (on a folder the entries are in) every condition naming it.
        /// </summary>
        public List<WaitCondition> GetSubscriberConditions(string subscriberName, int entryId, string repository, bool forParentCondition)
        {
            var data = new ItemData(KnownTransfer.SubscriberConditions);
            data.SetParameter(ParameterSet.IdParameter, entryId);
            data.SetParameter("Repository", repository);
            data.SetParameter("Subscriber", subscriberName);
            data.SetParameter("LoadValues", true);
            data.SetParameter("Flag", !forParentCondition);
            var conditions = new List<WaitCondition>();
            foreach (SubscriberCondition condition in Connection.TransferItems<SubscriberCondition>(data))
            {
                conditions.Add(new WaitCondition(condition, Connection.ConnectionResults.NotificationQueueAddress));
            }
            return conditions;
        }
    }
}

namespace Obnevio.Workflow.Objects
{
    using Obnevio.Workflow.Objects.Subscriber;

    /// <summary>
    /// A condition that a waiting instance holds on an entry; the subscriber evaluates it on the
    /// entry's events and tells the server's notification queue what became of it.
    /// </summary>
    public class WaitCondition
    {
        private readonly SubscriberCondition condition;
        private readonly string notificationQueueAddress;

        internal WaitCondition(SubscriberCondition condition, string notificationQueueAddress)
        {
            this.condition = condition;
            this.notificationQueueAddress = notificationQueueAddress;
        }

        public long ConditionId { get { return this.condition.ConditionId; } }

        public Guid InstanceId { get { return this.condition.WorkflowInstanceId; } }

        public string ActivityName { get { return this.condition.ActivityName; } }

        public int EntryId { get { return this.condition.EntryId; } }

        public string ConditionXml { get { return this.condition.ConditionXml; } }

        public void NotifyConditionSatisfied(string userName, string userSid, long eventId)
        {
            var data = new ConditionNotificationData { UserName = userName, UserSID = userSid, EventId = eventId };
            Notify(service => service.NotifyCondition(this.condition.WorkflowId, ConditionId, data));
        }

        public void NotifyEntryDeleted()
        {
            Notify(service => service.NotifyEntryDeleted(this.condition.WorkflowId, EntryId, this.condition.Repository, null));
        }

        public void NotifyEntryDeleted(string userName, string userSid, long eventId)
        {
            var data = new ConditionNotificationData { UserName = userName, UserSID = userSid, EventId = eventId };
            Notify(service => service.NotifyEntryDeleted(this.condition.WorkflowId, EntryId, this.condition.Repository, data));
        }

        public void NotifyEntryMoved(int oldParentId, int newParentId)
        {
            Notify(service => service.NotifyEntryMoved(ConditionId, oldParentId, newParentId, null));
        }

        private void Notify(Action<INotificationService> call)
        {
            QueuedServices.Send(this.notificationQueueAddress, call);
        }
    }
}
