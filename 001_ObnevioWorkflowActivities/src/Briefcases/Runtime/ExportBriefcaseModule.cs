/*
 * Writes the repository entries listed in ExportBriefcaseTaskOptions into one briefcase file and
 * reports the outcome as an ExportBriefcaseTaskResult. OnExecute resolves the target path, creates
 * its directory if needed and opens the output stream. ExportEntriesAsBriefcase then sets up the
 * repository's briefcase exporter from the option flags, adds each document or folder it finds and
 * runs the export into that stream. The Cancelled property is checked while entries are gathered
 * and, through CheckIfCancelled, during the export itself.
 */
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Obnevio.Workflow.Activities.Briefcases.Runtime

{
    /// <summary>
    /// Activity to export a file as briefcase.
    /// </summary>
    public sealed class ExportBriefcaseModule : ObnevioTaskModuleImpl<ExportBriefcaseTaskOptions>
    {
        /// <summary>
        /// Calls LFEntry.IFExportingBriefcaseExporter passing in the module entries.
        /// </summary>
        protected override void OnExecute(List<object> results)
        {
            WorkflowFileData exportFile = this.Options.ExportFilePath;
            string exportPath = exportFile.WorkflowPath;
            string originalWFPath = exportPath;      // save off the original WF path so we can reinsert it into the result
            // A path without the WindowsFile flag is a workflow path; it is mapped to a Windows
            // path through WFFileInfo, and only that mapped path is used to open the file.
            if (!exportFile.HasFlag(WorkflowFileFlags.WindowsFile))
            {
                WFFileInfo filePath = new WFFileInfo(exportPath);
                using (WindowsFileRef windowsFile = filePath.GetWindowsFileReference())
                {
                    exportPath = windowsFile.WindowsPath;
                }
            }

            System.IO.FileInfo export_filepath = new System.IO.FileInfo(exportPath);
            // Creates any missing folders so that opening the FileStream below does not fail for a
            // new destination.
            if (!export_filepath.Directory.Exists)
            {
                export_filepath.Directory.Create();
            }

            ExportBriefcaseTaskResult result = new ExportBriefcaseTaskResult();
            result.WorkflowPath = originalWFPath;
            // FileMode.Create makes a new file or truncates an existing one, so the file exists
            // even when nothing ends up exported; FileShare.Read and Delete let other processes
            // read or delete it while it is open.
            using (FileStream outStream = new FileStream(export_filepath.FullName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete))
            {
                this.ExportEntriesAsBriefcase(outStream, result);
                results.Add(result);
            }
        }

        /// <summary>
        /// Exports all documents in the entries parameter as a briefcase file.
        /// </summary>
        /// <param name="stream">A stream to write to</param>
        private void ExportEntriesAsBriefcase(FileStream stream, ExportBriefcaseTaskResult result)
        {
            LFDatabase repository = this.Connection.Repository;
            using (LFBriefcaseExporter exporter = repository.CreateBriefcaseExporter())
            {
                exporter.ExcludeAnnotations = this.HasOption(EntryExportOptions.ExcludeAnnotations);
                exporter.ExcludeDocuments = this.HasOption(EntryExportOptions.ExcludeDocuments);
                exporter.ExcludeElectFiles = this.HasOption(EntryExportOptions.ExcludeEdoc);
                exporter.ExcludeImages = this.HasOption(EntryExportOptions.ExcludeImages);
                exporter.ExcludeShortcuts = this.HasOption(EntryExportOptions.ExcludeShortcuts);
                exporter.ExcludeText = this.HasOption(EntryExportOptions.ExcludeText);
                exporter.ExcludeThumbnails = this.HasOption(EntryExportOptions.ExcludeThumbnails);
                exporter.ExcludeUsernames = this.HasOption(EntryExportOptions.ExcludeUserNames);
                exporter.IncludeAuditData = this.HasOption(EntryExportOptions.IncludeAuditData);
                exporter.IncludeDocumentSignatures = this.HasOption(EntryExportOptions.IncludeSignatures);
                exporter.IncludeFolderTree = this.HasOption(EntryExportOptions.IncludeFolderTree);
                exporter.IncludeRMData = this.HasOption(EntryExportOptions.IncludeRMData);
                exporter.IncludeVersionHistory = this.HasOption(EntryExportOptions.IncludeVersionHistory);
                exporter.RecurseSubfolders = this.HasOption(EntryExportOptions.RecurseSubfolders);
                exporter.RedactFiles = this.HasOption(EntryExportOptions.RedactFiles);

                // encrypt briefcase with password as needed
                if (!string.IsNullOrEmpty(this.Options.BriefcaseCipher))
                {
                    SecureString cipher = new SecureString(this.Options.BriefcaseCipher, true);
                    exporter.AddPassword(cipher.Decrypt());
                }
                // Records whether at least one document or folder reached the exporter; this
                // decides between running the export and reporting an empty briefcase.
                bool hasEntryToExport = false;

                foreach (ObnevioTaskEntry entry in this.Options.Entries)
                {
                    ILFEntry ilfEntry;
                    // An entry that cannot be found, and any entry reached after cancellation,
                    // falls to the warning branch; found entries that are neither documents nor
                    // folders are skipped without a warning.
                    if (repository.TryGetEntryById(entry.Id, out ilfEntry) && !this.Cancelled)
                    {
                        if (ilfEntry.EntryType == LFEntryType.Document)
                        {
                            exporter.AddEntry(ilfEntry);
                            hasEntryToExport = true;
                        }
                        else if (ilfEntry.EntryType == LFEntryType.Folder || ilfEntry.EntryType == LFEntryType.Folder)
                        {
                            exporter.AddFolder(ilfEntry as ILFFolder);
                            hasEntryToExport = true;
                        }
                        ilfEntry.Dispose();
                    }
                    else
                    {
                        this.AddWarning(string.Format(ActivityWarnings.BriefcaseExport_EntryNotFound, entry.FullPath));
                    }
                }

                // When entries were added and the task is not cancelled, the export runs and its
                // warning count and log file name go into the result; if cancelled here, nothing
                // is exported and the result keeps its defaults.
                if (!this.Cancelled && hasEntryToExport)
                {
                    exporter.Export(stream, this.CheckIfCancelled);
                    result.WarningCount = exporter.WarningCount;
                    result.LogFileName = exporter.LogFileName;
                }
                else if (!hasEntryToExport)
                {
                    // OnExecute has already created the output file, so in this case it stays
                    // zero-length, and IsEmptyFile tells the caller so.
                    AddWarning(ActivityWarnings.ExportBriefcase_Empty);
                    result.IsEmptyFile = true;
                }

            }
        }

        /// <summary>
        /// Callback passed to Export; setting args.Cancel from Cancelled lets the exporter stop
        /// part-way when the task is cancelled.
        /// </summary>
        private void CheckIfCancelled(object sender, System.ComponentModel.CancelEventArgs args)
        {
            args.Cancel = this.Cancelled;
        }

        /// <summary>
        /// True only when every bit of the given flag is set in ExportOptions; for example, with
        /// ExportOptions = ExcludeImages | RecurseSubfolders, HasOption(ExcludeImages) is true and
        /// HasOption(ExcludeText) is false.
        /// </summary>
        private bool HasOption(EntryExportOptions entryExportOptions)
        {
            return (this.Options.ExportOptions & entryExportOptions) == entryExportOptions;
        }
    }
}
