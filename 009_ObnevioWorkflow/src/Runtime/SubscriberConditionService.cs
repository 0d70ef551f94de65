/*
 * Workflow runtime service through which activities register wait conditions and through which
 * outside callers signal them. Create stores a condition for the current workflow instance, and
 * the Link methods attach entries to it. NotifyConditionSatisfied and NotifyEntryDeleted look up
 * the owning instance and queue, then enqueue a report that wakes the waiting activity. When an
 * instance terminates, aborts or completes, its conditions are removed. Each operation uses its
 * own short-lived SubscriberConditionHelper, and the runtime's Name is parsed as the integer
 * workflow id.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using System.Diagnostics;

namespace Obnevio.Workflow.Runtime
{
    class SubscriberConditionService : WorkflowRuntimeService, ISubscriberConditionService
    {
        /// <summary>
        /// Start and OnStarted both call Initialize, and this flag keeps the runtime event handlers
        /// from being attached twice.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// The system is static, so every service instance shares it. It is looked up again on each
        /// access until the lookup returns a non-null value.
        /// </summary>
        static SubscriberConditionSystem system;
        SubscriberConditionSystem System
        {
            get
            {
                if (system == null)
                {
                    system = ServerApplication.GetSystem<SubscriberConditionSystem>();
                }
                return system;
            }
        }

        protected override void Start()
        {
            this.Initialize();
            base.Start();
        }

        protected override void OnStarted()
        {
            this.Initialize();
            base.OnStarted();
        }

        protected override void Stop()
        {
            base.Stop();
        }

        protected void Initialize()
        {
            if (!initialized)
            {
                initialized = true;

                // One handler serves all three events because each event's arguments derive from
                // WorkflowEventArgs.
                Runtime.WorkflowTerminated += new EventHandler<WorkflowTerminatedEventArgs>(Runtime_WorkflowFinished);
                Runtime.WorkflowAborted += new EventHandler<WorkflowEventArgs>(Runtime_WorkflowFinished);
                Runtime.WorkflowCompleted += new EventHandler<WorkflowCompletedEventArgs>(Runtime_WorkflowFinished);
            }
        }

        void Runtime_WorkflowFinished(object sender, WorkflowEventArgs e)
        {
            using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
            {
                // Int32.Parse throws FormatException if the runtime name is not numeric, and the
                // instance's conditions are then not removed.
                int workflowId = Int32.Parse(Runtime.Name);
                helper.Remove(e.WorkflowInstance.InstanceId, workflowId);
            }
        }

        #region ISubscriberConditionService Members

        /// <summary>
        /// The subscription id comes from WorkflowEnvironment, which is only available while code
        /// runs inside a workflow instance. Activities therefore call this from their own
        /// execution.
        /// </summary>
        public long Create(Guid queueId, string conditionXml, string activityName, int primaryEntry, SubscriberConditionType conditionType)
        {
            using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
            {
                Guid subscriptionId = WorkflowEnvironment.WorkflowInstanceId;
                int workflowId = Int32.Parse(Runtime.Name);

                long cid = helper.Create(subscriptionId, workflowId, queueId, conditionXml, activityName, primaryEntry, conditionType);

                // The system can be missing. In that case the cached has-conditions flag is simply
                // not updated.
                SubscriberConditionSystem sys = System;
                if (sys != null)
                {
                    sys.NotifyOfWaitCondition();
                }

                return cid;
            }
        }

        /// <summary>
        /// The primary entry is always linked. The referenced and parent entries are linked only
        /// when they have values, each with its own link type.
        /// </summary>
        public void LinkEntriesToCondition(long conditionId, string repository, int primaryEntry, int? referencedEntry, int? parentEntry)
        {
            using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
            {
                helper.AddEntryToCondition(conditionId, primaryEntry, repository, (int)WaitConditionEntryType.Primary);

                if (referencedEntry.HasValue)
                {
                    helper.AddEntryToCondition(conditionId, referencedEntry.Value, repository, (int)WaitConditionEntryType.Referenced);
                }

                if (parentEntry.HasValue)
                {
                    helper.AddEntryToCondition(conditionId, parentEntry.Value, repository, (int)WaitConditionEntryType.Parent);
                }
            }
        }

        public void LinkEntryToCondition(long conditionId, int entry, string repository, int entryType)
        {
            using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
            {
                helper.AddEntryToCondition(conditionId, entry, repository, entryType);
            }
        }

        /// <summary>
        /// Create a condition context that will notify subscriber when an entry is moved or deleted.
        /// </summary>
        /// <param name="queueId">QueueId for the condition to use</param>
        /// <param name="entryId">Condition source entry</param>
        /// <param name="conditionXml">Condition that will be externalized and sent to subscriber</param>
        /// <param name="activityName">Name of the activity where this condition was created</param>
        public void Create(Guid queueId, int entryId, string repository, string conditionXml, int conditionHint, string activityName)
        {
            // Unlike the other Create overload, this one also writes the entry links. They are
            // written only when a positive id came back, because Create returns 0 when the
            // database supplied no id.
            using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
            {
                long cid = helper.Create(WorkflowEnvironment.WorkflowInstanceId, Int32.Parse(Runtime.Name), queueId, conditionXml, activityName, entryId, SubscriberConditionType.Normal);
                if (cid > 0)
                {
                    helper.AddEntryToCondition(cid, entryId, repository, (int)WaitConditionEntryType.Primary);
                    // conditionHint is used as the parent entry id. A value of 0 or less means no
                    // parent link is written.
                    if (conditionHint > 0)
                    {
                        helper.AddEntryToCondition(cid, conditionHint, repository, (int)WaitConditionEntryType.Parent);
                    }
                }

                // The system is notified even when no id came back.
                SubscriberConditionSystem sys = System;
                if (sys != null)
                {
                    sys.NotifyOfWaitCondition();
                }
            }
        }

        public void Cancel(long conditionId)
        {
            try
            {
                using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
                {
                    helper.Remove(conditionId);
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown only when WfLog.HandleException returns true.
                // Otherwise the cancel failure is absorbed.
                if (WfLog.HandleException(ex, "Communication"))
                    throw;
            }
        }

        public bool NotifyConditionSatisfied(long conditionId, object data)
        {
            WfLog.Trace("Notifying condition {0} with data {1}", conditionId, data.GetType());
            try
            {
                // Notification data is turned into a WaitConditionEvalReport. Any other data type
                // is enqueued unchanged.
                if (data is ComponentModel.DataContracts.ConditionNotificationData)
                {
                    ComponentModel.DataContracts.ConditionNotificationData cnd = (ComponentModel.DataContracts.ConditionNotificationData)data;
                    data = new WaitConditionEvalReport(cnd.Flags, cnd.UserSID, cnd.UserName, cnd.EventId);
                }

                // The subscription was completed, queue the data to the workflow runtime for processing
                using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
                {
                    Guid instanceId, queueId;
                    // A condition id that no longer matches any active instance is only traced,
                    // and the method still returns true. False means an exception occurred.
                    if (helper.RetrieveWorkflowQueue(conditionId, out instanceId, out queueId))
                    {
                        WfLog.Trace("Condition satisified for instance {0} queue {1}", instanceId, queueId);
                        QueueName queue = new QueueName(queueId);
                        // The queue guid is wrapped in QueueName, and its string form is the queue
                        // name inside the instance.
                        Runtime.GetWorkflow(instanceId).EnqueueItem(queue.ToString(), data, null, null);
                    }
                    else
                    {
                        WfLog.Trace("Couldn't find instance for {0}", conditionId);
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
                return false;
            }

            return true;
        }

        public bool NotifyEntryDeleted(int entryId, string repository, object data)
        {
            bool allSuccessful = true;
            try
            {
                WaitConditionEvalReport report = null;
                if (data is ComponentModel.DataContracts.ConditionNotificationData)
                {
                    ComponentModel.DataContracts.ConditionNotificationData cnd = (ComponentModel.DataContracts.ConditionNotificationData)data;
                    report = new WaitConditionEvalReport(cnd.Flags, cnd.UserSID, cnd.UserName, cnd.EventId);
                    data = report;
                }

                // A report is always built, even when the data was not notification data, because
                // only the report is enqueued and it must carry the EntryDeleted flag.
                if (report == null)
                {
                    report = new WaitConditionEvalReport();
                }

                report.SetFlag(WaitConditionEvalFlags.EntryDeleted, true);

                int workflowId = Int32.Parse(Runtime.Name);

                // retrieve conditions
                using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
                {
                    // Tracks the queues that have already received an item, so each queue gets at
                    // most one report even when it is linked through several entries.
                    HashSet<Guid> pushedNotifications = new HashSet<Guid>();
                    List<WaitConditionEntry> conditionsInfo = new List<WaitConditionEntry>(
                        helper.RetrieveConditionsToProcessForDeletedEntry(entryId, repository, workflowId));

                    foreach (WaitConditionEntry entry in conditionsInfo)
                    {
                        // skip notification for parent notifications
                        if (entry.EntryType == WaitConditionEntryType.Parent)
                        {
                            continue;
                        }

                        // Example: the rows (A, q1, Primary), (A, q1, Referenced) and (B, q2,
                        // Parent) enqueue exactly once, to q1.
                        if (pushedNotifications.Add(entry.QueueName))
                        {
                            try
                            {
                                QueueName q = new QueueName(entry.QueueName);
                                Runtime.GetWorkflow(entry.InstanceId).EnqueueItem(q.ToString(), report, null, null);
                            }
                            catch (InvalidOperationException ioex)
                            {
                                // this is thrown if queue was disposed of or the instance is terminated
                                // no need to marked it as a global error
                                WfLog.Trace(ioex);
                                // One failed enqueue does not stop the loop, but the overall
                                // result becomes false.
                                allSuccessful = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure ends processing. It is logged but not rethrown, whatever
                // HandleException returns.
                WfLog.HandleException(ex, "Communication");
                allSuccessful = false;
            }
            return allSuccessful;
        }

        /// <summary>
        /// Retrieve the existing conditions for workflow instances
        /// </summary>
        /// <param name="entryId">EntryId relevant for the conditions</param>
        /// <returns>List of conditions for the entry</returns>
        public IEnumerable<ComponentModel.DataContracts.SubscriberCondition> RetrieveConditions(int entryId, string repository)
        {
            // The helper is disposed before the list reaches the caller, which is fine because the
            // list is already filled.
            try
            {
                using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
                {
                    return helper.RetrieveConditions(entryId, repository);
                }
            }
            catch (Exception ex)
            {
                if (WfLog.HandleException(ex, "Communication"))
                    throw;
            }

            // Reached only when an exception was absorbed, so callers get an empty list instead of
            // null.
            return new List<ComponentModel.DataContracts.SubscriberCondition>();
        }

        #endregion ISubscriberConditionService Members
    }
}
