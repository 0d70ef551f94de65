/*
 * Builds a list of entry targets from design-time bindings for publishing, and later turns those
 * targets into entries and files at run time. ProcessOptionsForPublishing walks the binding
 * proxies, gives each usable one a target type and an indexed property name, and passes the name
 * to a callback. ProcessTargets resolves each target through GetDependencyProperty, reads that
 * property from the executing activity, and sorts the value into the entry or file collection. The
 * starting entry has no property and is read from the root activity instead. Problems found while
 * resolving are recorded with context.TrackData under a single key.
 */
using System;
using Obnevio.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Obnevio.Workflow.Activities;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.Activities.Proxies;
namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Holds utility methods working with multiple entries
    /// </summary>
    public static class MultipleEntryTargetUtils
    {
        /// <summary>
        /// Key under which every resolution problem in ProcessTargets is passed to
        /// context.TrackData.
        /// </summary>
        private const string TrackingKey = "{21}";
        /// <summary>
        /// Error code given to WER when the root activity holds no starting entry.
        /// </summary>
        private const int StartingEntryNotFoundError = 570;
        /// <summary>
        /// ProcessOptionsForPublishing adds at most this many targets; any further proxies are
        /// ignored.
        /// </summary>
        private const int MaxInputEntryProperties = 8;

        /// <summary>
        /// Processes the targets and adds the entries to the specified collection.
        /// </summary>
        /// <param name="targets">The collection of targets to process.</param>
        /// <param name="context">Holds the execution context which contains the bound memory.</param>
        /// <param name="entryCollection">The collection of entries to add the entries to.</param>
        /// <param name="fileCollection">The collection of WorkflowFileData to add to.</param>
        /// <param name="taskProfile">The target repository information to verify entries with. If null, entries will not be Verified.</param>
        public static void ProcessTargets(IEnumerable<MultipleEntryTarget> targets, ActivityExecutionContext context, EntryInformationCollection entryCollection, IList<WorkflowFileData> fileCollection, ObnevioTaskProfile taskProfile)
        {
            // The repository comes from the task profile; with a null profile, entries are added
            // without verification.
            string repositoryId = null;
            if (taskProfile != null)
            {
                repositoryId = taskProfile.Profile.Repository;
            }
            // A null target list or a null entry collection makes the call do nothing.
            if (targets == null || entryCollection == null)
            {
                return;
            }
            foreach (MultipleEntryTarget target in targets)
            {
                // A null property means either a StartingEntry target or a target type that
                // GetDependencyProperty does not map.
                DependencyProperty property = GetDependencyProperty(target, context);
                if (property == null)
                {
                    if (target.TargetType == MultipleEntryTargetType.StartingEntry)
                    {
                        // The starting entry is read from the root activity's
                        // EntryInformationProperty; if there is no root activity, nothing is added
                        // or tracked.
                        Activity rootActivity = ActivityUtils.GetRootActivity(context.Activity);
                        if (rootActivity != null)
                        {
                            EntryInformation82 entry = (EntryInformation82)rootActivity.GetValue(EntryInformation82.EntryInformationProperty);
                            if (entry != null)
                            {
                                if (taskProfile != null)
                                {
                                    ActivityUtils.VerifyEntry(entry, repositoryId, context);
                                }
                                entryCollection.Add(entry);
                            }
                            else
                            {
                                // A missing starting entry is recorded rather than thrown, and the
                                // loop goes on to the next target.
                                context.TrackData(TrackingKey,
                                    WER.NewInvalidOperationException(StartingEntryNotFoundError));
                            }
                        }
                    }
                    else
                    {
                        // Any other target without a property is reported using its PropertyName.
                        context.TrackData(TrackingKey, WER.NewInvalidOperationException(WER.EntryPropertyIsNotSet, target.PropertyName));
                    }
                    continue;
                }
                // The value is read from the executing activity, and its runtime type decides
                // which collection it goes into.
                object value = context.Activity.GetValue(property);
                if (value is EntryInformation82)
                {
                    EntryInformation82 entry = (EntryInformation82)value;
                    if (taskProfile != null)
                    {
                        ActivityUtils.VerifyEntry(entry, repositoryId, context);
                    }
                    entryCollection.Add(entry);
                }
                else if (value is WorkflowFileData)
                {
                    // Files go into fileCollection rather than entryCollection and are not
                    // verified against the repository.
                    fileCollection.Add(value as WorkflowFileData);
                }
                else if (value is EntryInformationCollection)
                {
                    // Each member of the collection is verified and added one by one, so a bound
                    // collection of three entries adds three items.
                    foreach (EntryInformation82 entry in (EntryInformationCollection)value)
                    {
                        if (taskProfile != null)
                        {
                            ActivityUtils.VerifyEntry(entry, repositoryId, context);
                        }
                        entryCollection.Add(entry);
                    }
                }
                else if (value == null)
                {
                    // Null and unsupported values look up the binding to describe it in the error
                    // message. Without a binding, the property name describes it instead.
                    ActivityBind bind = context.Activity.GetBinding(property);

                    // With a binding, the message shows "Name:Path"; for example, a binding named
                    // Activity1 with path Result gives "Activity1:Result".
                    string boundInfo = bind != null ? string.Format("{0}:{1}", bind.Name, bind.Path) : target.PropertyName;
                    context.TrackData(TrackingKey, WER.NewInvalidOperationException(WER.EntryPropertyIsNotSet, boundInfo));
                }
                else
                {
                    ActivityBind bind = context.Activity.GetBinding(property);

                    string boundInfo = string.Format("{0}:{1}", bind.Name, bind.Path);
                    // Reported when the value is none of the handled types, described by its
                    // binding's name and path.
                    context.TrackData(TrackingKey, WER.NewInvalidOperationException(WER.SpecifiedEntryBindingReturnedUnsupportedType, boundInfo));
                }
            }
        }

        /// <summary>
        /// Gets the dependency property for the specified target.
        /// </summary>
        /// <returns>The DependencyProperty for the specified target.</returns>
        public static DependencyProperty GetDependencyProperty(MultipleEntryTarget target, ActivityExecutionContext context)
        {
            // Looks up the dependency property registered under PropertyName on the owner type
            // that matches the target type. StartingEntry and unknown types return null, which
            // ProcessTargets treats as having no property.
            switch (target.TargetType)
            {
                case MultipleEntryTargetType.Entry:
                    return DependencyProperty.FromName(target.PropertyName, typeof(EntryInformation82));
                case MultipleEntryTargetType.EntryListing:
                    return DependencyProperty.FromName(target.PropertyName, typeof(EntryListing));
                case MultipleEntryTargetType.StartingEntry:
                    return null;
                case MultipleEntryTargetType.EntryCollection:
                    return DependencyProperty.FromName(target.PropertyName, typeof(EntryInformationCollection));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Processes the bindings according to the given delegate.
        /// </summary>
        /// <param name="publisher">The publisher.</param>
        /// <param name="contextProxy">The context <see cref="IActivityProxyEx"/>.</param>
        /// <param name="targets">The targets.</param>
        /// <param name="proxies">The proxies.</param>
        /// <param name="onPublishCallback">The on publish callback.</param>
        public static void ProcessOptionsForPublishing(IWorkflowProxyPublisher publisher, IActivityProxyEx contextProxy, IList<MultipleEntryTarget> targets, IEnumerable<ActivityBindingProxy> proxies, Action<IWorkflowProxyPublisher, string, ActivityBindingProxy> onPublishCallback)
        {
            // With no proxies, targets stays unchanged and the callback is never called.
            if (proxies == null)
            {
                return;
            }

            // propertyIndex counts only targets that are actually added. It chooses the indexed
            // property name, so skipped proxies neither use up an index nor count toward
            // MaxInputEntryProperties.
            int propertyIndex = 0;
            foreach (ActivityBindingProxy proxy in proxies)
            {
                if (propertyIndex >= MaxInputEntryProperties)
                {
                    break;
                }

                bool isStartingEntry = false;
                Type boundPropertyType = null;
                if (proxy != null)
                {
                    IActivityProxyEx boundActivity = proxy.GetBoundActivity(contextProxy);
                    boundPropertyType = proxy.GetBoundPropertyType();
                    // A proxy with no bound type and blank activity and property names counts as
                    // the starting entry, and so does a null proxy.
                    if (boundPropertyType == null && string.IsNullOrWhiteSpace(proxy.BoundActivity) && string.IsNullOrWhiteSpace(proxy.BoundProperty))
                    {
                        isStartingEntry = true;
                    }
                }
                else
                {
                    isStartingEntry = true;
                }
                MultipleEntryTarget target = new MultipleEntryTarget();

                // Starting-entry targets get no PropertyName and do not trigger the callback.
                if (isStartingEntry)
                {
                    target.TargetType = MultipleEntryTargetType.StartingEntry;
                }
                else
                {
                    // Type.IsAssignableFrom returns false for a null type, so a proxy with no
                    // bound type but with a named activity or property falls through to the skip
                    // below.
                    if (typeof(EntryInformation82).IsAssignableFrom(boundPropertyType))
                    {
                        target.TargetType = MultipleEntryTargetType.Entry;
                        target.PropertyName = EntryInformation82.GetEntryPropertyName(propertyIndex);
                    }
                    else if (typeof(EntryInformationCollection).IsAssignableFrom(boundPropertyType))
                    {
                        target.TargetType = MultipleEntryTargetType.EntryCollection;
                        target.PropertyName = EntryInformationCollection.GetEntryPropertyName(propertyIndex);
                    }
                    else if (typeof(EntryListing).IsAssignableFrom(boundPropertyType))
                    {
                        target.TargetType = MultipleEntryTargetType.EntryListing;
                        target.PropertyName = EntryListing.GetEntryPropertyName(propertyIndex);
                    }
                    else
                    {
                        // Unsupported types are skipped before the index advances. For example,
                        // proxies bound to an entry, a string and a collection produce names for
                        // index 0 and index 1.
                        continue;
                    }
                    // The callback receives the generated property name together with its proxy,
                    // so the caller can connect the two.
                    onPublishCallback(publisher, target.PropertyName, proxy);
                }
                targets.Add(target);
                propertyIndex++;
            }
        }
    }
}
