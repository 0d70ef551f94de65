using System;
using Obnevio.RepositoryAccess;
using RepositoryAccess = Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    // Summary:
    //     Folder object, contains and manages entries in a repository. For Workflow.
    internal class LFFolderRA : LFEntryRA, ILFFolder91, ILFFolder, ILFEntry, IDisposable, ISupportJournals, IBackingObject,
        ILFHasTemplate
    {
        /// <summary>
        /// Builds a FolderInfo on the connection's session. Create then places it under a parent.
        /// </summary>
        internal LFFolderRA(LFConnection connection)
            : base(new RepositoryAccess.FolderInfo(connection.GetSession()), connection)
        {
        }

        internal LFFolderRA(Obnevio.RepositoryAccess.FolderInfo folder, LFConnection connection)
            : base(folder, connection)
        {
        }

        // Summary:
        //     True if this folder is a record series folder.
        public bool IsRecordFolder
        {
            get
            {
                return Info.IsRecordFolder;
            }
        }

        // Summary:
        //     The entry's default volume. It is null when the entry has no volume name.
        public LFVolume DefaultVolume
        {
            get
            {
                if (string.IsNullOrEmpty(Info.VolumeName))
                    return null;
                // Each read looks the volume up again through the session and returns a new
                // wrapper.
                var volInfo = RepositoryAccess.Volume.GetInfo(Info.VolumeName, this.GetSession());
                return new LFVolumeRA(volInfo, Connection);
            }
            set
            {
                // The cast selects the string overload of MigrateTo. A null value clears the
                // volume.
                if (value == null)
                    Info.MigrateTo((string)null);
                else
                    Info.MigrateTo(value.Name);
            }
        }

        // Summary:
        //     The entry's default volume name. It may be null or empty.
        public string DefaultVolumeName
        {
            get
            {
                return Info.VolumeName;
            }
            set
            {
                Info.MigrateTo(value);
            }
        }

        // Summary:
        //     Entry’s FieldData, as an instance of LFFieldDataRA.
        public LFFieldData FieldData
        {
            get
            {
                // A new wrapper over Info is built on every access, so no values are cached here.
                return new LFFieldDataRA(Info, Connection);
            }
        }

        // Summary:
        //     Entry’s Template. It may be null if no template is applied.
        public LFTemplate Template
        {
            get
            {
                if (string.IsNullOrEmpty(Info.TemplateName))
                    return null;
                
                // Each read fetches template info again and returns a new wrapper.
                var tempInfo = RepositoryAccess.Template.GetInfo(Info.TemplateName, this.GetSession());
                return new LFTemplateRA(tempInfo, Connection);
            }
        }

        private Obnevio.RepositoryAccess.FolderInfo Info
        {
            get
            {
                // Both constructors pass a FolderInfo, so this cast holds for every instance.
                return (Obnevio.RepositoryAccess.FolderInfo)this.BackingObject;
            }
        }

        // Summary:
        //     Gets the children of this folder.
        //
        // Returns:
        //     The current collection of child objects in this folder.
        public LFCollection<LFObject> GetChildren()
        {
            // With OpenByValue, rows are read into a by-value cursor.
            RepositoryAccess.EntryListingSettings property = new RepositoryAccess.EntryListingSettings()
            {
                CursorType = RepositoryAccess.ListingCursorType.OpenByValue,
            };

            using (RepositoryAccess.FolderListing folderListing = Info.OpenFolderListing(property))
            {
                // Rows are 1-based, so the loop runs from 1 through RowCount. An empty folder
                // yields an empty collection.
                var entries = new System.Collections.Generic.List<RepositoryAccess.EntryInfo>(folderListing.RowCount);
                for (int i = 1; i <= folderListing.RowCount; i++)
                {
                    entries.Add(folderListing.GetEntryInfo(i));
                }
                // All rows are copied before the listing is disposed, so the collection does not
                // depend on the open listing.
                return new LFCollectionRA<LFObject, RepositoryAccess.EntryInfo>(entries, Connection);
            }
        }

        // Summary:
        //     Gets a suggested name for a new child entry or subfolder of this folder.
        //
        // Parameters:
        //   name:
        //     The name used as the basis for calculating the suggested child entry name.
        //
        // Returns:
        //     A suggested name for a child entry or subfolder.
        public string GetNameSuggestion(string name)
        {
            return this.Info.GetNameSuggestionForChild(name);
        }

        // Summary:
        //     Creates this folder inside the given parent folder.
        //
        // Parameters:
        //   name:
        //     The name of the folder to create.
        //
        //   parentFolder:
        //     The folder inside which to create the new folder.
        //
        //   autoRename:
        //     If true, the new folder is renamed when its name conflicts; otherwise
        //     creation fails on a name conflict.
        public void Create(string name, ILFFolder parentFolder, bool autoRename)
        {
            // parentFolder must be an LFEntryRA backed by a FolderInfo. Otherwise parent is null
            // or the cast below fails.
            var parent = parentFolder as LFEntryRA;

            // Trailing whitespace is dropped. A null name is passed through unchanged.
            if (name != null)
                name = name.TrimEnd();

            ((Obnevio.RepositoryAccess.EntryInfo)this.Info).Create((Obnevio.RepositoryAccess.FolderInfo)parent.BackingObject,
                name,
                autoRename ? RepositoryAccess.EntryNameOption.AutoRename : RepositoryAccess.EntryNameOption.FailIfNameConflicts);
        }

        // Summary:
        //     Gets statistics about the folder.
        //
        // Parameters:
        //   recursive:
        //     If true, all statistics take into account subfolders and their entries, otherwise
        //     statistics are computed only for entries in this folder.
        //
        // Returns:
        //     An instance of LFFolderStatsRA.
        public LFFolderStats GetStats(bool recursive)
        {
            RepositoryAccess.EntryDepth depth = recursive
            ? RepositoryAccess.EntryDepth.AllDescendants
            : RepositoryAccess.EntryDepth.ChildrenOnly;

            return new LFFolderStatsRA(this.Info.GetStatistics(depth), Connection);
        }

        // Summary:
        //     Migrates this entry to a different volume.
        //
        // Parameters:
        //   volume:
        //     The volume to migrate to.
        public LFProgress Migrate(LFVolume volume)
        {
            // The call waits until the operation reports 100 percent, then returns null. Failures
            // arrive as exceptions, not through the return value.
            try
            {
                using (RepositoryAccess.LongOperation longOperation = this.Info.MigrateToAsync(volume.Name, RepositoryAccess.EntryDepth.AllDescendants))
                {
                    // Polling intervals are 50, 100, 150, 200 ms, then 250 ms for every further
                    // poll. The first four polls together wait 500 ms.
                    double sleepMs = 50; // Start with 50 ms between polling attempts, up to 250 ms

                    // When no long operation is returned, there is nothing to wait for and the
                    // method returns at once.
                    if (longOperation != null)
                    {
                        while (longOperation.PercentComplete < 100)
                        {
                            System.Threading.Thread.Sleep((int)sleepMs);
                            // PercentComplete is only updated by Refresh, so the loop must refresh
                            // after each sleep.
                            longOperation.Refresh();

                            if (sleepMs < 250)
                            {
                                sleepMs += 50;
                            }
                        }
                    }
                }
            }
            catch (RepositoryAccess.MultiStatusException mse)
            {
                // ignore child items with the same entry name
                if (mse.ErrorCode == (int)CrErrorEnum.LFCR_E_MULTISTATUS && mse.ExtraErrorCount > 0)
                {
                    // This loop runs only for error code 9039 with extra errors. Extra errors with
                    // code 9054 are skipped.
                    for (int extraErrorIndex = 0; extraErrorIndex < mse.ExtraErrorCount; extraErrorIndex++)
                    {
                        RepositoryAccess.InnerExtraException extraError = mse.GetExtraError(extraErrorIndex);
                        if (extraError.ErrorCode != (int)CrErrorEnum.LFCR_E_FAILED_DEPENDENCY)
                        {
                            // The first other extra error is thrown in place of the outer
                            // exception. The outer message is kept under "FullTrace".
                            extraError.Data["FullTrace"] = mse.Message;
                            throw extraError;
                        }
                    }
                    return null;
                }
                // When the code is not 9039 or there are no extra errors, the original exception
                // is rethrown unchanged.
                throw;
            }

            return null;
        }

        // Summary:
        //     Creates a briefcase importer that imports into this folder.
        //
        // Parameters:
        //   volume:
        //     The target volume for the imported content.
        public LFBriefcaseImporter ImportBriefcase(LFVolume volume)
        {
            RepositoryAccess.BriefcaseImporter brCaseImporter = new RepositoryAccess.BriefcaseImporter(Info, Extensions.GetVolumeInfo(volume), this.GetSession());
            return new LFBriefcaseImporterRA(brCaseImporter, Connection);
        }

        // Summary:
        //     Creates a listing for this folder according to the specified listing parameters
        //     and number of rows to preload.
        //
        // Parameters:
        //   entryListParams:
        //     Listing settings.
        //
        //   rowsToPreload:
        //     Number of rows to preload.
        //
        // Returns:
        //     An instance of LFEntryListingRA.
        public LFEntryListing GetEntryListing(LFEntryListingParams entryListParams, int rowsToPreload)
        {
            RepositoryAccess.EntryListingSettings listSettings = (RepositoryAccess.EntryListingSettings)entryListParams.BackingObject;
            // This overwrites CursorType on the caller's settings object.
            listSettings.CursorType = RepositoryAccess.ListingCursorType.OpenByValue;
              // The listing is not disposed here. It is handed to LFEntryListingRA.
              RepositoryAccess.FolderListing listing = this.Info.OpenFolderListing(listSettings, rowsToPreload);
              return new LFEntryListingRA(listing, Connection);
        }

        // Summary:
        //     Similar to FieldData except keeps current FieldData
        //     preloaded for later access. Faster than accessing FieldData if FieldData will
        //     be accessed multiple times on the same entry.
        //
        // Returns:
        //     An instance of LFFieldDataRA.
        public LFFieldData PreloadFields()
        {
            // Field values are read once by entry ID and kept in the returned wrapper.
            var fieldValues = Obnevio.RepositoryAccess.Entry.GetFieldValues(this.ID, this.GetSession());
            return new LFFieldDataRA(Info, fieldValues, Connection);
        }
    }
}
