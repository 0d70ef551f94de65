/*
 * Receives workflow notifications over WCF and routes each one to the matching workflow runtime,
 * workflow instance or subscriber system. One service object handles calls concurrently. Each
 * public method therefore wraps its work in an interlocked increment and decrement of the static
 * NotificationsInProgress counter, which NotificationServiceHost polls during shutdown. Condition
 * and entry-deleted notifications go to the runtime's ISubscriberConditionService, and entry moves
 * go to the SubscriberSystem. Activity notifications become NotificationEventData queued on a
 * specific instance's queue. Exceptions are logged and never returned to the sender.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using System.ServiceModel;
using Obnevio.Workflow.Common.ErrorHandling;
using System.Workflow.Runtime;
using Obnevio.Workflow.BusinessProcess;
using System.Threading;
using Queue = Obnevio.Workflow.Runtime.QueueName;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// Single plus Multiple means one shared object serves concurrent calls. Its only shared state
    /// is the interlocked counter and the SubscriberSystem property.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class NotificationService : INotificationService
    {
        /// <summary>
        /// A count of how many notications are in progress.
        /// </summary>
        public static int NotificationsInProgress;

        /// <summary>
        /// Gets or sets the object for posting to the workflow runtime.
        /// </summary>
        public SubscriberSystem SubscriberSystem
        {
            // Set by NotificationServiceHost before the host opens; if it is still null,
            // InternalNotifyEntryMoved fetches it from ServerApplication on first use.
            get;
            set;
        }

        /// <summary>
        /// Implements INotificationService interface
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="conditionId"></param>
        /// <param name="data"></param>
        public void NotifyCondition(int workflowId, long conditionId, object data)
        {
            // Incremented before the try so the finally always balances it; the shutdown wait
            // continues while this is above zero.
            Interlocked.Increment(ref NotificationService.NotificationsInProgress);
            try
            {
                WfLog.Trace("Notifying workflow runtime about an event. Workflow: {0}, ConditionId: {1}, Data: {2}", workflowId, conditionId, data);
                // Errors are logged under the Communication category and swallowed, so the sender
                // is not told that the notification failed.
                NotifyConditionSatisfied(workflowId, conditionId, data);
            }
            catch (Exception error)
            {
                WfLog.HandleException(error, "Communication");
            }
            finally
            {
                Interlocked.Decrement(ref NotificationService.NotificationsInProgress);
            }
        }

        /// <summary>
        /// Implements INotificationService interface
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="entryId"></param>
        /// <param name="repository"></param>
        /// <param name="data"></param>
        public void NotifyEntryDeleted(int workflowId, int entryId, string repository, object data)
        {
            Interlocked.Increment(ref NotificationService.NotificationsInProgress);
            try
            {
                this.InternalNotifyEntryDeleted(workflowId, entryId, repository, data);
            }
            catch (Exception error)
            {
                WfLog.HandleException(error, "Communication");
            }
            finally
            {
                Interlocked.Decrement(ref NotificationService.NotificationsInProgress);
            }
        }

        /// <summary>
        /// Implements INotificationService interface
        /// </summary>
        /// <param name="notificationDetails"></param>
        public void NotifyActivity(WorkflowNotificationDetails notificationDetails)
        {
            Interlocked.Increment(ref NotificationService.NotificationsInProgress);
            try
            {
                // InternalNotifyActivity catches its own errors, so this catch sees only failures
                // raised outside that handling.
                this.InternalNotifyActivity(notificationDetails);
            }
            catch (Exception error)
            {
                WfLog.HandleException(error, "Communication");
            }
            finally
            {
                Interlocked.Decrement(ref NotificationService.NotificationsInProgress);
            }
        }

        /// <summary>
        /// Implements INotificationService interface
        /// </summary>
        /// <param name="conditionId"></param>
        /// <param name="oldParentId"></param>
        /// <param name="newParentId"></param>
        /// <param name="data"></param>
        public void NotifyEntryMoved(long conditionId, int oldParentId, int newParentId, object data)
        {
            Interlocked.Increment(ref NotificationService.NotificationsInProgress);
            try
            {
                this.InternalNotifyEntryMoved(conditionId, oldParentId, newParentId, data);
            }
            catch (Exception error)
            {
                WfLog.HandleException(error, "Communication");
            }
            finally
            {
                Interlocked.Decrement(ref NotificationService.NotificationsInProgress);
            }
        }

        /// <summary>
        /// Queues an item for processing. If a workflow is in idle state, it will be tried notified to start processing immediately.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="queueName"></param>
        /// <param name="item"></param>
        private static void QueueInstanceItem(WorkflowInstance instance, Queue queueName, object item)
        {
            try
            {
                // EnqueueItemOnIdle waits for the instance to go idle before delivering the item;
                // the two nulls supply no pending work item.
                instance.EnqueueItemOnIdle(queueName, item, null, null);
            }
            catch (Exception ex)
            {
                bool writeWarning = true;
                // The recovery is chosen by message text: only an error whose message contains
                // EnqueueItemOnIdle leads to a Resume followed by one more EnqueueItemOnIdle.
                if (ex.Message != null && ex.Message.Contains("EnqueueItemOnIdle"))
                {
                    //workflow instance is completed. Try to resume the workflow instance.
                    try
                    {
                        instance.Resume(); 
                        instance.EnqueueItemOnIdle(queueName, item, null, null);
                        writeWarning = false;
                    }
                    catch (Exception x)
                    {
                        WfLog.Trace(x);
                    }
                }

                // If the resume path was not tried or did not succeed, a plain EnqueueItem is
                // attempted, which delivers without waiting for idle.
                if (writeWarning)
                {
                    try
                    {
                        instance.EnqueueItem(queueName, item, null, null);
                        writeWarning = false;
                    }
                    catch (Exception x)
                    {
                        WfLog.Trace(x);
                    }
                }

                if (writeWarning)
                {
                    // The bare throw rethrows the original EnqueueItemOnIdle exception; the errors
                    // from the later attempts were only traced.
                    throw;
                }
            }
        }
        /// <summary>
        /// Create an event data for the given notification details structure.
        /// </summary>
        /// <param name="notificationDetails"></param>
        /// <returns></returns>
        private static NotificationEventData CreateEventData(WorkflowNotificationDetails notificationDetails)
        {
            // Copies the notification fields one for one, with Xml becoming NotificationXml and
            // ManualOverride becoming IsManualOverride.
            return new NotificationEventData
            {
                NotificationError = notificationDetails.NotificationError,
                NotificationMessage = notificationDetails.NotificationMessage,
                TerminatingError = notificationDetails.TerminatingError,
                NotificationXml = notificationDetails.Xml,
                Tokens = notificationDetails.Tokens,
                IsManualOverride = notificationDetails.ManualOverride,
                NotificationType = notificationDetails.NotificationType,
            };
        }

        /// <summary>
        /// Signals an event to the appropriate workflow.
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="conditionId"></param>
        /// <param name="data"></param>
        private void NotifyConditionSatisfied(int workflowId, long conditionId, object data)
        {
            // A missing runtime, or a runtime without ISubscriberConditionService, turns the
            // notification into a silent no-op.
            WorkflowRuntime workflow = WorkflowManager.GetWorkflowRuntime(workflowId);
            if (workflow != null)
            {
                ISubscriberConditionService conditionService = workflow.GetService<ISubscriberConditionService>();
                if (conditionService != null)
                {
                    conditionService.NotifyConditionSatisfied(conditionId, data);
                }
            }
        }

        /// <summary>
        /// Passes the given notification details to the appropriate workflow and activity.
        /// </summary>
        /// <param name="notificationDetails"></param>
        private void InternalNotifyActivity(WorkflowNotificationDetails notificationDetails)
        {
            // Declared outside the try so the catch can add the display name whenever the runtime
            // was found before the failure.
            string workflowDisplayName = string.Empty;
            try
            {
                WorkflowRuntime workflow = WorkflowManager.GetWorkflowRuntime(notificationDetails.WorkflowId);
                if (workflow == null)
                {
                    // A missing runtime raises ObnevioException with code 1 and a missing instance
                    // with code 2, both under NSA, so both reach the same annotated error path
                    // below.
                    throw new ObnevioException(string.Format("The workflow runtime with id '{0}' could not be found.", notificationDetails.WorkflowId), 1, "NSA");
                }
                workflowDisplayName = workflow.GetDisplayName();

                WorkflowInstance instance = workflow.GetWorkflow(notificationDetails.InstanceId);
                if (instance == null)
                {
                    throw new ObnevioException(string.Format("The workflow instance with id '{0}' could not be found.", notificationDetails.InstanceId), 2, "NSA");
                }

                Queue queue = new Queue(notificationDetails.QueueName);

                NotificationEventData data = CreateEventData(notificationDetails);
                // A failure from every enqueue attempt surfaces here and lands in the catch below.
                QueueInstanceItem(instance, queue, data);
            }
            catch (Exception exception)
            {
                // The exception is tagged with the instance id, queue and workflow id, plus the
                // display name when it was obtained. It is then passed to HandleActivityError and
                // not rethrown.
                exception.Data["InstanceId"] = notificationDetails.InstanceId;
                exception.Data["Queue"] = notificationDetails.QueueName;
                exception.Data["WorkflowId"] = notificationDetails.WorkflowId;
                if (!string.IsNullOrEmpty(workflowDisplayName))
                {
                    exception.Data["Workflow"] = workflowDisplayName;
                }

                WfLog.HandleActivityError(exception);
            }
        }

        /// <summary>
        /// Notifies subscriber system that an entry is moved. Called by various notification service methods.
        /// </summary>
        /// <param name="conditionId"></param>
        /// <param name="oldParentId"></param>
        /// <param name="newParentId"></param>
        /// <param name="data"></param>
        private void InternalNotifyEntryMoved(long conditionId, int oldParentId, int newParentId, object data)
        {
            // Fetched lazily when the host did not supply one; if this lookup also returns null,
            // the move notification is dropped.
            if (this.SubscriberSystem == null)
            {
                this.SubscriberSystem = ServerApplication.GetSystem<SubscriberSystem>();
            }

            if (this.SubscriberSystem != null)
            {
                this.SubscriberSystem.NotifyEntryMoved(conditionId, oldParentId, newParentId, data);
            }
        }

        /// <summary>
        /// Notifies a workflow instances that an entry has been deleted.
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="entryId"></param>
        /// <param name="repository"></param>
        /// <param name="data"></param>
        private void InternalNotifyEntryDeleted(int workflowId, int entryId, string repository, object data)
        {
            // Like NotifyConditionSatisfied, this does nothing when the runtime or its condition
            // service cannot be found.
            WorkflowRuntime workflow = WorkflowManager.GetWorkflowRuntime(workflowId);
            if (workflow != null)
            {
                ISubscriberConditionService conditionService = workflow.GetService<ISubscriberConditionService>();
                if (conditionService != null)
                {
                    conditionService.NotifyEntryDeleted(entryId, repository, data);
                }
            }
        }

    }
}
