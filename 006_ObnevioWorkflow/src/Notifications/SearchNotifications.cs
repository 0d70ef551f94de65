/*
 * Two notifications that carry a SearchFilter: one for a search saved under a new name, one for a
 * saved search that changed. Each reports a fixed notification type, so the same filter object can
 * travel under either meaning.
 */
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Notifications
{
    /// <summary>A search was saved under a new name.</summary>
    public class NewUserSearchNotification : DesignerNotification
    {
        public NewUserSearchNotification(SearchFilter filter)
        {
            this.UserSearchFilter = filter;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.NewUserSearch; }
        }

        /// <summary>
        /// Holds the filter reference passed in, which may be null; only the constructor sets it.
        /// </summary>
        public SearchFilter UserSearchFilter { get; private set; }
    }

    /// <summary>A saved search was changed.</summary>
    public class UserSearchUpdatedNotification : DesignerNotification
    {
        public UserSearchUpdatedNotification(SearchFilter filter)
        {
            this.UserSearchFilter = filter;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.UserSearchUpdated; }
        }

        public SearchFilter UserSearchFilter { get; private set; }
    }
}
