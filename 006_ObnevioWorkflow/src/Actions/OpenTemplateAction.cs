using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using System.IO;
using System.Windows.Forms;


namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Opens a template
    /// </summary>
    public sealed class OpenTemplateAction : DesignerAction
    {
        /// <summary>
        /// Constructor for OpenTemplateAction
        /// </summary>
        public OpenTemplateAction()
        {
        }

        /// <summary>
        /// Constructor for OpenTemplateAction
        /// </summary>
        public OpenTemplateAction(TemplateWorkflow workflow)
        {
            TemplateWorkflow = workflow;
        }

        /// <summary>
        /// The TemplateWorkflow to open. A dialog will be shown if this isn't set.
        /// </summary>
        public TemplateWorkflow TemplateWorkflow { get; set; }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <returns>Returns a DesignerNotification containing information about the result of the action.
        /// If any errors occured, the notification will contain the exception.</returns>
        protected override DesignerNotification Execute()
        {
            try
            {
                // Read into a local so the property is left unchanged when the user picks a
                // template from the dialog.
                TemplateWorkflow selected = TemplateWorkflow;

                if (selected == null)
                {
                    // The connection is opened only to fill the template chooser and is closed
                    // before the download.
                    using (WorkflowConnection conn = WorkflowConnection.CreateDefaultConnection())
                    {
                        using (ChooseWorkflowTemplateDialog dlg = new ChooseWorkflowTemplateDialog(conn))
                        {
                            if (DUIManagerBase.Instance.ShowDialog(dlg) == DialogResult.OK)
                            {
                                // Cancelling leaves selected null, so nothing is opened and no
                                // error is shown.
                                selected = dlg.SelectedTemplate;
                            }
                        }
                    }
                }

                if (selected != null)
                {
                    using (var stream = selected.DownloadXml())
                    {
                        // Reads the inner stream; the outer download stream is disposed after the
                        // reader.
                        using (StreamReader xmlReader = new StreamReader(stream.InnerStream))
                        {
                            // ChangeTitle is passed so the opened workflow's title is updated from
                            // the download.
                            DUIManager.Instance.OpenDownloadedWorkflow(xmlReader, OpenDownloadedWorkflowFlags.ChangeTitle);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and the empty notification is still returned.
                DUIManagerBase.Instance.ShowException(ex);
            }

            return DesignerNotification.Empty;
        }
    }
}
