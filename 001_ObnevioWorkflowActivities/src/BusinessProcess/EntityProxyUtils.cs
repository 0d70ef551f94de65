using System;
using System.Collections.Generic;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Utility methods for entity activities/options.
    /// </summary>
    internal static class EntityProxyUtils
    {
        /// <summary>
        /// Returns true if the activity is bound to the parent using either parentMethod or by being associated as a
        /// starting entry.
        /// </summary>
        internal static bool IsBoundTo(IActivityProxyEx activity, ParentInstanceMethod parentMethod,
            ActivityBindingProxy parent, ActivityBindingProxyCollection associatedEntries)
        {
            // Root is looked up once and passed to the overload so it is not fetched again.
            ICompositeActivityProxyEx rootActivity = activity.RootActivity;
            // The parent binding counts only under the Activity method. A null parent stands for
            // the root activity's starting entry.
            if (parentMethod == ParentInstanceMethod.Activity)
            {
                if (parent != null && parent.BoundActivityProxy == activity)
                {
                    return true;
                }
                else if (parent == null && activity == rootActivity)
                {
                    return true;
                }
            }

            // Reached also when the parent does not match, so an activity bound only as an
            // associated entry still counts.
            return IsBoundTo(activity, associatedEntries, rootActivity);
        }

        /// <summary>
        /// Returns true if the activity is bound as one of the associated entries
        /// (a null entry stands for the starting entry of the root activity).
        /// </summary>
        internal static bool IsBoundTo(IActivityProxyEx activity,
            ActivityBindingProxyCollection associatedEntries,
            ICompositeActivityProxyEx rootActivity = null)
        {
            // Callers may pass the root they already hold; otherwise it is taken from the
            // activity.
            if (rootActivity == null)
            {
                rootActivity = activity.RootActivity;
            }

            // associatedEntries must not be null here; foreach on null throws.
            foreach (ActivityBindingProxy proxy in associatedEntries)
            {
                if (proxy != null && proxy.BoundActivityProxy == activity)
                {
                    return true;
                }
                else if (proxy == null && activity == rootActivity)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Gets the profile id linked to the given proxy. If there is no linked profileId, the default profile id is returned.
        /// If a profile cannot be found, an empty guid is returned.
        /// </summary>
        /// <param name="proxy">The proxy to get a profile from.</param>
        /// <param name="rootActivity">The root activity of the workflow.</param>
        /// <returns>The profile id from the proxy, or the workflow default profile if none are found.</returns>
        internal static Guid GetProfileId(ActivityBindingProxy proxy, ICompositeActivityProxyEx rootActivity)
        {
            // Starts as Guid.Empty, the value returned when no profile is found.
            Guid profileId = new Guid();

            // The binding is resolved by name and stored on the proxy, so this call changes the
            // proxy passed in.
            if (proxy != null && proxy.BoundActivityProxy == null && rootActivity != null && !String.IsNullOrWhiteSpace(proxy.BoundActivity))
            {
                proxy.BoundActivityProxy = rootActivity.GetActivityByName(proxy.BoundActivity);
            }

            // A null proxy or an unresolved binding falls back to the root's default profile, but
            // only when the root is an IAttachedPropertyContainer. The else-if order decides which
            // branch applies when the bound activity implements several of these types.
            if ((proxy == null || proxy.BoundActivityProxy == null) && rootActivity is IAttachedPropertyContainer)
            {
                var container = rootActivity as IAttachedPropertyContainer;
                var profiles = AttachedPropertyUtils.GetProfiles(container, false);
                if (profiles != null && profiles.DefaultProfile != null)
                {
                    profileId = profiles.DefaultProfile.ProfileId;
                }
            }
            else if (proxy != null && proxy.BoundActivityProxy is LfSequentialWorkflowProxyBase)
            {
                var profiles = (proxy.BoundActivityProxy as LfSequentialWorkflowProxyBase).ProfileCollection;
                if (profiles != null && profiles.DefaultProfile != null)
                {
                    profileId = profiles.DefaultProfile.ProfileId;
                }
            }
            else if (proxy != null && proxy.BoundActivityProxy is IAdditionalConnectionProfileEx)
            {
                profileId = ((IAdditionalConnectionProfileEx)proxy.BoundActivityProxy).GetProfileIdForBinding(proxy);
            }
            else if (proxy != null && proxy.BoundActivityProxy is IWorkflowProfile)
            {
                profileId = ((IWorkflowProfile)proxy.BoundActivityProxy).ProfileId;
            }

            return profileId;
        }

        /// <summary>
        /// Validates the profile id of the parent (if not bounded to the root activity) and the associated entries
        /// expect to have the same profile id as the current one.
        /// </summary>
        /// <param name="profileId">Expected profile ID</param>
        /// <param name="rootActivity">Root activity to use to get correct profile id from proxies</param>
        /// <param name="method">Parent instance method.</param>
        /// <param name="parentProxy">Bounded parent proxy.</param>
        /// <param name="associatedEntries">List of associated entries</param>
        /// <param name="errors">Reference variable to populate with error messages</param>
        /// <returns>True if all of the profile ids are equal to the specified, false otherwise.</returns>
        internal static bool ValidateProfileIds(Guid profileId, ICompositeActivityProxyEx rootActivity,
           ParentInstanceMethod method, ActivityBindingProxy parentProxy, ActivityBindingProxyCollection associatedEntries,
            out string[] errors)
        {
            Guid expectedProfile = profileId;
            List<string> validationErrors = new List<string>();

            // The parent is checked only under the Activity method. A null parent is reported as
            // the root's starting entry.
            if (method == ParentInstanceMethod.Activity)
            {
                if (GetProfileId(parentProxy, rootActivity) != expectedProfile)
                {
                    validationErrors.Add(string.Format(ActivityWarnings.Validation_CreateLink_SourceHasDifferentProfileID,
                        parentProxy == null ?
                            string.Format("({0}::{1})", rootActivity.DisplayName, CommonWorkflowStrings.StartingEntry) :
                            parentProxy.GetSummary()));
                }
            }

            // A null collection is skipped here, unlike in IsBoundTo.
            if (associatedEntries != null)
            {
                foreach (ActivityBindingProxy entry in associatedEntries)
                {
                    // A null entry resolves to the root's default profile through GetProfileId.
                    if (GetProfileId(entry, rootActivity) != expectedProfile)
                    {
                        validationErrors.Add(string.Format(ActivityWarnings.Validation_AssociateEntry_BPOptionsHasDifferentProfileID,
                            entry == null ?
                                string.Format("({0}::{1})", rootActivity.DisplayName, CommonWorkflowStrings.StartingEntry) :
                                entry.GetSummary(),
                            CommonWorkflowStrings.ConnectionProfile));
                    }
                }
            }

            // On success errors is null, not an empty array.
            if (validationErrors.Count > 0)
            {
                errors = validationErrors.ToArray();
                return false;
            }
            else
            {
                errors = null;
                return true;
            }
        }
    }
}
