/*
 * Gathers entries and stores which repository entries are associated with a business process, both
 * as "$ENTRY" rows written through the database accessor and as the associated ID list on the
 * entity. Derived handlers share the connection, task module, database accessor and entity held
 * here. GetAssociatedEntries builds the input list. SetAssociatedEntryIds can first re-resolve
 * each entry against the repository through ProcessEntries, then applies the Append, Replace or
 * Remove method to the database rows and to the entity. Disposal releases the database accessor
 * before calling the virtual Dispose hook.
 */
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    internal abstract class BusinessProcessHandlerBase : IDisposable
    {
        /// <summary>
        /// Backing field for DatabaseAccessor; it stays null until it is assigned or first read
        /// through the property.
        /// </summary>
        private IBusinessProcessDBAccessor accessor;

        public BusinessProcessHandlerBase(LFConnection connection, IObnevioTaskModule module, IBusinessProcessDBAccessor accessor)
        {
            Connection = connection;
            Module = module;
            DatabaseAccessor = accessor;
        }

        public LFConnection Connection { get; set; }
        public LFBusinessProcessEntity ObnevioEntity { get; set; }
        /// <summary>
        /// The getter resolves an accessor from TypeKernel when none is set, so a null passed to
        /// the constructor is replaced on first use rather than causing a null reference.
        /// </summary>
        public IBusinessProcessDBAccessor DatabaseAccessor
        {
            get
            {
                if (accessor == null)
                {
                    accessor = Obnevio.TypeKernel.Get<IBusinessProcessDBAccessor>();
                }
                return accessor;
            }
            set
            {
                accessor = value;
            }
        }
        public IBusinessProcessLFAccessor ObnevioAccessor { get; set; }
        public IObnevioTaskModule Module { get; set; }

        /// <summary>
        /// The accessor is disposed first, then the derived class's Dispose(true) runs.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (DatabaseAccessor != null)
            {
                ((IDisposable)DatabaseAccessor).Dispose();
            }
            Dispose(true);
        }

        /// <summary>
        /// The result starts with a copy of the given entries, followed by the listing of every
        /// associated file that has the EnableEmail flag and still exists. Files without the flag
        /// or that no longer exist add nothing. Null arguments are treated as empty, so the result
        /// is never null.
        /// </summary>
        protected virtual EntryInformationCollection GetAssociatedEntries(
            EntryInformationCollection entries,
            List<WorkflowFileData> associatedEntryFiles)
        {
            EntryInformationCollection results = new EntryInformationCollection();

            if (entries != null)
            {
                results.AddRange(entries);
            }

            if (associatedEntryFiles != null)
            {
                foreach (WorkflowFileData file in associatedEntryFiles)
                {
                    if (file.HasFlag(WorkflowFileFlags.EnableEmail))
                    {
                        WFFileInfo wfInfo = new WFFileInfo(file.WorkflowPath);
                        if (wfInfo.Exists)
                        {
                            // The Windows file reference is only needed while the listing is read,
                            // and it is disposed as soon as the listing is taken.
                            using (var windowsFile = wfInfo.GetWindowsFileReference())
                            {
                                results.AddRange(EntryListing.GetEntries(windowsFile.WindowsPath));
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// The steps run in a fixed order: resolve the entries, collect the IDs to remove, clear
        /// rows on Replace, write or delete rows for each entry, then rebuild the entity's ID list.
        /// Every database call joins the caller's transaction, so nothing is kept unless the caller
        /// commits.
        /// </summary>
        protected void SetAssociatedEntryIds(
            BusinessProcessTransaction transaction,
            EntryInformationCollection entries,
            UpdateEntityOptionsBase.AssociateMethod method,
            bool warnOnEmpty,
            long searchId,
            bool creatingInstance,
            int workflowId)
        {
            transaction.InternalId = searchId;
            HashSet<int> removeIds = null;
            // When this is true, each entry is written with a plain insert rather than
            // update-or-insert.
            bool clearExisting = (method == UpdateEntityOptionsBase.AssociateMethod.Replace) || creatingInstance;

            if (Connection != null)
            {
                var serverOptions = ServerApplication.GetOptions();

                // Both server options default to true when a workflow has no setting. Resolution
                // only happens when there is a connection, because it needs the repository.
                bool resolve = (bool)serverOptions.GetWorkflowOption(
                    workflowId,
                    WorkflowServerOptionType.ResolveAssociatedEntries,
                    true);
                if (resolve)
                {
                    bool resolveShortcuts = (bool)serverOptions.GetWorkflowOption(
                        workflowId,
                        WorkflowServerOptionType.ResolveAssociatedEntryShortcuts,
                        true);
                    // From here on, entries are the resolved copies. Entries that could not be
                    // found have already been dropped with a warning, so they are neither written
                    // nor removed.
                    entries = ProcessEntries(Connection, entries, resolveShortcuts);
                }
            }

            // The set of IDs to remove is built before any rows change. It is used later to filter
            // the entity's current associations.
            if (method == UpdateEntityOptionsBase.AssociateMethod.Remove)
            {
                removeIds = new HashSet<int>();
                foreach (EntryInformation82 entry in entries)
                {
                    removeIds.Add(entry.Id);
                }
            }
            if (method == UpdateEntityOptionsBase.AssociateMethod.Replace)
            {
                // On Replace, every "$ENTRY" row in the transaction is cleared, so the inserts
                // below leave only the new list.
                DatabaseAccessor.ClearBusinessProcessData(transaction, "$ENTRY", null);
            }

            if (method == UpdateEntityOptionsBase.AssociateMethod.Remove)
            {
                foreach (EntryInformation82 entry in entries)
                {
                    DatabaseAccessor.DeleteBusinessProcessDataByTypeAndInteger(transaction, "$ENTRY", null, entry.Id);
                }
            }
            else
            {
                foreach (EntryInformation82 entry in entries)
                {
                    if (clearExisting)
                    {
                        DatabaseAccessor.InsertBusinessProcessData(transaction, null, "$ENTRY", entry.Name, entry.Id);
                    }
                    else
                    {
                        DatabaseAccessor.UpdateByIntegerOrInsertBusinessProcessData(transaction, "$ENTRY", null, entry.Name, entry.Id);
                    }

                    // When a new instance is created, each entry is also recorded as a
                    // "$STARTINGENTRY" row alongside its "$ENTRY" row.
                    if (creatingInstance)
                    {
                        DatabaseAccessor.InsertBusinessProcessData(transaction, null, "$STARTINGENTRY", entry.Name, entry.Id);
                    }
                }
            }

            // The entity's list is rebuilt without duplicates. Append keeps the existing IDs and
            // then adds new ones, Remove keeps the existing IDs minus the removed ones, and
            // Replace uses only the given entries. For existing [5, 7, 5]: Append [7, 9] gives [5,
            // 7, 9], and Remove [7] gives [5].
            if (ObnevioEntity != null)

            {
                HashSet<int> existingAssociations = new HashSet<int>();
                List<int> newEntryIds = new List<int>();
                if (method == UpdateEntityOptionsBase.AssociateMethod.Append
                    || method == UpdateEntityOptionsBase.AssociateMethod.Remove)
                {
                    foreach (int id in ObnevioEntity.AssociatedEntryIds)
                    {
                        if (existingAssociations.Add(id))
                        {
                            if (removeIds == null || (removeIds != null && !removeIds.Contains(id)))
                            {
                                newEntryIds.Add(id);
                            }
                        }
                    }
                }
                if (method == UpdateEntityOptionsBase.AssociateMethod.Append
                    || method == UpdateEntityOptionsBase.AssociateMethod.Replace)
                {
                    foreach (EntryInformation82 entry in entries)
                    {
                        if (existingAssociations.Add(entry.Id))
                        {
                            newEntryIds.Add(entry.Id);
                        }
                    }
                }

                // This warns only when a Remove leaves the entity with no associated entries and
                // the caller asked for the warning.
                if (method == UpdateEntityOptionsBase.AssociateMethod.Remove
                    & warnOnEmpty
                    && newEntryIds.Count == 0)
                {
                    Module.Warnings.Add(string.Format(ActivityWarnings.AssociateEntries_NoEntriesWarning, ObnevioEntity.Name));
                }
                ObnevioEntity.AssociatedEntryIds = newEntryIds.ToArray();
            }
        }

        /// <summary>
        /// Each entry is looked up by ID and rebuilt with its current path, ID and GUID, plus this
        /// connection's server and database names. The original order is kept. An entry that is
        /// missing or throws an exception becomes a warning and is left out, so one bad entry does
        /// not stop the rest.
        /// </summary>
        private EntryInformationCollection ProcessEntries(
            LFConnection connection,
            EntryInformationCollection entries,
            bool resolveShortcuts)
        {
            var entriesInformation = new EntryInformationCollection();
            var serverName = this.Connection.ServerName;
            var databaseName = this.Connection.DatabaseName;

            foreach (var entryInformation in entries)
            {
                try
                {
                    ILFEntry entry;
                    if (Connection.Repository.TryGetEntryById(entryInformation.Id, out entry))
                    {
                        // A shortcut is replaced by the entry it points to only when shortcut
                        // resolution is enabled. Otherwise the shortcut itself is recorded.
                        if (resolveShortcuts && entry.IsShortcut)
                        {
                            var referencedEntry = ((ILFShortcut)entry).EntryReferenced;
                            // The shortcut object is released once its target is obtained, and the
                            // target is released after it has been copied.
                            entry.Dispose();
                            entry = referencedEntry;
                        }

                        entriesInformation.Add(
                            new EntryInformation82(entry.FullPath,
                                entry.ID, databaseName,
                                serverName,
                                new Guid(entry.EntryGUID)));
                        entry.Dispose();
                    }
                    else
                    {
                        var message = string.Format(
                            "{0} Id = {1}; Path = {2}",
                            WER.FormatErrorMessage(WFErr.EntryNotFound),
                            entryInformation.Id,
                            entryInformation.FullPath);
                        Module.Warnings.Add(message);
                    }
                }
                catch (System.Exception ex)
                {
                    // The entry's ID and path are attached to the exception so the warning shows
                    // which entry failed.
                    ex.Data["Entry Id"] = entryInformation.Id;
                    ex.Data["Entry Path"] = entryInformation.FullPath;
                    Module.Warnings.Add(ex);
                }
            }

            return entriesInformation;
        }

        /// <summary>
        /// This is an empty hook that derived handlers override to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
