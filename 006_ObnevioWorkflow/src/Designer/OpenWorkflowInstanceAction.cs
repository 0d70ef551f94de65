/*
 * Opens the details view for one workflow instance through the search manager, optionally in a
 * given view, and produces no designer notification.
 */
namespace Obnevio.Workflow.Designer
{
    using Obnevio.Workflow.Objects;
    using Obnevio.Workflow.Designer.UI;
    using Obnevio.Workflow.Designer.Wfi;
    using System;
    using Obnevio.Workflow.Designer.Properties;
    using Obnevio.Workflow.UI.Search;

    public class OpenWorkflowInstanceAction : DesignerAction
    {
        private Guid instanceID;
        /// <summary>
        /// Null when the one-argument constructor is used; it is passed unchanged to OpenDetails.
        /// </summary>
        private SearchInstanceView? view;

        public OpenWorkflowInstanceAction(Guid instanceID)
            : this(instanceID, null)
        {
        }

        public OpenWorkflowInstanceAction(Guid instanceID, SearchInstanceView? view)
        {
            this.instanceID = instanceID;
            this.view = view;
        }

        override protected DesignerNotification Execute()
        {
            SearchManager.Instance.OpenDetails(this.instanceID, this.view);

            return DesignerNotification.Empty;
        }

        /// <summary>
        /// Returns the instance GUID in its default string format.
        /// </summary>
        public override string ToString()
        {
            return this.instanceID.ToString();
        }
    }
}
