using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    public static partial class ActivityUtils
    {
        /// <summary>
        /// The subscription of the nearest activity that holds one (a routing step, a timer event),
        /// the activity itself or one of its parents; Guid.Empty when none does.
        /// </summary>
        public static Guid GetFirstSubscription(Activity activity)
        {
            for (; activity != null; activity = activity.Parent)
            {
                ISubscription subscription = activity as ISubscription;
                if (subscription != null)
                    return subscription.SubscriptionId;
            }
            return Guid.Empty;
        }
    }
}
