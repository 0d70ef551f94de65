/*
 * Lets the user pick workflows, or one template, from the server, then sends one DeleteDbXml
 * command per chosen id over a single default connection. Only the workflow path collects
 * PublishedWorkflow objects, so only it returns a WorkflowsDeletedNotification. The template path,
 * and an empty or cancelled choice, end with DesignerNotification.Empty.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Deletes published workflows (or a template) from the workflow server: the user chooses them
    /// in the server's list, and the server removes each from its database and its definition files.
    /// </summary>
    public class DeleteWorkflowsAction : DesignerAction
    {
        /// <summary>
        /// Picks the template dialog, and is sent as the IsTemplate parameter of every delete.
        /// </summary>
        private readonly bool templates;

        public DeleteWorkflowsAction()
            : this(false)
        {
        }

        public DeleteWorkflowsAction(bool templates)
        {
            this.templates = templates;
        }

        protected override DesignerNotification Execute()
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                var ids = new List<int>();
                var deleted = new List<PublishedWorkflow>();
                if (this.templates)
                {
                    // Adds nothing when the dialog is cancelled or no template is selected, so the
                    // loop below then sends no command.
                    using (var dialog = new ChooseWorkflowTemplateDialog(connection))
                        if (DUIManager.Instance.ShowDialog(dialog) == DialogResult.OK && dialog.SelectedTemplate != null)
                            ids.Add(dialog.SelectedTemplate.Id);
                }
                else
                {
                    using (var dialog = new ChooseWorkflowDialog(false, connection) { Text = Obnevio.Workflow.Designer.Resources.Command_DeleteWorkflow })
                        if (DUIManager.Instance.ShowDialog(dialog) == DialogResult.OK)
                            deleted.AddRange(dialog.SelectedWorkflows);
                    // The ids come from the same list the notification reports, so the workflows
                    // reported are exactly those whose ids are sent.
                    ids.AddRange(deleted.ConvertAll(workflow => workflow.Id));
                }
                foreach (int id in ids)
                {
                    // Commands go one per id, in turn; a throw from ExecuteCommand leaves the
                    // later ids unsent and returns no notification.
                    var command = new OperationCommand(KnownOperation.DeleteDbXml);
                    command.SetParameter(ParameterSet.IdParameter, id);
                    command.SetParameter("IsTemplate", this.templates);
                    connection.ExecuteCommand(command);
                }
                // The panes that list the server's workflows drop the deleted ones.
                if (deleted.Count > 0)
                    return new Notifications.WorkflowsDeletedNotification(deleted);
            }
            return DesignerNotification.Empty;
        }
    }
}
