/*
 * Lets the user save the open workflow document as a C# file. It proposes a file name, shows a
 * save dialog through the UI manager and, on OK, passes the chosen path to the workflow's Publish
 * method. Errors are shown to the user rather than returned, so Execute returns an empty
 * notification on every path.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using System.Windows.Forms;

namespace Obnevio.Workflow.Actions
{
    using Resources = Obnevio.Workflow.Designer.Resources;

    /// <summary>
    /// Exports the current workflow document.
    /// </summary>
    public class ExportToWindowsWorkflowAction : DesignerAction
    {
        private IWorkflowUIDocument document;

        /// <summary>
        /// Constructor for ExportToWindowsWorkflowAction
        /// </summary>
        /// <param name="document"></param>
        public ExportToWindowsWorkflowAction(IWorkflowUIDocument document)
        {
            this.document = document;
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
                // With no document nothing is shown and the empty notification is returned.
                if (document != null)
                {
                    using (SaveFileDialog dialog = new SaveFileDialog())
                    {
                        string suggestedName;
                        // An unsaved document has no file path, so the suggestion is built from
                        // the root activity's display name plus ".cs".
                        if (document.FilePath == null)
                        {
                            suggestedName = ((IActivityProxyEx)document.Workflow.RootActivity).DisplayName + ".cs";
                        }
                        else
                        {
                            // For example, a document at C:\Flows\Order.wfx gives Order.cs: the
                            // extension is changed first, then the directory is dropped.
                            suggestedName = Path.GetFileName(Path.ChangeExtension(document.FilePath, ".cs"));
                        }
                        suggestedName = CommonWorkflowSR.Files.CleanFileName(suggestedName);
                        dialog.AddExtension = true;
                        dialog.Filter = CommonWorkflowSR.Files.CSharpFileFilter;
                        dialog.FilterIndex = 1;
                        dialog.FileName = suggestedName;
                        dialog.OverwritePrompt = true;
                        dialog.RestoreDirectory = true;
                        dialog.Title = Resources.ExportDialogTitle;
                        // Only OK leads to Publish; cancelling the dialog writes nothing.
                        if (DUIManager.Instance.ShowDialog(dialog) == DialogResult.OK)
                        {
                            document.Workflow.Publish(dialog.FileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by the cast above or by Publish, is shown here
                // and not passed on to the caller.
                DUIManager.Instance.ShowException(ex);
            }

            return DesignerNotification.Empty;
        }
    }
}
