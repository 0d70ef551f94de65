/*
 * Runs a composite that races its ordinary branches against one or more timer children. Subscribe
 * starts every enabled non-timer child and arms one timer per timer child. All the timers post to
 * a single workflow queue named by QueueName. When a timer's subscription id comes out of that
 * queue, the running branches are cancelled and the matching timer child is executed instead. A
 * ClosedEvent listener closes the composite once the tracked branches and the fired timer child
 * have closed and no child is still canceling. The run state lives in dependency properties:
 * ExecutingChilds, TimerChild and Timers (subscription id to timer child name).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Workflow.ComponentModel;
using System.ServiceModel;
using System.Security.Permissions;
using System.Workflow.Runtime;
using System.Workflow.Activities;

using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Runtime;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Resources;


namespace Obnevio.Workflow.Activities.Deadline
{
    public class AlternativeRoutingActivity801 : CompositeActivity, IEventActivity, IActivityEventListener<QueueEventArgs>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        public AlternativeRoutingActivity801()
        {
            // Each instance gets a fresh queue Guid and empty collections, so every timer of this
            // composite shares one queue.
            QueueName = Guid.NewGuid();
            Timers = new Dictionary<Guid, string>();
            ExecutingChilds = new List<string>();
        }

        #region IEventActivity Members

        IComparable IEventActivity.QueueName
        {
            get { return QueueName; }
        }

        void IEventActivity.Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            WorkflowQueuingService queuingService = parentContext.GetService<WorkflowQueuingService>();
            WorkflowQueue queue;
            // Reuses the queue if it already exists; otherwise it is created with transactional
            // set to false.
            if (queuingService.Exists(((IEventActivity)this).QueueName))
            {
                queue = queuingService.GetWorkflowQueue(((IEventActivity)this).QueueName);
            }
            else
            {
                queue = queuingService.CreateWorkflowQueue(((IEventActivity)this).QueueName, false);
            }

            // Registers this activity itself rather than parentEventHandler, so timer items reach
            // the QueueEventArgs OnEvent below.
            queue.RegisterForQueueItemAvailable(this, QualifiedName);


            foreach (Activity childActivity in EnabledActivities)
            {
                if (childActivity is AlternativeRoutingTimerActivity)
                {
                    try
                    {
                        // If one timer child fails, it is tracked with its parent's name and
                        // skipped. The other children are still armed or started.
                        SetTimer((AlternativeRoutingTimerActivity)childActivity, parentContext);
                    }
                    catch (Exception e)
                    {
                        ActivityBase.WriteStandardDiagnosticData(e, childActivity, parentContext);
                        e.Data["ParentName"] = QualifiedName.ToString();
                        TrackData("{21}", e);
                        continue;
                    }
                    // Not register to the child activity, because AlternativeRoutingTimer will never close, and cannot close automatically.
                }
                else
                {
                    // The qualified name is recorded so the close check can look the branch up
                    // again, and the ClosedEvent registration routes its completion to this class.
                    ExecutingChilds.Add(childActivity.QualifiedName);
                    childActivity.RegisterForStatusChange(Activity.ClosedEvent, this);
                    parentContext.ExecuteActivity(childActivity);
                }
            }
        }

        void IEventActivity.Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            Activity root = ActivityUtils.GetRootActivity(this);
            TimerEventSubscriptionCollection timerCollection = (TimerEventSubscriptionCollection)root.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);

            // Removes every timer subscription this composite added, including one that has
            // already fired. The Timers map itself is left as it is.
            foreach (Guid subId in Timers.Keys)
            {
                timerCollection.Remove(subId);
            }
        }

        #endregion

        #region IActivityEventListener<QueueEventArgs> Members

        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;

            // Events that arrive without an execution context, or after this activity has closed,
            // are ignored.
            if (context == null || ExecutionStatus == ActivityExecutionStatus.Closed)
                return;

            WorkflowQueuingService queuingService = context.GetService<WorkflowQueuingService>();

            WorkflowQueue queue = queuingService.GetWorkflowQueue(e.QueueName);

            // Each item in this queue is read as a Guid timer subscription id.
            Guid subscriptionId = (Guid)queue.Dequeue();

            // An id that is not in Timers is dequeued and dropped, and the activity keeps waiting.
            if (Timers.ContainsKey(subscriptionId))
            {
                // The branches are cancelled first. Their later ClosedEvents, together with the
                // timer child's, decide when this composite may close.
                CancelAllExecutingChildren(context);

                AlternativeRoutingTimerActivity timerActivity = ActivityUtils.GetActivity(this, Timers[subscriptionId]) as AlternativeRoutingTimerActivity;
                if (timerActivity != null)
                {
                    TimerChild = timerActivity.QualifiedName;
                    timerActivity.RegisterForStatusChange(Activity.ClosedEvent, this);
                    context.ExecuteActivity(timerActivity);
                }
                else
                {
                    // If the timer child can no longer be resolved by name, the composite is
                    // closed at once.
                    context.CloseActivity();
                }
            }
        }

        #endregion

        #region IActivityEventListener<ActivityExecutionStatusChangedEventArgs> Members

        /// <summary>
        /// Runs each time a registered child closes, and decides whether the whole composite can
        /// close. For example, with branches A and B running, a timer fires: A and B are cancelled
        /// and timer T starts. A closes while B is still Canceling, so nothing happens. B closes
        /// while T is executing, so nothing happens. T closes, every check passes, and the timers
        /// and queue are removed before CloseActivity.
        /// </summary>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;

            if (context == null || ExecutionStatus == ActivityExecutionStatus.Closed)
                return;

            string qualifiedName = e.Activity.QualifiedName;

            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);

            bool allClosed = true;

            // A name that no longer resolves to an activity counts as closed.
            foreach (string child in ExecutingChilds)
            {
                var activity = ActivityUtils.GetActivity(this, child);
                if (activity != null && activity.ExecutionStatus != ActivityExecutionStatus.Closed)
                {

                    allClosed = false;
                }
            }
            // The fired timer child must also be closed. TimerChild is empty until some timer
            // fires.
            if (allClosed && !String.IsNullOrEmpty(TimerChild))
            {
                var activity = ActivityUtils.GetActivity(this, TimerChild);
                if (activity != null && activity.ExecutionStatus != ActivityExecutionStatus.Closed)
                {
                    allClosed = false;
                }
            }

            // Don't close AltRoute until also the "untriggered" route is closed
            foreach (Activity childActivity in EnabledActivities)
            {
                if (childActivity.ExecutionStatus == ActivityExecutionStatus.Canceling)
                {
                    allClosed = false;
                }
            }

            if (allClosed)
            {
                ((IEventActivity)this).Unsubscribe(context, this);
                // The timers are removed before the queue is deleted and the activity closes, so
                // no further timer item targets a queue that is gone.
                ActivityUtils.DeleteAndUnregisterWorkflowQueue(context, ((IEventActivity)this).QueueName, this);

                context.CloseActivity();
            }
        }

        #endregion

        /// <summary>
        /// Always reports Executing. Completion arrives later through the queue and status
        /// listeners.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ((IEventActivity)this).Subscribe(executionContext, this);

            return ActivityExecutionStatus.Executing;
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
            {
                throw WER.NewArgumentNullException("executionContext");
            }
            
            // The queue and timers are torn down first, so no timer can fire while the composite
            // is cancelling.
            ActivityUtils.DeleteAndUnregisterWorkflowQueue(executionContext, ((IEventActivity)this).QueueName, this);
            ((IEventActivity)this).Unsubscribe(executionContext, this);

            bool stillExecutingChild = false;
            bool stillCanceling = false;
            bool stillCompensating = false;
            // Only Executing children are cancelled here. Children that are already canceling or
            // compensating are just noted.
            foreach (Activity childActivity in EnabledActivities)
            {
                if (childActivity.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(childActivity);
                    stillExecutingChild = true;
                }
                else if (childActivity.ExecutionStatus == ActivityExecutionStatus.Canceling)
                {
                    stillCanceling = true;
                }
                else if (childActivity.ExecutionStatus == ActivityExecutionStatus.Compensating)
                {
                    stillCompensating = true;
                }
            }

            // Priority order: any child still canceling gives Canceling, then any compensating
            // child gives Compensating. If nothing had to be cancelled, the result is Closed.
            // Otherwise it is Canceling and waits for the cancelled children's ClosedEvents.
            if (stillCanceling) return ActivityExecutionStatus.Canceling;
            if (stillCompensating) return ActivityExecutionStatus.Compensating;
            if (EnabledActivities.Count == 0 || !stillExecutingChild) return ActivityExecutionStatus.Closed;

            return ActivityExecutionStatus.Canceling;
        }

        // Note this is getting the value from properties saved in this set.  It should always have a value.
        protected Guid QueueName
        {
            get { return (Guid)this.GetValue(QueueNameProperty); }
            set { this.SetValue(QueueNameProperty, value); }
        }
        private static DependencyProperty QueueNameProperty = DependencyProperty.Register("QueueName", typeof(System.Guid), typeof(AlternativeRoutingActivity801));

        /// <summary>
        /// Holds the qualified names of the non-timer children started in Subscribe. The close
        /// check reads it.
        /// </summary>
        protected List<string> ExecutingChilds 
        { 
            get { return (List<string>)this.GetValue(ExecutingChildsProperty); }
            set { this.SetValue(ExecutingChildsProperty, value); }
        }
        private static DependencyProperty ExecutingChildsProperty = DependencyProperty.Register("ExecutingChilds", typeof(List<string>), typeof(AlternativeRoutingActivity801));

        /// <summary>
        /// Holds the qualified name of the timer child started after its timer fired. It stays null
        /// while no timer has fired.
        /// </summary>
        protected string TimerChild
        {
            get { return (string)this.GetValue(TimerChildProperty); }
            set { this.SetValue(TimerChildProperty, value); }
        }
        private static DependencyProperty TimerChildProperty = DependencyProperty.Register("TimerChild", typeof(string), typeof(AlternativeRoutingActivity801));

        /// <summary>
        /// Maps each timer subscription id to the qualified name of the timer child it belongs to.
        /// SetTimer fills it; OnEvent and Unsubscribe read it.
        /// </summary>
        protected Dictionary<Guid, string> Timers
        {
            get { return (Dictionary<Guid, string>)this.GetValue(TimersProperty); }
            set { this.SetValue(TimersProperty, value); }
        }
        private static DependencyProperty TimersProperty = DependencyProperty.Register("Timers", typeof(Dictionary<Guid, string>), typeof(AlternativeRoutingActivity801));


        /// <summary>
        /// Computes the expiry and registers a timer on the root's timer collection.
        /// </summary>
        private void SetTimer(AlternativeRoutingTimerActivity timerActivity, ActivityExecutionContext context)
        {
            DateTime expiration;
            try
            {
                // When NewTimeoutDuration is set, the expiry comes from the duration helper, using
                // the token and holiday services. Otherwise it is the current UTC time plus
                // TimeoutDuration; for example, a 2-hour TimeoutDuration expires 2 hours from now
                // in UTC.
                if (timerActivity.NewTimeoutDuration != null)
                {
                    ITokenService tokenService = ActivityUtils.GetTokenService(context);

                    Obnevio.Workflow.ComponentModel.IHolidayService holidayService = context.GetService<Obnevio.Workflow.ComponentModel.IHolidayService>();

                    expiration = DurationInformationHelper.GetExpiration(timerActivity.NewTimeoutDuration, tokenService, holidayService, this);
                }
                else
                {
                    expiration = DateTime.UtcNow + timerActivity.TimeoutDuration;
                }
            }
            catch (ArgumentException)
            {
                // ArgumentExceptions pass through unchanged. Any other failure is wrapped with
                // WFErr.ArgumentNotValid.
                throw;
            }
            catch (Exception e)
            {
                throw WER.NewInvalidOperationException(WFErr.ArgumentNotValid, e);
            }

            // The subscription carries this composite's QueueName, so its expiry lands in the
            // shared queue and can be matched through Timers.
            AltRouteTimerEventSubscription sub = new AltRouteTimerEventSubscription(QueueName, Guid.NewGuid(), WorkflowInstanceId, expiration);
            Timers.Add(sub.SubscriptionId, timerActivity.QualifiedName);
            ((TimerEventSubscriptionCollection)ActivityUtils.GetRootActivity(this).GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty)).Add(sub);
        }

        /// <summary>
        /// Cancels only the children currently Executing. Children that are closed, already
        /// canceling, or unexecuted timer children are left alone.
        /// </summary>
        private void CancelAllExecutingChildren(ActivityExecutionContext context)
        {

            foreach (Activity childActivity in EnabledActivities)
            {
                if (childActivity.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    context.CancelActivity(childActivity);
                }
            }
        }
    }
}
