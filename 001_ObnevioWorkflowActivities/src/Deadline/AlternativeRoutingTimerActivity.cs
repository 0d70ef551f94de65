/*
 * Runtime activity for the timed branch of alternative routing: a sequence whose children run in
 * order as the branch body, carrying two timeout settings stored as dependency properties. The
 * designer proxy publishes its duration into NewTimeoutDuration, while TimeoutDuration is a
 * separate TimeSpan value.
 */
using System;
using System.Workflow.Activities;
using Obnevio.Workflow;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Deadline
{
    public class AlternativeRoutingTimerActivity : System.Workflow.Activities.SequenceActivity
    {
        public static DependencyProperty TimeoutDurationProperty;
        public static DependencyProperty NewTimeoutDurationProperty;
        /// <summary>
        /// Despite its name, this constant holds "NewTimeoutDuration". It is the registered name of
        /// NewTimeoutDurationProperty, which the timer proxy's Publish reads back through the
        /// property's Name.
        /// </summary>
        internal const string TimeoutDurationPropertyName = "NewTimeoutDuration";

        static AlternativeRoutingTimerActivity()
        {
            TimeoutDurationProperty = DependencyProperty.Register("TimeoutDuration", typeof(TimeSpan), typeof(AlternativeRoutingTimerActivity));
            NewTimeoutDurationProperty = DependencyProperty.Register(TimeoutDurationPropertyName, typeof(ComponentModel.DurationInformation), typeof(AlternativeRoutingTimerActivity));
        }

        public AlternativeRoutingTimerActivity()
            : base()
        {
        }

        public TimeSpan TimeoutDuration
        {
            get { return (TimeSpan)GetValue(TimeoutDurationProperty); }
            set { SetValue(TimeoutDurationProperty, value); }
        }

        public ComponentModel.DurationInformation NewTimeoutDuration
        {
            get { return (ComponentModel.DurationInformation)GetValue(NewTimeoutDurationProperty); }
            set { SetValue(NewTimeoutDurationProperty, value); }
        }
    }
}
