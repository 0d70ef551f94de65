using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    /// <summary>
    /// Represents information about a folder stored in the repository.
    /// </summary>
    internal class LFFolderRA : LFEntryRA, ILFFolder
    {
        #region constructors... internal

        /// <summary>
        /// Constructs the object
        /// </summary>
        internal LFFolderRA(LFConnection connection)
            : this(new Obnevio.RepositoryAccess.FolderInfo(connection.GetSession()), connection)
        {
        }

        /// <summary>
        /// Constructs and populates the object
        /// </summary>
        internal LFFolderRA(Obnevio.RepositoryAccess.FolderInfo folder, LFConnection connection) : base(folder, connection)
        {
        }
        #endregion

        #region public properties

        /// <summary>
        /// True if the folder is a record folder
        /// </summary>
        public bool IsRecordFolder
        {
            get { return Info.IsRecordFolder; }
        }

        /// <summary>
        /// The default volume for this folder
        /// </summary>
        public LFVolume DefaultVolume
        {
            get
            {
                // A folder with no volume name has no default volume, so no lookup is made.
                if (Info.VolumeName == null)
                    return null;

                // Each read asks the repository for the volume info again and wraps it in a new
                // object.
                Obnevio.RepositoryAccess.VolumeInfo volumeInfo
                    = Obnevio.RepositoryAccess.Volume.GetInfo(Info.VolumeName, this.GetSession());

                return new LFVolumeRA(volumeInfo, Connection);
            }
            set
            {
                if (value == null)
                {
                    Info.MigrateTo(null);
                }
                else
                {
                    // Unlike Migrate, this uses the overload without a depth, so only the volume
                    // name is passed.
                    Info.MigrateTo(value.Name);
                }
            }
        }

        /// <summary>
        /// Field data for the folder
        /// </summary>
        public LFFieldData FieldData
        {
            // Each read builds a new field-data wrapper over the same folder info.
            get { return new LFFieldDataRA(Info, Connection); }
        }

        /// <summary>
        /// Returns the template for the entry
        /// </summary>
        public LFTemplate Template
        {
            get
            {
                // A null or empty template name both mean no template is assigned.
                if (string.IsNullOrEmpty(Info.TemplateName))
                {
                    return null;
                }
                else
                {
                    // The template info is fetched from the repository on every read, not cached
                    // here.
                    return new LFTemplateRA(Obnevio.RepositoryAccess.Template.GetInfo(Info.TemplateName, this.GetSession()), Connection);
                }
            }
        }

        /// <summary>
        /// Typed representation of the backing object
        /// </summary>
        private new Obnevio.RepositoryAccess.FolderInfo Info
        {
            // The cast holds because both constructors hand the base a FolderInfo, so any new
            // constructor must do the same.
            get { return (Obnevio.RepositoryAccess.FolderInfo)base.BackingObject; }
        }
        #endregion

        #region public methods

        #region GetChildren
        /// <summary>
        /// Returns the entries contained within this folder
        /// </summary>
        public LFCollection<LFObject> GetChildren()
        {
            List<Obnevio.RepositoryAccess.EntryInfo> entries = new List<Obnevio.RepositoryAccess.EntryInfo>();

            return new LFCollectionRA<LFObject, Obnevio.RepositoryAccess.EntryInfo>(
                entries, Connection);
        }
        #endregion

        public string GetNameSuggestion(string name)
        {
            // The repository proposes the name for a child of this folder, so the result depends
            // on what the folder already holds.
            return Info.GetNameSuggestionForChild(name);
        }

        #region Create
        /// <summary>
        /// Creates the folder
        /// </summary>
        /// <param name="name">The name of the new folder</param>
        /// <param name="parentFolder">The parent of the new folder</param>
        /// <param name="autoRename">If true, the name of the folder will be changed if an entry already exists with the same name in the parent folder</param>
        public void Create(string name, ILFFolder parentFolder, bool autoRename)
        {
            // parentFolder is expected to be an RA entry whose backing object is a FolderInfo; the
            // create passes that folder through as the parent.
            LFEntryRA parent = parentFolder as LFEntryRA;

            // Without autoRename a name clash in the parent makes the create fail instead of
            // picking a new name.
            base.Info.Create(parent.BackingObject as Obnevio.RepositoryAccess.FolderInfo, name,
                autoRename ? Obnevio.RepositoryAccess.EntryNameOption.AutoRename : Obnevio.RepositoryAccess.EntryNameOption.FailIfExists);
        }
        #endregion

        #region GetStats
        /// <summary>
        /// Returns statistics about the contents of the folder
        /// </summary>
        /// <param name="recursive">Not used.</param>
        /// <returns>The folder statistics.</returns>
        public LFFolderStats GetStats(bool recursive)
        {
            // The statistics are taken once, when this is called, and wrapped for the caller.
            return new LFFolderStatsRA(Info.GetStatistics(), Connection);
        }


        /// <summary>
        /// Implementation of LFFolderStats
        /// </summary>
        private class LFFolderStatsRA : LFFolderStats
        {
            /// <summary>
            /// Constructs the object
            /// </summary>
            internal LFFolderStatsRA(Obnevio.RepositoryAccess.FolderStatistics stats, LFConnection connection) : base(stats, connection)
            {
            }

            /// <summary>
            /// The number of folders in the folder
            /// </summary>
            public override int NumberOfFolders
            {
                get { return Info.ChildFolderCount; }
            }

            /// <summary>
            /// The number of documents in the folder
            /// </summary>
            public override int NumberOfDocuments
            {
                get { return Info.DocumentCount; }
            }

            /// <summary>
            /// The number of shortcuts in the folder
            /// </summary>
            public override int NumberOfShortcuts
            {
                get { return Info.ShortcutCount; }
            }

            /// <summary>
            /// Typed backing object retrieved from base.BackingObject
            /// </summary>
            private Obnevio.RepositoryAccess.FolderStatistics Info
            {
                // The cast holds because the only constructor passes a FolderStatistics to the
                // base.
                get { return (Obnevio.RepositoryAccess.FolderStatistics)BackingObject; }
            }
        }
        #endregion

        #region Migrate
        /// <summary>
        /// Migrates all of the documents and folders stored within the folder to the specified volume
        /// </summary>
        public LFProgress Migrate(LFVolume volume)
        {
            // A null volume leaves everything where it is. The depth flags cover this folder
            // itself and every descendant, not just direct children.
            if (volume != null)
                base.Info.MigrateTo(volume.Name, Obnevio.RepositoryAccess.EntryDepth.Self | Obnevio.RepositoryAccess.EntryDepth.AllDescendents);

            return null;
        }
        #endregion

        #region PreloadFields
        /// <summary>
        /// Manually preloads the field data for this folder
        /// </summary>
        public LFFieldData PreloadFields()
        {
            return FieldData;
        }
        #endregion
        #endregion
    }
}
