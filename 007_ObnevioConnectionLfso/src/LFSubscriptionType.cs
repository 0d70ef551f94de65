using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Describes repository watch subscription types for the repository. Each repository event is defined with one of these subscription
    /// types. The subscription types indicate whether the event is a single entry event or a child event.
    /// </summary>
    public enum LFSubscriptionType
    {
        /// <summary>
        /// All repository events, whether they are single entry events or child events.
        /// </summary>
        All = 0,
        /// <summary>
        /// Repository events of child entries for a subscribed folder.
        /// </summary>
        FolderChildren = 1,
        /// <summary>
        /// Single entry repository events.
        /// </summary>
        Entry = 2,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        ChildEntriesOnly = 3,
        CurrentEntryAndDescendants = 4,
        ThisEntryOnly = 5
    }
}
