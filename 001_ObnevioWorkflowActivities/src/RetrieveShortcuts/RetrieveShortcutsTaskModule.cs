namespace Obnevio.Workflow.Activities.RetrieveShortcuts
{
    using System;
    using System.Collections.Generic;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime.Hosting;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Connection;
    using Obnevio.Connection.Lfso;
    using Obnevio.Workflow.ComponentModel.IO;

    /// <summary>
    /// Defines a class that provides the inner execution logic associated with the RetrieveShortcutsTaskActiivty.
    /// </summary>
    public class RetrieveShortcutsTaskModule : ObnevioTaskModuleImpl<RetrieveShortcutsTaskOptions>
    {
        /// <summary>
        /// Writes every readable shortcut of the entry into an entry listing and returns the
        /// listing's count and workflow path. The result is added even when the entry is not found,
        /// with whatever count the listing holds.
        /// </summary>
        protected override void OnExecute(List<Object> results)
        {
            string outputPath = string.Empty;
            WFFileInfo workflowFilePath = new WFFileInfo(Options.WorkflowPath);
            // The workflow path is turned into a Windows path for the listing writer; the
            // reference is released once the path string is taken.
            using (WindowsFileRef fileRef = workflowFilePath.GetWindowsFileReference())
            {
                outputPath = fileRef.WindowsPath;
            }

            using (EntryListing list = EntryListing.CreateForWrite(outputPath, Connection.DatabaseName, Connection.ServerName, null))
            {
                ILFEntry parent;
                if (Connection.Repository.TryGetEntryById(Options.Entry.Id, out parent))
                {
                    LFCollection<ILFShortcut> shortcuts = parent.GetAllShortcuts();
                    IEnumerator<ILFShortcut> e = shortcuts.GetEnumerator();
                    bool done = false;
                    bool fileExists = false;
                    // Handled errors so far. The enumerator reads each item at most once, so more
                    // errors than items means it is stuck at one position.
                    int handledErrors = 0;
                    if (shortcuts.Count > 0)
                    {
                        // Current is read before the first MoveNext, so it is normally null and
                        // the first pass only advances the enumerator.
                        ILFShortcut current = e.Current;
                        while (done == false)
                        {
                            try
                            {
                                if (current != null && current.BackingObject != null && fileExists == false)
                                {
                                    list.AddEntry(current);
                                }
                                // When MoveNext itself throws, the loop calls it again, which moves
                                // past the unreadable item where the enumerator has already advanced.
                                done = !e.MoveNext();
                                current = e.Current;
                                // fileExists is true only when ProcessException handled an error.
                                // It then skips adding the current item on the retry, and is
                                // cleared once the enumerator has moved on.
                                fileExists = false;
                            }
                            catch (Exception ex)
                            {
                                if (ProcessException(ex, current))
                                {
                                    // An enumerator that does not advance past an item it cannot
                                    // read would throw forever, so enumeration ends once there are
                                    // more handled errors than items.
                                    done = ++handledErrors > shortcuts.Count;
                                    fileExists = true;
                                }
                                else
                                {
                                    throw;
                                }

                            }
                        }
                    }
                }

                RetrieveShortcutsTaskResult result = new RetrieveShortcutsTaskResult();
                result.Count = list.EntryCount;
                result.OutputFile = Options.WorkflowPath;
                results.Add(result);
            }
        }
        /// <summary>
        /// Returns true for LFSO errors that are only warned about. Other LFSO codes are rethrown
        /// as LFSOException, and non-LFSO errors return false so the caller rethrows the original.
        /// </summary>
        private bool ProcessException(Exception ex, ILFShortcut shortcut)
        {
            if (LFSOException.IsLFSOException(ex))
            {
                LFSOException lferror = new LFSOException(ex);

                if (lferror.ErrorCode == (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND)
                {
                    AddWarning(ex.Message);
                    return true;
                }
                // This warning names the shortcut ID, so it is given only when a shortcut is at
                // hand.
                if (shortcut != null && lferror.ErrorCode == (int)CrErrorEnum.LFCR_E_ACCESS_DENIED)
                {
                    this.AddWarning(string.Format(ActivityWarnings.RetrieveShortcuts_UnableToRetrieveDueToError, shortcut.ID, ex.Message));
                    return true;
                }
                throw lferror;
            }
            return false;
        }
    }
}
