/*
 * Sends a workflow file to a migration operation over the default workflow connection and saves
 * the migrated XML it returns. Execute shows a marquee progress dialog, starts the migration
 * asynchronously, and polls its wait handle in 50 ms steps while pumping window messages so the
 * dialog can respond and be cancelled. When the migration ends, the result is written either to
 * the path given at construction or to one the user picks, and a MigratedWfxNotification carries
 * that path back. Cancellation at either stage becomes a handled error notification, while other
 * exceptions become plain error notifications.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Migration;
using Obnevio.Workflow.Migration.UI;
using Obnevio.Workflow.Designer.UI;
using System.Windows.Forms;
using System.IO;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Objects.Migration;

namespace Obnevio.Workflow.Actions
{
    using Resources = Obnevio.Workflow.Designer.Resources;

    /// <summary>
    /// Migrates a wfx file to a workflow instance file (.wfi) or vice versa.
    /// </summary>
    public class MigrateWfxAction : DesignerAction
    {
        List<Exception> errors = new List<Exception>();
        List<Exception> warnings = new List<Exception>();
        string filepath;
        MigrationProgressDialog dialog = null;
        IWin32Window owner;
        string savePath;
        /// <summary>
        /// Chooses both the migration direction passed to BeginMigration and the filter of the save
        /// dialog.
        /// </summary>
        bool isWfx = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filepath">The location of the file to migrate</param>
        /// <param name="owner">The owner of the dialog</param>
        /// <param name="savePath">The file location to save the migrated file after migration is complete. 
        /// This skips the save dialog. If no path if supplied, a save dialog will be shown at the end of the migration.</param>
        public MigrateWfxAction(string filepath, IWin32Window owner = null, string savePath = null)
        {
            // With no owner given, the designer's main form parents both the progress and save
            // dialogs.
            if (owner == null)
                owner = DUIManager.Instance.Form;
            this.owner = owner;
            this.filepath = filepath;
            this.savePath = savePath;
            // The comparison ignores case, so Flow.WFX sets this to true and Flow.wfi sets it to
            // false.
            isWfx = string.Equals(Path.GetExtension(this.filepath), ".wfx", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <returns>
        /// Returns a DesignerNotification of type MigratedWfxNotification containing information about the filename.
        /// If an exception was thrown, the DesignerNotification will be the result of ReportError.
        /// </returns>
        protected override DesignerNotification Execute()
        {
            try
            {
                WorkflowFileMigrationResult result = null;
                // The dialog is kept in the field, so its IsCancelled can still be read after the
                // using block when deciding between saving and cancelling.
                dialog = new MigrationProgressDialog();
                using (dialog)
                {
                    // The icon only lives long enough to produce the bitmap handed to the dialog
                    // header.
                    using (var icon = new System.Drawing.Icon(Resources.Workflow, 32, 32))
                    {
                        dialog.InitializeDialog(String.Format(Resources.Migration_Caption, filepath), icon.ToBitmap(), true);
                        // Marquee style shows activity only, since migration progress is not
                        // measured.
                        dialog.InitializeProgressBar(100, ProgressBarStyle.Marquee, 1);
                        dialog.ShowRtl(owner);
                    }
                    using (var connection = WorkflowConnection.CreateDefaultConnection())
                    {
                        var operation = new WorkflowFileMigrationOperation(connection);
                        // The sharing flags let other readers open the source, and let it be
                        // deleted, while it is being uploaded.
                        using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
                        {
                            dialog.UpdateProgressText(Resources.Migration_Uploading);
                            var asyncResult = operation.BeginMigration(stream, isWfx);
                            dialog.UpdateProgressText(Resources.Migration_Waiting);
                            // Each wait lasts at most 50 ms and DoEvents runs between waits,
                            // keeping the UI thread processing messages so a cancel on the dialog
                            // can register. On cancel the loop exits without EndMigration being
                            // called.
                            while (!asyncResult.IsCompleted)
                            {
                                asyncResult.AsyncWaitHandle.WaitOne(50);
                                if (dialog.IsCancelled)
                                {
                                    break;
                                }
                                Application.DoEvents();
                            }
                            if (!dialog.IsCancelled)
                            {
                                // Called only after the async result reports completion and the
                                // dialog was not cancelled.
                                result = operation.EndMigration(asyncResult);
                                dialog.UpdateProgressText(Resources.Migration_Downloading);
                            }
                        }
                    }
                }
                if(!dialog.IsCancelled && result != null)
                {
                    using (var save = new SaveFileDialog())
                    {
                        // For example, C:\Data\Order.wfx is suggested as "Order - " plus the
                        // Migration_NewFileName text plus ".wfx", keeping the source extension.
                        var suggestedFileName = String.Format("{0} - {1}{2}", Path.GetFileNameWithoutExtension(filepath), Resources.Migration_NewFileName, Path.GetExtension(filepath));
                        save.Filter = isWfx ? CommonWorkflowSR.Files.WfxFileFilter : CommonWorkflowSR.Files.WfiFileFilter;
                        save.Title = Resources.Migration_Save;
                        save.AddExtension = true;
                        save.FileName = suggestedFileName;
                        // A supplied savePath short-circuits the condition, so no dialog is shown.
                        // Otherwise only OK proceeds, and any other dialog result counts as
                        // cancellation.
                        if (!String.IsNullOrEmpty(savePath) || save.ShowDialog(owner) == DialogResult.OK)
                        {
                            if (string.IsNullOrEmpty(savePath))
                            {
                                // The chosen path is stored in the field, so a later Execute on
                                // the same instance would save there without prompting.
                                savePath = save.FileName;
                            }
                            using (var xmlResult = result.DownloadMigratedXml())
                            {
                                xmlResult.StreamToFile(savePath);
                            }
                            return new MigratedWfxNotification()
                            {
                                FilePath = savePath
                            };
                        }
                        else
                        {
                            throw new OperationCanceledException();
                        }
                    }
                }
                else if (dialog.IsCancelled)
                {
                    // Reached when the user cancelled while waiting. A finished run with a null
                    // result falls through to the empty notification instead.
                    throw new OperationCanceledException();
                }
            }
            catch (OperationCanceledException canceled)
            {
                var notification = DesignerNotification.ReportError(canceled);
                // Handled is set only for cancellation. Other exceptions are returned below
                // exactly as ReportError builds them.
                notification.Handled = true;
                return notification;
            }
            catch (Exception ex)
            {
                return DesignerNotification.ReportError(ex);
            }

            return DesignerNotification.Empty;
        }
    }
}
