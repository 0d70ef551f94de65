/*
 * Connects workflow files to drag and drop in the designer. Initialize attaches handlers to the
 * canvas drag events and to the main form's tab container. When existing files are dropped, .wfx
 * files open as workflows and .wfi files start the import wizard, and errors are reported one file
 * at a time. When a canvas is dragged out, it is saved to a temp file and offered as a file drop,
 * and the end-of-drag callback deletes that file.
 */
namespace Obnevio.Workflow.Designer.UI
{
    using Obnevio.Project;
    using Obnevio.Workflow.Actions;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    internal static class DUIManagerDragDropHelper
    {
        /// <summary>
        /// Call this once, after DUIManager.Instance.Form exists. Each += adds another handler, so
        /// a second call would make every drop open its files twice.
        /// </summary>
        public static void Initialize()
        {
            CanvasDragDropManager.HandleCanvasDragStart += CanvasDragDropManager_HandleCanvasDragStart;
            CanvasDragDropManager.HandleCanvasDragOver += CanvasDragDropManager_HandleCanvasDragOver;
            CanvasDragDropManager.HandleCanvasDragDrop += CanvasDragDropManager_HandleCanvasDragDrop;

            DUIManager.Instance.Form.TabContainerDragEnter += HandleDragEnter;
            DUIManager.Instance.Form.TabContainerDragDrop += HandleDragDrop;
        }

        internal static void IBackendItem_DragEnter(object sender, DragEventArgs e)
        {
            var backendItem = sender as Obnevio.UI.IBackendItem;
            // Forwards only when the item is not already a tabbed document but is set to dock as
            // one. Otherwise the drag effect is left as it was.
            if (backendItem != null && !backendItem.IsTabbedDocument && DUIManager.Instance.Form.GetToolWindowState(backendItem) ==  Obnevio.UI.ToolWindowState.DockAsTabbedDocument)
            {
                HandleDragEnter(sender, e);
            }
        }

        internal static void IBackendItem_DragDrop(object sender, DragEventArgs e)
        {
            HandleDragDrop(sender, e);
        }

        private static void HandleDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                bool allowCopy = false;
                // Copy is allowed as soon as one existing file has a .wfx or .wfi extension, in
                // any letter case. For example, dropping a.txt together with B.WFX allows it, and
                // the loop stops at B.WFX.
                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        string extension = Path.GetExtension(file);
                        if (string.Equals(extension, ".wfi", StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(extension, ".wfx", StringComparison.OrdinalIgnoreCase))
                        {
                            allowCopy = true;
                            break;
                        }
                    }
                }
                e.Effect = allowCopy ? DragDropEffects.Copy : DragDropEffects.None;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private static void HandleDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        string extension = Path.GetExtension(file);
                        // The try sits inside the loop, so a file that fails only shows its own
                        // error and the remaining files are still handled.
                        try
                        {
                            if (string.Equals(extension, ".wfx", StringComparison.OrdinalIgnoreCase))
                            {
                                new OpenWorkflowFileAction(file, true).BeginInvoke();
                            }
                            else if (string.Equals(extension, ".wfi", StringComparison.OrdinalIgnoreCase))
                            {
                                new ShowImportWizardAction(file).BeginInvoke();
                            }

                        }
                        catch (Exception ex)
                        {
                            BaseProject.ShowErrorMessage(WER.NewException(WFErr.FailedToLoadCanvas, ex, file));
                        }
                    }
                }
            }
        }

        private static void CanvasDragDropManager_HandleCanvasDragStart(object sender, CanvasDragDropManager.CanvasDragStartEventArgs e)
        {
            // The name is the temp directory, then the root activity's display name with
            // characters invalid in file names removed, then the workflow's own extension.
            string tempFileName = Path.GetTempPath() + GetTempFileName(e.Canvas) + e.Canvas.Workflow.FileExtension;

            // The file must be on disk before its path goes into the drop data, because drop
            // targets open it from that path.
            WorkflowSerializer.Instance.SaveWorkflow(e.Canvas, tempFileName, true);

            e.Data.SetData(DataFormats.FileDrop, new string[] { tempFileName });
            e.AllowedEffect = DragDropEffects.Copy;

            // The callback runs when the drag ends and removes the temp file, whatever effect the
            // drag ended with.
            e.Callback = CanvasDragDropManager_CanvasDragEndCallback;
            e.Cancel = false;
        }

        private static void CanvasDragDropManager_HandleCanvasDragOver(object sender, CanvasDragDropManager.CanvasDragOverEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Any file drop is accepted here without checking extensions. Filtering happens in
                // the drop handler below.
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private static void CanvasDragDropManager_HandleCanvasDragDrop(object sender, CanvasDragDropManager.CanvasDragDropEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] texts = (string[])e.Data.GetData(DataFormats.FileDrop);
                // An empty or null list ends the drop with no action.
                if ((texts == null) || (texts.Length <= 0))
                {
                    return;
                }
                for (int i = 0; i < texts.Length; i++)
                {
                    if (File.Exists(texts[i]))
                    {
                        string str = Path.GetExtension(texts[i]);
                        try
                        {
                            if (string.Equals(str, ".wfx", StringComparison.OrdinalIgnoreCase))
                            {
                                new OpenWorkflowFileAction(texts[i], true).BeginInvoke();
                            }
                            else if (string.Equals(str, ".wfi", StringComparison.OrdinalIgnoreCase))
                            {
                                new ShowImportWizardAction(texts[i]).BeginInvoke();
                            }
                        }
                        catch (Exception exception)
                        {
                            BaseProject.ShowErrorMessage(WER.NewException(WFErr.FailedToLoadCanvas, exception, new object[] { texts[i] }));
                        }
                    }
                }
            }
        }

        private static void CanvasDragDropManager_CanvasDragEndCallback(IDataObject data, DragDropEffects result)
        {
            // Clean up temp file created for Drag/Drop
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] texts = (string[])data.GetData(DataFormats.FileDrop);
                if ((texts == null) || (texts.Length <= 0))
                {
                    return;
                }
                for (int i = 0; i < texts.Length; i++)
                {
                    // Only paths containing the temp directory are deleted, so files dragged in
                    // from elsewhere are left in place.
                    if (texts[i].Contains(Path.GetTempPath()))
                    {
                        try
                        {
                            File.Delete(texts[i]);
                        }
                        catch
                        { }
                    }
                }
            }
        }

        private static string GetTempFileName(IWorkflowUI workflowUI)
        {
            StringBuilder sb = new StringBuilder();
            // Builds an alternation of the escaped invalid characters followed by +, so each run
            // of them matches as one unit.
            sb.Append("(");

            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < invalidFileNameChars.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append("|");
                }
                // Regex.Escape keeps characters such as | and * from being read as regex
                // operators.
                sb.Append(Regex.Escape(invalidFileNameChars[i].ToString()));
            }
            sb.Append(")+");
            // Each matched run is removed. For example, on Windows, where ':' and '/' are invalid,
            // the display name "Order: A/B" becomes "Order AB".
            return Regex.Replace(workflowUI.RootActivityUI.Activity.DisplayName, sb.ToString(), String.Empty);
        }
    }
}
