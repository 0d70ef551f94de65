namespace Obnevio.Connection.Lfso.LFSO83
{
    /// <summary>
    /// Wraps an LFSO83Lib folder object behind ILFFolder, and wraps each library object it returns
    /// in the matching 83 wrapper that shares this connection.
    /// </summary>
    internal sealed class LFFolder83 : LFEntry83, ILFFolder
    {
        /// <summary>
        /// Wraps a freshly constructed library folder object instead of an existing one.
        /// </summary>
        public LFFolder83(LFConnection connection) : base(new LFSO83Lib.LFFolderClass(), connection)
        {}

        /// <summary>
        /// The folder object must implement LFSO83Lib.ILFFolder, because the LFSO property casts
        /// the backing object on every access.
        /// </summary>
        public LFFolder83(object folder, LFConnection connection) : base(folder, connection)
        {}

        #region ILFFolder Members

        public bool IsRecordFolder
        {
            get { return LFSO.IsRecordFolder;}
        }

        public LFVolume DefaultVolume
        {
            get
            {
                // Stays null when the library reports no default volume, so callers get null
                // rather than an empty wrapper.
                LFVolume83 volume = null;
                LFSO83Lib.ILFVolume vol = LFSO.DefaultVolume;
                if (vol != null)
                {
                    volume = new LFVolume83(vol, Connection);
                }
                return volume;
            }
            set
            {
                // The value must be non-null and wrap an LFSO83Lib.LFVolume; Update runs right
                // after the assignment, so each set is sent at once.
                LFSO.DefaultVolume = (LFSO83Lib.LFVolume) value.BackingObject;
                LFSO.Update();
            }
        }

        public LFCollection<LFObject> GetChildren()
        {
            return new LFCollection83<LFObject>(LFSO.GetChildren(), Connection);
        }

        public string GetNameSuggestion(string name)
        {
            return LFSO.GetNameSuggestion(name);
        }

        public void Create(string name, ILFFolder parentFolder, bool autoRename)
        {
            // Only LFFolder83 parents work: any other ILFFolder throws InvalidCastException, and a
            // null parent fails when BackingObject is read.
            LFFolder83 lfparentFolder = (LFFolder83) parentFolder;
            LFSO.Create(name, (LFSO83Lib.LFFolder) lfparentFolder.BackingObject, autoRename);
        }

        public LFFolderStats GetStats(bool recursive)
        {
            return new LFFolderStats83(LFSO.get_Stats(recursive), this.Connection);
        }

        public LFFieldData FieldData
        {
            get { return new LFFieldData83(LFSO.FieldData, Connection); }
        }

        public LFTemplate Template
        {
            get
            {
                LFSO83Lib.ILFTemplate pTemplate = LFSO.Template;
                // A missing template maps to null, not a wrapper.
                if (pTemplate != null)
                {
                    return new LFTemplate83(pTemplate, Connection);
                }
                return null;
            }
        }

        public LFProgress Migrate(LFVolume volume)
        {
            LFSO83Lib.LFVolume lfvolume = null;
            // A null volume is passed on to the library as null, whereas ImportBriefcase
            // dereferences its volume without a check.
            if (volume != null)
            {
                lfvolume = (LFSO83Lib.LFVolume) volume.BackingObject;
            }
            LFSO83Lib.ILFProgress vprog = LFSO.Migrate(lfvolume);
            return new LFProgress83(vprog, Connection);
        }

        public LFBriefcaseImporter ImportBriefcase(LFVolume volume)
        {
            LFSO83Lib.ILFBriefcaseImporter lfImporter = LFSO.ImportBriefcase((LFSO83Lib.LFVolume) volume.BackingObject);
            return new LFBriefcaseImporter83(lfImporter, Connection);
        }

        public LFEntryListing GetEntryListing(LFEntryListingParams entryListParams, int rowsToPreload)
        {
            LFSO83Lib.ILFEntryListing list = LFSO.GetEntryListing((LFSO83Lib.LFEntryListingParams) entryListParams.BackingObject, rowsToPreload);
            return new LFEntryListing83(list, Connection);
        }

        #endregion

        /// <summary>
        /// The cast is repeated on each access, so a backing object of the wrong type fails on
        /// first use rather than at construction.
        /// </summary>
        private LFSO83Lib.ILFFolder LFSO
        {
            get { return (LFSO83Lib.ILFFolder) BackingObject; }
        }

        public LFFieldData PreloadFields()
        {
            // Unlike the FieldData property, this reads get_FieldDataEx with true, and it returns
            // a new wrapper on every call.
            return new LFFieldData83(this.LFSO.get_FieldDataEx(true), this.Connection);
        }
    }
}
