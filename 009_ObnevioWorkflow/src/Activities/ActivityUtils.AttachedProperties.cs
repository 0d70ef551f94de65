/*
 * Looks up collections that a workflow keeps on its root activity under attached dependency
 * properties. The email-server lookup is a typed use of the general one.
 */
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities
{
    public static partial class ActivityUtils
    {
        /// <summary>The attached property collection the workflow's root holds under the property, or null.</summary>
        public static IAttachedPropertyCollection GetAttachedPropertyContainer(this ActivityExecutionContext context, DependencyProperty property)
        {
            return GetRootActivity(context.Activity).GetValue(property) as IAttachedPropertyCollection;
        }

        public static EmailServerReferenceCollection GetEmailServers(ActivityExecutionContext context)
        {
            // When no container is found, the result is null. A collection of another type held
            // under this property throws InvalidCastException.
            return (EmailServerReferenceCollection)GetAttachedPropertyContainer(context, EmailServerReferenceCollection.EmailServerCollectionProperty);
        }
    }
}
