/*
 * Two designer actions, each of which opens a default connection, reads one listing from the
 * server database and returns it in a notification. A failure is not thrown but goes into the
 * notification's second argument, with null as the listing.
 */
using System;
using System.Security.Principal;
using Obnevio.Workflow.Notifications;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Actions
{
    /// <summary>Lists the workflows published on the designer's workflow server.</summary>
    public class UpdateWorkflowListingAction : DesignerAction
    {
        protected override DesignerNotification Execute()
        {
            try
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    // A null error marks success, and the connection is disposed only after the
                    // listing has been read.
                    return new UpdateWorkflowListingNotification(connection.Database.GetPublishedWorkflows(), null);
                }
            }
            catch (Exception ex)
            {
                return new UpdateWorkflowListingNotification(null, ex);
            }
        }
    }

    /// <summary>Lists the searches the designer's user saved on the workflow server.</summary>
    public class RetrieveUserSearchFiltersAction : DesignerAction
    {
        protected override DesignerNotification Execute()
        {
            try
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    string user = WindowsIdentity.GetCurrent().Name;
                    return new UpdateUserSearchListingNotification(connection.Database.Tracking.GetUserSearchFilters(user), null);
                }
            }
            catch (Exception ex)
            {
                return new UpdateUserSearchListingNotification(null, ex);
            }
        }
    }
}
