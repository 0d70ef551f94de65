/*
 * Designer actions for moving workflow definitions in and out of .wfi files, plus a few related
 * dialogs: export, import, the info-tip window, the trustee directory configuration, and opening a
 * workflow file on a canvas. Each class overrides DesignerAction.Execute and shows its dialogs
 * through DUIManager. Apart from a failed migration during import, each Execute returns
 * DesignerNotification.Empty. Export writes the chosen workflows either into one file or into one
 * file per workflow in a chosen folder. Import checks the file's format version, may migrate an
 * 8.0 file into a temporary copy, and runs the importer on a BackgroundWorker behind a progress
 * dialog; ImportFinished then opens workflows, reports results and deletes the temporary copy. The
 * import steps pass their state through instance fields, so one instance holds the state of one
 * import at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

using Obnevio.Project;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;

using Cursor = System.Windows.Forms.Cursor;



namespace Obnevio.Workflow.Actions
{
    using Resources = Obnevio.Workflow.Designer.Resources;

    /// <summary>
    /// Lets the user pick published workflows and export them as .wfi files, either all into one
    /// file or each into its own file in a chosen folder.
    /// </summary>
    public class ShowExportWizardAction : DesignerAction
    {
        protected override DesignerNotification Execute()
        {
            try
            {
                // Sets the UI culture so that dialogs shown on this thread use the designer's
                // chosen culture.
                Thread.CurrentThread.CurrentUICulture = DUIManager.Instance.CultureInfo;

                // The same connection is passed to the choose dialog and to every export call, and
                // it is disposed only after all exports have finished.
                using (WorkflowConnection conn = WorkflowConnection.CreateDefaultConnection())
                {
                    using (Obnevio.Workflow.UI.ChooseWorkflowDialog dlg = new ChooseWorkflowDialog(true, conn))
                    {
                        dlg.HelpTopic = "Exporting Workflow Definitions";
                        dlg.ExportIndividually = WFSettings.Current.ExportIndividualWorkflows;
                        if (DUIManager.Instance.ShowDialog(dlg) == DialogResult.OK)
                        {
                            // The individual-export preference is saved only when more than one
                            // workflow was chosen, so a choice made with a single workflow leaves
                            // the stored preference unchanged.
                            if (dlg.SelectedWorkflows.Count > 1)
                                WFSettings.Current.ExportIndividualWorkflows = dlg.ExportIndividually;

                            if (dlg.ExportIndividually)
                            {
                                using (FolderBrowserDialog saveDialog = new FolderBrowserDialog())
                                {
                                    saveDialog.Description = CommonWorkflowStrings.Exporting_SaveFile_Title;
                                    if (DUIManager.Instance.ShowDialog(saveDialog) == DialogResult.OK)
                                    {
                                        int errorCount = 0;
                                        // Each workflow is exported on its own as a one-item list,
                                        // and a failure is counted and reported without stopping
                                        // the remaining workflows.
                                        foreach (PublishedWorkflow selectedWorkflow in dlg.SelectedWorkflows)
                                        {
                                            var workflowList = new List<PublishedWorkflow>();
                                            workflowList.Add(selectedWorkflow);

                                            string fileName = CommonWorkflowSR.Files.CleanFileName(selectedWorkflow.Name);
                                            string filePath = fileName + ".wfi";

                                            // Avoids overwriting existing files: if the plain name
                                            // is taken, RenamedWorkflowFormat is tried with 1,
                                            // then 2 and so on until a free name is found. For
                                            // example, with the plain name and the number-1 name
                                            // both present, the file gets number 2.
                                            var fileNumber = 1;
                                            while (File.Exists(Path.Combine(saveDialog.SelectedPath, filePath)))
                                            {
                                                filePath = string.Format(Resources.RenamedWorkflowFormat, fileName, fileNumber.ToString()) + ".wfi";
                                                fileNumber++;
                                            }

                                            var combinedPath = Path.Combine(saveDialog.SelectedPath, filePath);

                                            try
                                            {
                                                Designer.Wfi.WorkflowExporter.Export(workflowList, combinedPath, conn, DUIManager.Instance.Version);
                                            }
                                            catch (Exception ex)
                                            {
                                                errorCount++;
                                                // Each failure shows its own error and the possibly
                                                // partial file is deleted; a failed delete is
                                                // ignored so the loop continues.
                                                BaseProject.ShowErrorMessage(ex, true);

                                                // Attempt to clean up invalid export
                                                try { File.Delete(combinedPath); }
                                                catch { }
                                            }
                                        }
                                        // After the loop, one summary carries the count of failed
                                        // workflows; for example, 2 failures out of 5 gives a
                                        // count of 2.
                                        if (errorCount > 0)
                                            DUIManager.Instance.ShowErrorBox(string.Format(Resources.ExportIndividualFailed, errorCount));
                                    }
                                }
                            }
                            else
                            {
                                // All selected workflows go into one file, and the suggested name
                                // comes from the first selected workflow.
                                using (SaveFileDialog saveDialog = new SaveFileDialog())
                                {
                                    saveDialog.AddExtension = true;
                                    saveDialog.Filter = CommonWorkflowSR.Files.WfiFileFilter;
                                    saveDialog.FilterIndex = 1;
                                    // With OverwritePrompt the dialog itself asks before replacing
                                    // an existing file, whereas the folder branch renames instead.
                                    saveDialog.OverwritePrompt = true;
                                    saveDialog.RestoreDirectory = true;
                                    saveDialog.Title = CommonWorkflowStrings.Exporting_SaveFile_Title;
                                    saveDialog.FileName = CommonWorkflowSR.Files.CleanFileName(dlg.SelectedWorkflows[0].Name);

                                    if (DUIManager.Instance.ShowDialog(saveDialog) == DialogResult.OK)
                                    {
                                        // Makes sure the written file ends in .wfi even when the
                                        // typed name lacks that extension.
                                        if (!saveDialog.FileName.EndsWith(".wfi"))
                                        {
                                            saveDialog.FileName += ".wfi";
                                        }
                                        try
                                        {
                                            Designer.Wfi.WorkflowExporter.Export(dlg.SelectedWorkflows, saveDialog.FileName, conn, DUIManager.Instance.Version);
                                        }
                                        catch (Exception ex)
                                        {
                                            // On failure the exception is shown and the possibly
                                            // partial file is removed, ignoring any failure of the
                                            // delete.
                                            DUIManager.Instance.ShowException(ex);

                                            // Attempt to clean up invalid export
                                            try { File.Delete(saveDialog.FileName); }
                                            catch { }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-export handlers, such as creating the
                // connection or showing a dialog.
                DUIManager.Instance.ShowException(ex);
            }

            return DesignerNotification.Empty;
        }
    }

    /// <summary>
    /// Imports workflows from a .wfi file, either the one given to the constructor or one the user
    /// picks, through the import wizard and a background import.
    /// </summary>
    public class ShowImportWizardAction : DesignerAction
    {
        /// <summary>
        /// Holds the path of the migrated copy of an 8.0 file and stays empty when no migration
        /// happened; the cleanup code checks it to know whether there is a file to delete.
        /// </summary>
        private string tempFileName = string.Empty;
        /// <summary>
        /// Starts as the constructor argument (null for the parameterless constructor), is replaced
        /// by the picked file, and after a migration is replaced again by the temporary copy.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Set in Execute and read later by the background worker and ImportFinished, so these
        /// fields carry the import across the thread switch and the completion callback.
        /// </summary>
        private Designer.Wfi.WorkflowImporter importer;
        private Designer.UI.ImportProgressDialog progressDialog;
        /// <summary>
        /// Copied from the wizard so that ImportFinished, which runs after the wizard is disposed,
        /// still knows whether to open the imported workflows.
        /// </summary>
        private bool openWorkflowsAfterImport;
        /// <summary>
        /// Shared by OpenPreviewingWorkflows and OpenImportedWorkflows and never reset, so previews
        /// and opened imports count against one limit.
        /// </summary>
        private int workflowsOpenedThusFar = 0;

        /// <summary>
        /// Both limits are passed to the wizard, and PreviewWorkflowsMax also caps how many
        /// canvases are opened after the import.
        /// </summary>
        private static int PreviewWorkflowsMaxBeforeWarning = 10;
        private static int PreviewWorkflowsMax = 25;

        public ShowImportWizardAction() { }

        public ShowImportWizardAction(string fileName)
        {
            this.fileName = fileName;
        }

        protected override DesignerNotification Execute()
        {
            try
            {
                // Allow the user to select a file to import
                if (string.IsNullOrEmpty(fileName))
                {
                    // Runs only when no file was given; if the user cancels, fileName stays empty
                    // and the checks below skip the import.
                    using (OpenFileDialog openDialog = new OpenFileDialog())
                    {
                        openDialog.Filter = CommonWorkflowSR.Files.WfiFileFilter;
                        openDialog.FilterIndex = 1;
                        openDialog.Multiselect = false;
                        openDialog.Title = Resources.ImportDialogTitle;

                        if (DUIManager.Instance.ShowDialog(openDialog) == DialogResult.OK)
                        {
                            fileName = openDialog.FileName;
                        }
                    }
                }

                // A missing or cancelled file skips everything and returns Empty without any
                // message.
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                    // The reader only peeks at the root element's Version attribute; with
                    // CheckCharacters off, characters invalid in XML do not stop this check.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreComments = true;
                    settings.IgnoreWhitespace = true;
                    settings.CheckCharacters = false;

                    // The reader is closed when this block ends, before LoadExportedWorkflows
                    // opens the file again.
                    using (XmlReader xr = XmlReader.Create(fileName, settings))
                    {
                        // Look for root ExportedWorkflows element
                        if (xr.ReadToFollowing("ExportedWorkflows"))
                        {
                            // Check the file format version
                            var fileVersion = new Version(xr.GetAttribute("Version"));

                            // Only an 8.0 file triggers migration; a file with another version or
                            // without an ExportedWorkflows element goes straight to the importer.
                            // A missing Version attribute makes the Version constructor throw, and
                            // the outer catch shows that error.
                            if (fileVersion.Major == WorkflowConnectionVersions.WorkflowVersion8_0Major
                                && fileVersion.Minor == WorkflowConnectionVersions.WorkflowVersion8_0Minor)
                            {
                                // This is a .wfi file from version 8.0.  The user has the option of migrating it to the
                                // latest version before continuing with the import; the migrated file is written to tempFileName.
                                tempFileName = Path.GetTempFileName();
                                // The migration writes into the temporary file, and fileName is
                                // switched to that copy before the result is checked, so a
                                // successful migration imports the migrated copy.
                                var notification = new MigrateWfxAction(fileName, DUIManager.Instance.Form, tempFileName).Invoke();
                                fileName = tempFileName;
                                if (notification.Error != null)
                                {
                                    // Cancelling the migration counts as declining the import,
                                    // while any other error is returned as the notification for
                                    // the caller to display.
                                    if (notification.Error is OperationCanceledException)
                                    {
                                        // If they chose not to migrate the file, simply return without importing.
                                        return DesignerNotification.Empty;
                                    }
                                    else
                                    {
                                        // Something went wrong with the migration; return the error to be displayed later.
                                        return notification;
                                    }
                                }
                            }
                        }
                    }

                    // The importer is created and loaded from fileName before the wizard opens,
                    // and the same importer is later used by the worker and by ImportFinished.
                    using (WorkflowConnection conn = WorkflowConnection.CreateDefaultConnection())
                    {
                        importer = new Designer.Wfi.WorkflowImporter(conn, true);
                        importer.LoadExportedWorkflows(fileName);

                        using (Designer.UI.WorkflowImportWizard importUI = new Designer.UI.WorkflowImportWizard(importer, PreviewWorkflowsMaxBeforeWarning, PreviewWorkflowsMax))
                        {
                            // Appends the file name without its extension to the title, so a title
                            // T and a file Orders.wfi give "T - Orders"; after a migration this is
                            // the temporary file's name.
                            importUI.Text = String.Format("{0} - {1}", importUI.Text, Path.GetFileNameWithoutExtension(fileName));

                            if (DUIManager.Instance.ShowDialog(importUI) == DialogResult.OK)
                            {
                                openWorkflowsAfterImport = importUI.OpenWorkflowsAfterImport;
                                // progressDialog is created and shown before RunWorkerAsync
                                // because ImportWorkflows passes its ReportProgress method to the
                                // importer as the progress callback.
                                BackgroundWorker reporter = new BackgroundWorker();
                                progressDialog = new Designer.UI.ImportProgressDialog(importer);
                                progressDialog.ShowRtl(Designer.UI.DUIManager.Instance.Form);
                                // The handlers are attached before RunWorkerAsync starts the
                                // worker; on this path the temporary file is deleted later, in
                                // ImportFinished.
                                reporter.DoWork += new DoWorkEventHandler(ImportWorkflows);
                                reporter.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ImportFinished);
                                reporter.RunWorkerAsync();
                            }
                            else
                            {
                                // make sure to clean up any linked objects created in Compile
                                importer.CleanUpLinkedObjects();

                                // ImportFinished never runs when the wizard is cancelled, so the
                                // migrated temporary copy is removed here instead.
                                if (!String.IsNullOrEmpty(tempFileName))
                                {
                                    try { File.Delete(tempFileName); }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from picking the file, reading its version, loading it or running the
                // wizard are shown here, and Execute still returns Empty.
                DUIManager.Instance.ShowException(ex);
            }

            return DesignerNotification.Empty;
        }



        /// <summary>
        /// Opens a sequential-workflow canvas for each workflow the importer marks for preview. The
        /// shared counter is checked before each open, so opening continues for counts 0 through
        /// PreviewWorkflowsMax and stops once the counter passes it.
        /// </summary>
        private void OpenPreviewingWorkflows(Designer.Wfi.WorkflowImporter importer)
        {
            foreach (LfSequentialWorkflowProxy seqWorkflow in importer.WorkflowsToPreview)
            {
                // If we've already exceeded the maximum number of workflows to show
                // we should stop showing the preview of the workflow be they have been compiled or not.
                // This ensures that we do not show a million workflows to preview
                if (workflowsOpenedThusFar > PreviewWorkflowsMax)
                {
                    return;
                }

                DUIManager.Instance.OpenCanvas(typeof(SequentialWorkflowCanvas), seqWorkflow);
                workflowsOpenedThusFar++;
            }
        }

        /// <summary>
        /// Opens each imported workflow through OpenWorkflowAction, continuing the count left by
        /// the previews; with 20 previews already open, at most 6 more workflows open here.
        /// </summary>
        private void OpenImportedWorkflows(Designer.Wfi.WorkflowImporter importer)
        {
            foreach (PublishedWorkflow workflow in importer.Results)
            {
                // If we've already exceeded the maximum number of workflows to show
                // we should stop showing the preview of the workflow be they have been compiled or not.
                // This ensures that we do not show a million workflows to preview
                if (workflowsOpenedThusFar > PreviewWorkflowsMax)
                {
                    return;
                }

                OpenWorkflowAction.OpenWorkflowInCanvas(workflow);
                workflowsOpenedThusFar++;
            }
        }

        /// <summary>
        /// Runs on the worker's thread, so the thread culture is set first. The result is either an
        /// ImportResult or the caught exception, and ImportFinished tells the two apart by type.
        /// </summary>
        private void ImportWorkflows(object sender, DoWorkEventArgs e)
        {
            try
            {
                BaseProject.SetThreadCulture();
                e.Result = importer.TryImport(progressDialog.ReportProgress);
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Runs when the worker finishes. It closes the progress dialog on the form's thread, opens
        /// previews and imported workflows through Form.Invoke, reports success or errors, and
        /// deletes any migrated temporary file.
        /// </summary>
        internal void ImportFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            // Close the progress dialog
            DUIManager.Instance.Form.BeginInvoke((MethodInvoker)delegate()
            {
                progressDialog.Close();
            });

            if (e.Result is Designer.Wfi.ImportResult)
            {
                Designer.Wfi.ImportResult result = (Designer.Wfi.ImportResult)e.Result;

                // Previews open for Completed, PublishingFailed and any other non-cancelled
                // result, while a cancelled import opens nothing.
                if (!(result == Designer.Wfi.ImportResult.Cancelled))
                {
                    // Allow the user to preview any workflow diagrams that could not be opened in the import process,
                    // generally due to invalid types.
                    DUIManager.Instance.Form.Invoke((MethodInvoker)delegate
                    {
                        OpenPreviewingWorkflows(importer);
                    });

                    if (openWorkflowsAfterImport)
                    {
                        DUIManager.Instance.Form.Invoke((MethodInvoker)delegate
                        {
                            OpenImportedWorkflows(importer);
                        });
                    }
                }

                // Only a Completed import raises a WorkflowPublishedNotification, one for each
                // workflow in importer.Results.
                if (result == Designer.Wfi.ImportResult.Completed)
                {
                    DUIManager.Instance.ShowMessageBox(Designer.Resources.Import_Succeeded, MessageBoxButtons.OK, MessageBoxIcon.None);

                    // Raise published notifications for all imported files
                    foreach (PublishedWorkflow newWorkflow in importer.Results)
                    {
                        var notification = new Notifications.WorkflowPublishedNotification(newWorkflow, false);
                        DUIManagerBase.Instance.NotifyCommandProcessors(notification);
                    }
                }
                else if (result == Designer.Wfi.ImportResult.PublishingFailed)
                {
                    // Display the publishing errors to the user
                    var sb = String.Empty;
                    // A single error gets the short error dialog; otherwise the messages are
                    // joined one per line under Import_Failed, so an empty error list shows only
                    // that heading.
                    if (importer.PublishingErrors.Count == 1)
                    {
                        ShortErrorDialog.ShowDialog(importer.PublishingErrors[0], Designer.UI.DUIManager.Instance.Form);
                    }
                    else
                    {
                        foreach (Exception ex in importer.PublishingErrors)
                        {
                            sb += ex.Message + Environment.NewLine;
                        }
                        DUIManager.Instance.ShowErrorBox(Designer.Resources.Import_Failed + Environment.NewLine +
                                    Environment.NewLine + sb);
                    }
                }
            }
            else if (e.Result is Exception)
            {
                // An exception from the worker is reported twice: once as a box with its message
                // and once through BaseProject.ShowErrorMessage.
                Exception ex = e.Result as Exception;
                DUIManager.Instance.ShowErrorBox(Designer.Resources.Import_Failed + Environment.NewLine + Environment.NewLine + ex.Message);
                BaseProject.ShowErrorMessage(ex, true);
            }

            // Runs for every worker outcome and removes the migrated copy, ignoring any failure of
            // the delete.
            if (!String.IsNullOrEmpty(tempFileName))
            {
                try { File.Delete(tempFileName); }
                catch { }
            }
        }
    }

    /// <summary>
    /// Shows the info-tip window at a chosen tip, then stores the tip reached and the startup
    /// setting back into WFSettings.
    /// </summary>
    public class ShowInfoTipAction : DesignerAction
    {
        /// <summary>
        /// Chains to the startup constructor, which sets the index to saved+1, and then replaces it
        /// with the saved index. So opening tips by hand shows the last tip seen: a saved 3 gives 3
        /// here but 4 at startup, and a saved -1 gives 0 for both.
        /// </summary>
        public ShowInfoTipAction()
            : this(false)
        {
            CurrentIndex = WFSettings.Current.CurrentInfoTipNumber;
            if (CurrentIndex == -1)
                CurrentIndex = 0;
        }

        public ShowInfoTipAction(bool fromStartup)
        {
            FromStartup = fromStartup;
            CurrentIndex = WFSettings.Current.CurrentInfoTipNumber + 1;
        }

        public bool FromStartup { get; set; }
        public int CurrentIndex { get; set; }
        public IWin32Window ParentWindow { get; set; }


        protected override DesignerNotification Execute()
        {
            // At startup the window is skipped when startup tips are turned off, while a manual
            // open ignores that setting.
            if (FromStartup && !WFSettings.Current.ShowInfoTipsOnStartup)
                return DesignerNotification.Empty;

            // The parent falls back from ParentWindow to the active form, and then to the main
            // designer form.
            IWin32Window parent = ParentWindow;
            if (parent == null)
                parent = Form.ActiveForm;
            if (parent == null)
                parent = DUIManagerBase.Instance.Form;

            try
            {
                using (Obnevio.UI.InfoTipForm infoTipForm = new Obnevio.UI.InfoTipForm())
                {
                    infoTipForm.TitlePrefix = Resources.WelcomeToWorkflow91;
                    infoTipForm.ShowInfoTipsOnStartup = WFSettings.Current.ShowInfoTipsOnStartup;
                    InfoTipJunction.AddInfoTipsToForm(infoTipForm);

                    // When no tips are loaded, nothing is shown and the settings are left as they
                    // were.
                    if (infoTipForm.InfoTipCount > 0)
                    {
                        infoTipForm.NavigateTo(CurrentIndex);
                        infoTipForm.ShowDialogRtl(parent);
                        // Read after the dialog returns, so the next open starts from the tip
                        // where the user stopped.
                        WFSettings.Current.CurrentInfoTipNumber = infoTipForm.CurrentTipIndex;
                        WFSettings.Current.ShowInfoTipsOnStartup = infoTipForm.ShowInfoTipsOnStartup;
                    }
                }
            }
            catch (Exception err)
            {
                // Failures go to ExceptionHandler.DiagnosticException instead of
                // DUIManager.ShowException as in the other actions.
                ExceptionHandler.DiagnosticException(err);
            }

            return DesignerNotification.Empty;
        }
    }

    /// <summary>
    /// Opens the user provider configuration dialog and shows any exception thrown while doing so.
    /// </summary>
    public sealed class ViewTrusteeDirectoriesAction : DesignerAction
    {
        protected override DesignerNotification Execute()
        {
            try
            {
                using (Designer.UI.UserProviderConfiguration upConfig = new Designer.UI.UserProviderConfiguration())
                {
                    DUIManager.Instance.ShowDialog(upConfig);
                }
            }
            catch (Exception err)
            {
                DUIManager.Instance.ShowException(err);
            }
            return DesignerNotification.Empty;
        }
    }

    /// <summary>
    /// Opens a workflow file on a canvas and optionally adds it to the recent-files list.
    /// </summary>
    public class OpenWorkflowFileAction: DesignerAction
    {
        private String file;
        private bool addToRecentFiles = true;

        public OpenWorkflowFileAction(String file)
        {
            this.file = file;
            // Files under the temp folder are kept out of recent files by a case-insensitive
            // substring check on the path; a file made by Path.GetTempFileName, for example,
            // matches.
            addToRecentFiles = !this.file.ToLowerInvariant().Contains(Path.GetTempPath().ToLowerInvariant());
        }

        public OpenWorkflowFileAction(String file, bool addToRecentFiles)
        {
            this.file = file;
            this.addToRecentFiles = addToRecentFiles;
        }

        protected override DesignerNotification Execute()
        {
            var uiDocument = DUIManager.Instance.OpenCanvas(file, addToRecentFiles);

            // A null result is ignored; if the opened document has no path recorded, the requested
            // path is stored on it.
            if (uiDocument != null && string.IsNullOrEmpty(uiDocument.FilePath))
                uiDocument.FilePath = file;

            return DesignerNotification.Empty;
        }
    }
}
