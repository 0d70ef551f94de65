/*
 * Runs an escalation at workflow run time. The first child, a plain SequenceActivity, starts at
 * once; the other children are subscriptions fed by one workflow queue owned by this activity.
 * Execute creates a new queue name, subscribes itself and its subscribing children, then starts
 * the first child. Each queue item carries a subscription Guid, and the queue handler starts the
 * child with the matching SubscriptionId in a new execution context. The status-change handler
 * completes each finished child context and resubscribes that child while the first child is still
 * running. This activity closes once the first child is closed and no child contexts remain.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Activities;
using System.Workflow.Runtime;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Escalation
{
    public class EventSequenceActivity :
        CompositeActivity,
        IEventActivity,
        IActivityEventListener<QueueEventArgs>,
        IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        internal const string OptionsPropertyName = "Options";
        internal const string RuntimeDataPropertyName = "RuntimeData";
        /// <summary>
        /// Options is registered with Metadata options, so it is a design-time setting. RuntimeData
        /// is per-run state: it is set in Execute and removed in OnClosed.
        /// </summary>
        private static DependencyProperty OptionsProperty;
        private static DependencyProperty RuntimeDataProperty;

        static EventSequenceActivity()
        {
            OptionsProperty = DependencyProperty.Register(
                OptionsPropertyName, typeof(EventSequenceOptions), typeof(EventSequenceActivity),
                new PropertyMetadata(DependencyPropertyOptions.Metadata));
            RuntimeDataProperty = DependencyProperty.Register(
               RuntimeDataPropertyName, typeof(EventSequenceData), typeof(EventSequenceActivity));
        }

        public EventSequenceActivity()
        {
        }

        #region IEventActivity Members

        IComparable IEventActivity.QueueName
        {
            get
            {
                // Only valid after Execute has assigned RuntimeData.
                return RuntimeData.QueueName;
            }
        }

        #endregion

        public EventSequenceOptions Options
        {
            get
            {
                return (EventSequenceOptions)GetValue(OptionsProperty);
            }
            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        internal EventSequenceData RuntimeData
        {
            get
            {
                return (EventSequenceData)GetValue(RuntimeDataProperty);
            }
            set
            {
                SetValue(RuntimeDataProperty, value);
            }
        }

        void IEventActivity.Subscribe(
            ActivityExecutionContext parentContext,
            IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            // create the workflow queue based on the RuntimeData
            WorkflowQueuingService qService =
                parentContext.GetService<WorkflowQueuingService>();
            WorkflowQueue queue;
            // Reuses an existing queue. Unsubscribe leaves the queue in place, so a later
            // Subscribe with the same name finds it.
            if (qService.Exists(((IEventActivity)this).QueueName))
            {
                queue = qService.GetWorkflowQueue(((IEventActivity)this).QueueName);
            }
            else
            {
                // The second argument false creates a non-transactional queue.
                queue = qService.CreateWorkflowQueue(((IEventActivity)this).QueueName, false);
            }
            // This activity registers itself, not parentEventHandler, so queue items arrive at the
            // QueueEventArgs OnEvent below.
            queue.RegisterForQueueItemAvailable(this, this.QualifiedName);

            // subscribe every child that is an event driven subscription
            foreach (Activity child in EnabledActivities)
            {
                // Only children that are both IEventActivity and ISubscription are subscribed, and
                // the caller's context and handler are passed through to them.
                if (child is IEventActivity && child is ISubscription)
                {
                    IEventActivity childEvent = (IEventActivity)child;
                    childEvent.Subscribe(parentContext, parentEventHandler);
                }
            }
        }

        void IEventActivity.Unsubscribe(
            ActivityExecutionContext parentContext,
            IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            foreach (Activity child in EnabledActivities)
            {
                // Unlike Subscribe, every IEventActivity child is unsubscribed, whether or not it
                // is an ISubscription.
                if (child is IEventActivity)
                {
                    IEventActivity childEvent = (IEventActivity)child;
                    childEvent.Unsubscribe(parentContext, parentEventHandler);
                }
            }

            // we don't delete the queue since we could return at some later point in the execution stream
        }

        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;

            // Starts as true, so with no enabled children nothing is ever dequeued.
            bool firstChildIsClosed = true;

            if (EnabledActivities.Count > 0)
            {
                firstChildIsClosed = (EnabledActivities[0].ExecutionStatus ==
                    ActivityExecutionStatus.Closed);
            }

            // Items are taken from the queue only while the first child is still open; after it
            // closes, arriving items stay in the queue.
            if (context != null && !firstChildIsClosed)
            {
                WorkflowQueuingService qService = context.GetService<WorkflowQueuingService>();
                WorkflowQueue q = qService.GetWorkflowQueue(e.QueueName);
                // The cast requires each item to be a boxed Guid; any other item type throws here.
                Guid subscriptionId = (Guid)q.Dequeue();

                // Execute the child whose subscription ID matches the queue item
                foreach (Activity child in EnabledActivities)
                {
                    if (child is ISubscription)
                    {
                        ISubscription currentChild = (ISubscription)child;
                        if (subscriptionId == currentChild.SubscriptionId)
                        {
                            // A new execution context holds a fresh instance of the child, which
                            // lets the same child run again for later items.
                            ActivityExecutionContext childContext =
                                context.ExecutionContextManager.CreateExecutionContext(child);

                            // Registers on the instance in the new context, so its close reaches
                            // the status-change handler below.
                            childContext.Activity.RegisterForStatusChange(
                                Activity.ClosedEvent, this);

                            childContext.ExecuteActivity(childContext.Activity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first enabled child with the given qualified name, or null if none matches.
        /// </summary>
        private Activity FindActivityByName(string qualifiedName)
        {
            Activity returnActivity = null;

            foreach (Activity currentChild in EnabledActivities)
            {
                if (currentChild.QualifiedName == qualifiedName)
                {
                    returnActivity = currentChild;
                    break;
                }
            }

            return returnActivity;
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender,
                                      ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            // Events that arrive after this activity has closed are ignored.
            if ((context != null) &&
                (this.ExecutionStatus != ActivityExecutionStatus.Closed))
            {
                e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
                ActivityExecutionContextManager manager = context.ExecutionContextManager;

                // Complete the context of the child that completed execution.
                IEventActivity completedChild = null;
                // Only IEventActivity children were started in contexts of their own, so only
                // their contexts are completed here.
                if (e.Activity is IEventActivity)
                {
                    Activity completedActivity = e.Activity;
                    manager.CompleteExecutionContext(manager.GetExecutionContext(completedActivity));
                    // Maps the finished instance back to the enabled child with the same qualified
                    // name, which is the one that gets resubscribed.
                    completedChild = FindActivityByName(completedActivity.QualifiedName) as IEventActivity;
                }

                bool allDone = true;
                bool firstChildIsClosed = true;
                if (EnabledActivities.Count > 0)
                {
                    firstChildIsClosed = (EnabledActivities[0].ExecutionStatus ==
                        ActivityExecutionStatus.Closed);

                    // Any context whose activity is a child of this one and is not yet closed
                    // keeps allDone false.
                    foreach (ActivityExecutionContext executionContext in context.ExecutionContextManager.ExecutionContexts)
                    {
                        if (executionContext.Activity.Parent == context.Activity &&
                            executionContext.Activity.ExecutionStatus != ActivityExecutionStatus.Closed)
                        {
                            allDone = false;
                        }
                    }

                    if (completedChild != null && !firstChildIsClosed)
                    {
                        // reattach the queue listener to detach the committed status. This will essentially roll back the
                        // commit so that if another branch closes, the commit will not occur.
                        completedChild.Unsubscribe(context, this);
                        completedChild.Subscribe(context, this);
                    }
                }

                // When all children are closed, complete self
                if (allDone && firstChildIsClosed)
                {
                    // Errors from unsubscribing or deleting the queue are only traced at verbose
                    // level, so closing still proceeds.
                    try
                    {
                        ((IEventActivity)this).Unsubscribe(context, this);

                        // only now do we teardown the event queue since we know that no one is going to expect it
                        // in the future.
                        ActivityUtils.DeleteWorkflowQueue(
                            context, this.RuntimeData.QueueName, this);
                    }
                    catch (Exception ex)
                    {
                        WfLog.TraceVerbose(ex.ToString());
                    }

                    // double-check that everything is done
                    allDone = true;
                    // Stricter second pass: any remaining child context, whatever its status,
                    // blocks CloseActivity. In that case this activity stays open until a later
                    // status change.
                    foreach (ActivityExecutionContext executionContext in context.ExecutionContextManager.ExecutionContexts)
                    {
                        if (executionContext.Activity.Parent == context.Activity)
                        {
                            allDone = false;
                            break;
                        }
                    }
                    if (allDone)  // should always hit this case
                    {
                        context.CloseActivity();
                    }
                }
            }
        }

        protected override ActivityExecutionStatus Execute(
            ActivityExecutionContext executionContext)
        {
            // Every run gets a new RuntimeData with a Guid-based queue name, so separate runs
            // never share a queue.
            RuntimeData = new EventSequenceData();
            RuntimeData.QueueName = new QueueName(Guid.NewGuid());
            ActivityExecutionStatus returnStatus =
                ActivityExecutionStatus.Closed;
            if (EnabledActivities.Count > 0)
            {
                // The check requires exactly SequenceActivity, so a derived type fails it. With no
                // children, or a first child of any other type, Execute subscribes nothing and
                // returns Closed at once.
                SequenceActivity child = EnabledActivities[0] as SequenceActivity;
                if (child != null && child.GetType() ==
                    typeof(SequenceActivity))
                {
                    // Ignore all child work items except the first child that is active
                    (this as IEventActivity).Subscribe(executionContext, this);
                    // The first child's close event re-enters the status-change handler, which is
                    // the only path that closes this activity.
                    child.RegisterForStatusChange(Activity.ClosedEvent, this);
                    executionContext.ExecuteActivity(child);
                    returnStatus = ActivityExecutionStatus.Executing;
                }
            }
            return returnStatus;
        }
        protected override void OnClosed(IServiceProvider provider)
        {
            // Clears the per-run queue name once the activity has closed.
            this.RemoveProperty(RuntimeDataProperty);
            base.OnClosed(provider);
        }
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
            {
                throw WER.NewArgumentNullException("executionContext");
            }

            //Unregister queue item available
            WorkflowQueuingService qService = executionContext.GetService<WorkflowQueuingService>();
            // Stops queue items from reaching this activity; the queue itself is not deleted here.
            WorkflowQueue q = qService.GetWorkflowQueue(((IEventActivity)this).QueueName);
            q.UnregisterForQueueItemAvailable(this);

            // cancel child activities when needed
            // (those that are not canceling, closed, or initialized)

            ActivityExecutionContextManager manager = executionContext.ExecutionContextManager;
            ActivityExecutionStatus returnStatus = ActivityExecutionStatus.Closed;
            // For each child with a context: Executing is cancelled and reported as Canceling;
            // Canceling or Faulting is reported as Canceling with no new call; any other status
            // leaves returnStatus unchanged.
            for (int i = 0; i < EnabledActivities.Count; i++)
            {
                Activity child = EnabledActivities[i];
                ActivityExecutionContext childContext = manager.GetExecutionContext(child);
                if (childContext != null)
                {
                    switch (childContext.Activity.ExecutionStatus)
                    {
                        case ActivityExecutionStatus.Executing:
                            returnStatus = ActivityExecutionStatus.Canceling;
                            childContext.CancelActivity(childContext.Activity);
                            break;
                        // something was faulted and faulting has no transition to canceling
                        case ActivityExecutionStatus.Canceling:
                        case ActivityExecutionStatus.Faulting:
                            returnStatus = ActivityExecutionStatus.Canceling;
                            break;
                    }

                    // Always unsubscribe since these are event driven and there is no way to know
                    //  if they will be started later (escalation sequences are never "done").
                    if (child is IEventActivity)
                    {
                        ((IEventActivity)child).Unsubscribe(executionContext, this);
                    }
                }
                // A child that is itself still executing is cancelled through this activity's own
                // context. Closed is returned only when nothing was still running.
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(child);
                    returnStatus = ActivityExecutionStatus.Canceling;
                }
            }

            return returnStatus;
        }
    }
}
