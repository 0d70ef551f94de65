/*
 * Looks up the WorkflowWebService attached to an activity. It reads the web-services property from
 * the activity's root, then fetches the entry keyed by the activity's attached property id.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Web
{
    internal static class Extensions
    {
        internal static WorkflowWebService GetWebService(this IActivityProxyEx activityProxy)
        {
            if (activityProxy != null)
            {
                if (activityProxy.RootActivity is IAttachedPropertyContainer rootActivity)
                {
                    var prop = AttachedPropertyUtils.GetWebServices(rootActivity);
                    if (prop != null)
                    {
                        if (activityProxy is IAttachedPropertyActivity<WorkflowWebService> attachedItem)
                        {
                            return prop.GetProperty(attachedItem.AttachedPropertyId);
                        }
                    }
                }
            }

            // A null proxy, a root without attached properties, an absent property or a
            // non-attached activity all end here.
            return null;
        }
    }
}
