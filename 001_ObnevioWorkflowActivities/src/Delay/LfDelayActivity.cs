/*
 * Waits until a computed time, then closes. Execute creates run data holding a fresh queue Guid if
 * none exists. It then subscribes: the queue is found or created, the handler is registered, and a
 * timer subscription posting to that queue is added to the root's timer collection, with its id
 * kept in RuntimeData. When a queue item equals that id, the activity unsubscribes and closes.
 * Cancel unsubscribes and closes immediately. Any failure during subscribing is tracked as a
 * warning and the activity closes without waiting.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.ServiceModel;
using System.Security.Permissions;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using Obnevio.Workflow;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Serialization;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Design;
using System.Windows.Forms;
using System.Resources;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.Activities.Delay
{
    public class LfDelayActivity : ActivityBase, IEventActivity, IActivityEventListener<QueueEventArgs>
    {
        public static DependencyProperty OptionsProperty;
        public static DependencyProperty RuntimeDataProperty;

        internal const string OptionsPropertyName = "Options";
        internal const string RuntimeDataPropertyName = "RuntimeData";

        /// <summary>
        /// Registers both dependency properties. Options carries metadata options; RuntimeData is
        /// registered without any.
        /// </summary>
        static LfDelayActivity()
        {
            DependencyProperty prop;

            // Options
            prop = DependencyProperty.Register(OptionsPropertyName, typeof(DelayOptions), typeof(LfDelayActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

            OptionsProperty = prop;

            // RuntimeData
            prop = DependencyProperty.Register(RuntimeDataPropertyName, typeof(DelayRuntimeData), typeof(LfDelayActivity));

            RuntimeDataProperty = prop;
        }

        public DelayOptions Options
        {
            get
            {
                return (DelayOptions)this.GetValue(OptionsProperty);
            }
            set
            {
                this.SetValue(OptionsProperty, value);
            }
        }

        public DelayRuntimeData RuntimeData
        {
            get
            {
                return (DelayRuntimeData)this.GetValue(RuntimeDataProperty);
            }
            set
            {
                this.SetValue(RuntimeDataProperty, value);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // RuntimeData and its queue name are created only when absent, so an existing run's
            // queue name is kept.
            if (RuntimeData == null)
            {
                RuntimeData = new DelayRuntimeData();
                RuntimeData.QueueName = Guid.NewGuid();
            }

            // Any exception from Subscribe, including expiry errors raised by SetTimer, is tracked
            // as a warning instead of propagating, and the activity returns Closed.
            try
            {
                ((IEventActivity)this).Subscribe(executionContext, this);

                return ActivityExecutionStatus.Executing;
            }

            catch (Exception e)
            {
                this.TrackWarning(e);

                return ActivityExecutionStatus.Closed;
            }
        }

        /// <summary>
        /// Removes the timer and queue and reports Closed at once. There is no waiting for a
        /// pending event.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
            {
                throw WER.NewArgumentNullException("executionContext");
            }

            ((IEventActivity)this).Unsubscribe(executionContext, this);

            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Builds the expiry from Options.Duration and arms a timer whose expiry is posted to
        /// RuntimeData.QueueName.
        /// </summary>
        private void SetTimer(ActivityExecutionContext context)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            DateTime expiration;

            try
            {
                DurationInformation duration = Options.Duration;

                Obnevio.Workflow.ComponentModel.IHolidayService holidayService = null;

                // The holiday service is looked up only for a relative duration that excludes
                // weekends and holidays. In every other case null is passed.
                if (!duration.UseSpecificDateTime && duration.ExcludeWeekendsAndHolidays)
                {
                    holidayService = RuntimeUtils.GetHolidayService(context);
                }

                using (DelayModule module = new DelayModule())
                {
                    expiration = module.GetExpiration(duration, tokenService, holidayService, this);
                }
            }

            catch (ArgumentException)
            {
                // ArgumentExceptions pass through unchanged. Other failures are wrapped with
                // WFErr.ArgumentNotValid, which Execute then tracks as a warning.
                throw;
            }

            catch (Exception e)
            {
                throw WER.NewInvalidOperationException(WFErr.ArgumentNotValid, e);
            }

            Activity root = ActivityUtils.GetRootActivity(this);

            TimerEventSubscriptionCollection timerCollection = (TimerEventSubscriptionCollection)root.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);

            TimerEventSubscription sub = new TimerEventSubscription(RuntimeData.QueueName, WorkflowInstanceId, expiration);

            timerCollection.Add(sub);

            // The subscription id is stored so OnEvent can recognise this timer's item and
            // Unsubscribe can remove it.
            RuntimeData.Timer = sub.SubscriptionId;
        }

        #region IEventActivity Members

        IComparable IEventActivity.QueueName
        {
            get
            {
                return RuntimeData.QueueName;
            }
        }

        void IEventActivity.Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            WorkflowQueuingService queueService = parentContext.GetService<WorkflowQueuingService>();

            WorkflowQueue queue;

            if (queueService.Exists(((IEventActivity)this).QueueName))
            {
                queue = queueService.GetWorkflowQueue(((IEventActivity)this).QueueName);
            }

            else
            {
                queue = queueService.CreateWorkflowQueue(((IEventActivity)this).QueueName, false);
            }

            // The caller's handler is registered. Execute passes this activity, so items reach the
            // OnEvent below.
            queue.RegisterForQueueItemAvailable(parentEventHandler, QualifiedName);

            // The timer is armed after the queue exists, so its expiry has a queue to land in.
            SetTimer(parentContext);
        }

        void IEventActivity.Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            Activity root = ActivityUtils.GetRootActivity(this);

            TimerEventSubscriptionCollection timerCollection = (TimerEventSubscriptionCollection)root.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);

            // The timer subscription is removed first. The handler is then unregistered and the
            // queue deleted, but only when a queue object is returned.
            timerCollection.Remove(RuntimeData.Timer);

            WorkflowQueuingService queueService = parentContext.GetService<WorkflowQueuingService>();

            WorkflowQueue queue = queueService.GetWorkflowQueue(RuntimeData.QueueName);

            if (queue != null)
            {
                queue.UnregisterForQueueItemAvailable(parentEventHandler);

                queueService.DeleteWorkflowQueue(RuntimeData.QueueName);
            }
        }

        #endregion

        #region IActivityEventListener<QueueEventArgs> Members

        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;

            // Events without a context, or after the activity has closed, are ignored.
            if (context == null || ExecutionStatus == ActivityExecutionStatus.Closed)
            {
                return;
            }

            WorkflowQueuingService queueService = context.GetService<WorkflowQueuingService>();

            WorkflowQueue queue = queueService.GetWorkflowQueue(e.QueueName);

            Guid subscriptionId = (Guid)queue.Dequeue();

            // Items other than this activity's timer id are dequeued and discarded, and the delay
            // keeps waiting.
            if (subscriptionId == RuntimeData.Timer)
            {
                ((IEventActivity)this).Unsubscribe(context, this);

                context.CloseActivity();
            }
        }

        #endregion
    }

    /// <summary>
    /// Disposable wrapper whose GetExpiration passes straight through to
    /// DurationInformationHelper.GetExpiration. SetTimer uses it within a using block.
    /// </summary>
    public class DelayModule : IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        public DateTime GetExpiration(DurationInformation duration, ITokenService tokenService, Obnevio.Workflow.ComponentModel.IHolidayService holidayService, Activity activity)
        {
            return DurationInformationHelper.GetExpiration(duration, tokenService, holidayService, activity);
        }
    }
}
