using System;
using System.Collections.Generic;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Notifications
{
    /// <summary>The published workflows of the server, or the error that kept them from being listed.</summary>
    public class UpdateWorkflowListingNotification : DesignerNotification
    {
        public UpdateWorkflowListingNotification(IEnumerable<PublishedWorkflow> workflows, Exception error)
        {
            this.Workflows = workflows;
            this.Error = error;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.ViewWorkflowListing; }
        }

        public IEnumerable<PublishedWorkflow> Workflows { get; private set; }
    }

    /// <summary>The user's saved searches, or the error that kept them from being listed.</summary>
    public class UpdateUserSearchListingNotification : DesignerNotification
    {
        public UpdateUserSearchListingNotification(IEnumerable<SearchFilter> userSearches, Exception error)
        {
            this.UserSearches = userSearches;
            this.Error = error;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.ViewUserSearchListing; }
        }

        public IEnumerable<SearchFilter> UserSearches { get; private set; }
    }
}
