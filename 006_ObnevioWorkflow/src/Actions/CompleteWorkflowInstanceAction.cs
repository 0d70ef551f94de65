using System;
using System.Collections.Generic;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Completes a Obnevio Workflow instance
    /// </summary>
    public class CompleteWorkflowInstanceAction : DesignerAction
    {
        /// <summary>
        /// Kept as passed to the constructor and handed to the dialog, which decides between
        /// terminating and clearing.
        /// </summary>
        private bool terminate;
        /// <summary>
        /// Guid.Empty here means the instances were supplied directly and no lookup is made in
        /// Execute.
        /// </summary>
        private Guid instanceId;
        /// <summary>
        /// Null until Execute when built from an Id; the instance is looked up only once a
        /// connection is open.
        /// </summary>
        private IEnumerable<WorkflowInstance> instances;

        /// <summary>
        /// Constructor for CompleteWorkflowInstanceAction
        /// </summary>
        /// <param name="instanceId">The Id of the instance to complete</param>
        /// <param name="terminate">True if terminating the instance, false if clearing the instance</param>
        public CompleteWorkflowInstanceAction(Guid instanceId, bool terminate)
        {
            this.terminate = terminate;
            this.instanceId = instanceId;
        }

        /// <summary>
        /// Constructor for CompleteWorkflowInstanceAction
        /// </summary>
        /// <param name="instance">The instance to complete</param>
        /// <param name="terminate">True if terminating the instance, false if clearing the instance</param>
        public CompleteWorkflowInstanceAction(WorkflowInstance instance, bool terminate)
        {
            this.terminate = terminate;
            this.instances = new List<WorkflowInstance> { instance };
        }

        /// <summary>
        /// Constructor for CompleteWorkflowInstanceAction
        /// </summary>
        /// <param name="instances">The instances to complete</param>
        /// <param name="terminate">True if terminating the instance, false if clearing the instance</param>
        public CompleteWorkflowInstanceAction(IEnumerable<WorkflowInstance> instances, bool terminate)
        {
            this.instances = instances;
            this.terminate = terminate;
        }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <returns>Returns a DesignerNotification containing information about the result of the action.
        /// If any errors occured, the notification will contain the exception.</returns>
        protected override DesignerNotification Execute()
        {
            try
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    // Only the Id constructor sets instanceId, so this lookup replaces instances
                    // just for that path and leaves the other constructors' lists untouched.
                    if (instanceId != Guid.Empty)
                    {
                        var instance = connection.Database.Tracking.RetrieveWorkflowInstance(instanceId, true);
                        instances = new List<WorkflowInstance> { instance };
                    }
                    // The dialog gets the same connection, so it must be disposed before the using
                    // block closes that connection.
                    using (PerformWorkflowInstanceActionDialog dialog = new PerformWorkflowInstanceActionDialog(connection))
                    {
                        dialog.SetWorkflows(instances);
                        dialog.TerminateWorkflows = terminate;
                        DUIManager.Instance.ShowDialog(dialog);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user here rather than returned, so callers always get
                // the empty notification, even on failure.
                DUIManager.Instance.ShowException(ex);
            }

            // Returned on success and failure alike; the result is not reported through the
            // notification.
            return DesignerNotification.Empty;
        }
    }
}
