using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Obnevio.Workflow;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using System.Windows.Forms;
using Obnevio.Workflow.Designer.Wfi;
using CommonVSR = Obnevio.Workflow.CommonWorkflowSR.Files;

namespace Obnevio.Workflow.Actions
{
    /// <summary>
    /// Exports a Obnevio Workflow
    /// </summary>
    public sealed class ExportWorkflowAction : DesignerAction
    {
        /// <summary>
        /// Constructor for ExportWorkflow action
        /// </summary>
        /// <param name="workflow">The workflow to export</param>
        public ExportWorkflowAction(PublishedWorkflow workflow)
        {
            this.Workflows = new List<PublishedWorkflow>() { workflow };
        }

        /// <summary>
        /// Constructor for ExportWorkflow action
        /// </summary>
        /// <param name="workflows">The workflows to export</param>
        public ExportWorkflowAction(IEnumerable<PublishedWorkflow> workflows)
        {
            // Copies the sequence once, so later changes to the caller's collection do not affect
            // the export.
            this.Workflows = new List<PublishedWorkflow>(workflows);
        }

        /// <summary>
        /// Gets or sets the workflows to export
        /// </summary>
        public IEnumerable<PublishedWorkflow> Workflows { get; set; }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <returns>Returns a DesignerNotification containing information about the result of the action.
        /// If any errors occured, the notification will contain the exception.</returns>
        protected override DesignerNotification Execute()
        {
            try
            {
                using (var dialog = new SaveFileDialog())
                {
                    dialog.AddExtension = true;
                    dialog.Filter = CommonVSR.WfiFileFilter;
                    dialog.FilterIndex = 1;
                    dialog.OverwritePrompt = true;
                    dialog.RestoreDirectory = true;
                    dialog.Title = CommonWorkflowStrings.Exporting_SaveFile_Title;
                    // Copied again because the Workflows setter may have replaced the list with
                    // any sequence, including a lazy one.
                    List<PublishedWorkflow> list = new List<PublishedWorkflow>(Workflows);
                    // With an empty list no dialog is shown and nothing is exported.
                    if (list.Count > 0)
                    {
                        // Only the first workflow's name is suggested, even when several are
                        // exported into the one file.
                        dialog.FileName = CommonVSR.CleanFileName(list[0].Name);
                        if (DUIManager.Instance.ShowDialog(dialog) == DialogResult.OK)
                        {
                            //Ensure that the .wfi extension is added if it wasn't explictly added to the file name
                            if (!dialog.FileName.EndsWith(".wfi")) dialog.FileName += ".wfi";

                            using (var connection = WorkflowConnection.CreateDefaultConnection())
                            {
                                // The designer's version is passed along with the workflows, the
                                // path and an open connection.
                                WorkflowExporter.Export(list, dialog.FileName, connection, DUIManager.Instance.Version);
                            }                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DUIManagerBase.Instance.ShowException(ex);
            }

            return DesignerNotification.Empty;
        }
    }
}
