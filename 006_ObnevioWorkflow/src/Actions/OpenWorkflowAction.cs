using System.IO;
using System.Windows.Forms;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Opens a published workflow in the designer: its definition, downloaded from the server;
    /// without one given, the user chooses them from the server's list.
    /// </summary>
    public class OpenWorkflowAction : DesignerAction
    {
        private readonly PublishedWorkflow workflow;
        private readonly int? workflowId;

        public OpenWorkflowAction()
        {
        }

        public OpenWorkflowAction(PublishedWorkflow workflow)
        {
            this.workflow = workflow;
        }

        /// <summary>Opens the published workflow of the id (as the server lists it when the job runs).</summary>
        public OpenWorkflowAction(int workflowId)
        {
            this.workflowId = workflowId;
        }

        /// <summary>
        /// Writes the definition into the temporary folder and opens that file (which keeps it off the
        /// recent files).
        /// </summary>
        public static void OpenWorkflowInCanvas(PublishedWorkflow workflow)
        {
            string path = Path.Combine(Path.GetTempPath(), CommonWorkflowSR.Files.CleanFileName(workflow.Name) + CommonWorkflowSR.Files.WfxFileExtension);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                var data = new ItemData(KnownTransfer.DefinitionXml);
                data.SetParameter(ParameterSet.IdParameter, workflow.Id);
                File.WriteAllBytes(path, connection.Transfer(data).Content);
            }
            new OpenWorkflowFileAction(path).Invoke();
        }

        protected override DesignerNotification Execute()
        {
            if (this.workflow != null)
                OpenWorkflowInCanvas(this.workflow);
            else if (this.workflowId.HasValue)
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    OpenWorkflowInCanvas(connection.Database.GetPublishedWorkflow(this.workflowId.Value));
            else
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                using (ChooseWorkflowDialog dialog = new ChooseWorkflowDialog(false, connection) { Text = Obnevio.Workflow.Designer.Resources.Command_OpenPublishedWorkflows })
                    if (DUIManager.Instance.ShowDialog(dialog) == DialogResult.OK)
                        foreach (PublishedWorkflow chosen in dialog.SelectedWorkflows)
                            OpenWorkflowInCanvas(chosen);
            return DesignerNotification.Empty;
        }
    }
}
