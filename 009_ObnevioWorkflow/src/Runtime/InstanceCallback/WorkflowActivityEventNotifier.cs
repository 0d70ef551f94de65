/*
 * Builds a notification from the identity of a waiting activity plus a payload, and sends it to an
 * INotificationService through QueuedServices at an address cut from a published queue address. A
 * failed send goes to the error callback when one was given, and otherwise propagates to the
 * caller. The notifier holds only the address and the callback, so one instance can send any
 * number of notifications.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Objects.Subscriber;

namespace Obnevio.Workflow.Runtime.InstanceCallback
{
    /// <summary>The queue of one waiting activity of a workflow instance.</summary>
    internal sealed class WorkflowActivityToken
    {
        public WorkflowActivityToken(int workflowId, Guid instanceId, Guid queueName)
        {
            WorkflowId = workflowId;
            InstanceId = instanceId;
            QueueName = queueName;
        }

        /// <summary>
        /// The three values are fixed at construction and copied field by field into each
        /// notification that SendData builds.
        /// </summary>
        public int WorkflowId { get; private set; }

        public Guid InstanceId { get; private set; }

        public Guid QueueName { get; private set; }
    }

    /// <summary>
    /// Sends activity notifications to the notification service of the server at a queue address
    /// as the server publishes it ("&lt;transport security&gt;|&lt;address&gt;").
    /// </summary>
    internal sealed class WorkflowActivityEventNotifier : IDisposable
    {
        private readonly string address;
        private readonly Action<Exception> onError;

        private WorkflowActivityEventNotifier(string address, Action<Exception> onError)
        {
            this.address = address;
            this.onError = onError;
        }

        /// <summary>Without onError a failed send throws.</summary>
        public static WorkflowActivityEventNotifier CreateFromQueueAddress(string queueAddress, Action<Exception> onError)
        {
            // Keeps everything after the first '|': "A|B" gives "B" and "A|B|C" gives "B|C". With
            // no '|', IndexOf returns -1, so Substring(0) keeps the whole string. A null
            // queueAddress throws here.
            return new WorkflowActivityEventNotifier(queueAddress.Substring(queueAddress.IndexOf('|') + 1), onError);
        }

        public void SendData(WorkflowActivityToken token, string xml, Dictionary<string, object> tokens, string message, string notificationType)
        {
            var details = new WorkflowNotificationDetails
            {
                WorkflowId = token.WorkflowId,
                InstanceId = token.InstanceId,
                QueueName = token.QueueName.ToString(),
                NotificationType = notificationType,
                NotificationMessage = message,
                Xml = xml,
                Tokens = tokens
            };
            try
            {
                QueuedServices.Send<INotificationService>(address, service => service.NotifyActivity(details));
            }
            catch (Exception error) when (onError != null)
            {
                onError(error);
            }
        }

        /// <summary>
        /// Holds no resources, so disposing does nothing and the notifier stays usable.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
