/*
 * Builds the options for a shortcut cleanup task. It reads the entry shortcut collection stored on
 * the root workflow activity and keeps the shortcuts that GetShortucts returns for the
 * SubscriptionId in Options. It then passes their ids, together with the profile, to
 * CleanupShortcutsTaskOptions.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.DeleteAllShortcuts.Runtime;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    public class CleanupShortcutsActivity : ProfileTaskObnevioActivityBase
    {
        public CleanupShortcutsActivityOptions Options
        {
            // The setter and getter share OptionsBase from the base class, so this property is
            // only a typed view of that value.
            get { return (CleanupShortcutsActivityOptions)this.OptionsBase; }
            set { this.OptionsBase = value; }
        }

        /// <summary>
        /// Gets the task options.
        /// </summary>
        /// <param name="context">The context to obtain values from.</param>
        /// <returns>The task options object.</returns>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            CleanupShortcutsTaskOptions options = new CleanupShortcutsTaskOptions();
            options.Profile = GetProfile(context);
            Guid subscriptionId = this.Options.SubscriptionId;
            Activity rootActivity = ActivityUtils.GetRootActivity(this);
            if (rootActivity != null)
            {
                EntryShortcutCollection entryShortucts = (EntryShortcutCollection)rootActivity.GetValue(EntryShortcutCollection.EntryShortcutCollectionProperty);


                if (entryShortucts != null)
                {
                    foreach (EntryShortcut s in entryShortucts.GetShortucts(subscriptionId))
                    {
                        // EntryShortcutIds is a HashSet, so an id that appears twice in the
                        // collection is stored once.
                        options.EntryShortcutIds.Add(s.EntryShortcutId);
                    }
                    // An empty match list gives null here, not options with zero ids.
                    if (options.EntryShortcutIds.Count > 0)
                        return options;
                }
            }
            // Null is returned when there is no root activity, no shortcut collection on it, or no
            // shortcut for the subscription.
            return null;
        }
    }
}
