using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// An activity that holds a subscription (a routing step, a timer event): the shortcuts made
    /// under it are cleaned up with it.
    /// </summary>
    public interface ISubscription
    {
        Guid SubscriptionId { get; set; }
    }

    /// <summary>
    /// A shortcut entry that an activity created.
    /// </summary>
    [Serializable]
    public class EntryShortcut
    {
        public EntryShortcut(int entryShortcutId)
        {
            EntryShortcutId = entryShortcutId;
        }

        public int EntryShortcutId { get; private set; }
    }

    /// <summary>
    /// The shortcuts created in a workflow instance by the subscription they were made under; kept
    /// on the root activity so that the shortcut cleanup activities find them.
    /// </summary>
    [Serializable]
    public class EntryShortcutCollection
    {
        public static readonly DependencyProperty EntryShortcutCollectionProperty = DependencyProperty.RegisterAttached("EntryShortcutCollection", typeof(EntryShortcutCollection), typeof(EntryShortcutCollection));

        private readonly Dictionary<Guid, List<EntryShortcut>> shortcuts = new Dictionary<Guid, List<EntryShortcut>>();

        public void AddShortcut(Guid subscription, EntryShortcut shortcut)
        {
            List<EntryShortcut> list;
            if (!shortcuts.TryGetValue(subscription, out list))
            {
                shortcuts[subscription] = list = new List<EntryShortcut>();
            }
            list.Add(shortcut);
        }

        public IList<EntryShortcut> GetShortucts(Guid subscription)
        {
            List<EntryShortcut> list;
            return shortcuts.TryGetValue(subscription, out list) ? list : new List<EntryShortcut>();
        }
    }
}
