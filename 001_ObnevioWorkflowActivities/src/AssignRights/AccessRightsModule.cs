/*
 * Grants or removes one trustee's access control entry on a repository entry through the entry's
 * Rights object, then saves the change with Update. The constructor only stores a required
 * database and Dispose drops it; SetRights does the work. When adding, each AccessRightInformation
 * sets both the allowed and the denied flag of its right on a new entry. When removing, the
 * trustee's existing entry is looked up and deleted.
 */
using Obnevio.Connection.Lfso;
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Activities.AssignRights;

namespace Obnevio.Workflow.Activities.AssignRights
{
    public class AccessRightsModule : IDisposable
    {
        #region Variables

        private LFDatabase database;

        #endregion

        #region Constructors

        public AccessRightsModule(LFDatabase database)
        {
            if (database == null) throw WER.NewArgumentNullException("database");
            this.database = database;
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            database = null;
        }

        /// <summary>
        /// Execute the access right options using the database.
        /// </summary>
        public void SetRights(ILFEntry sourceEntry, IEnumerable<AccessRightInformation> accessRights, string trustee, bool addRights, LFEntryAceScope scope, bool inheritRights)
        {
            if (sourceEntry == null) throw WER.NewArgumentNullException("sourceEntry");
            if (accessRights == null) throw WER.NewArgumentNullException("accessRights");
            if (string.IsNullOrEmpty(trustee)) throw WER.NewArgumentNullException("trustee");
            //
            // Entries other than folders and documents only apply to the entry itself.
            //
            if (sourceEntry.EntryType != LFEntryType.Folder && sourceEntry.EntryType != LFEntryType.Document)
            {
                // Entries that are neither folders nor documents always get entry-only scope,
                // whatever scope the caller passed.
                scope = LFEntryAceScope.lfEntryAceScopeEntryOnly;
            }

            using (var entryRights = sourceEntry.Rights)
            {
                if (addRights)
                {
                    using (var thisAce = entryRights.AddAccessControlEntryByName(trustee, scope))
                    {
                        entryRights.InheritsRights = inheritRights;
                        foreach (var rightInformation in accessRights)
                        {
                            // Access true sets allowed and clears denied, false does the reverse,
                            // and null clears both, because Allow and Deny are both false when
                            // Access is null.
                            thisAce.SetIsAllowed(rightInformation.AccessRight, rightInformation.Allow);
                            thisAce.SetIsDenied(rightInformation.AccessRight, rightInformation.Deny);
                        }

                    }
                }
                else
                {
                    var entryType = sourceEntry.EntryType;
                    var sourceIsFolder = entryType == LFEntryType.Document ||
                                         entryType == LFEntryType.Folder;

                    // The caller's scope is not used for removal: folders and documents are
                    // searched with Total scope, and every other entry with EntryOnly.
                    var removeScope = sourceIsFolder
                        ? LFEntryAceScope.lfEntryAceScopeTotal
                        : LFEntryAceScope.lfEntryAceScopeEntryOnly;

                    using (var ace = entryRights.RetrieveAccessControlEntryByName(trustee, removeScope, sourceEntry))
                        entryRights.RemoveAccessControlEntry(ace);

                }

                // Update the rights.
                entryRights.Update();
            }
        }


        #endregion Methods
    }
}
