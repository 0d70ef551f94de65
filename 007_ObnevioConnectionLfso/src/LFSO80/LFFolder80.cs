namespace Obnevio.Connection.Lfso.LFSO80
{
    /// <summary>
    /// Wraps a repository folder COM object as ILFFolder; every COM object it hands back is wrapped
    /// in its 8.0 counterpart with this same connection.
    /// </summary>
    internal sealed class LFFolder80 : LFEntry80, ILFFolder
    {
        public LFFolder80(LFConnection connection)
            : base(new LFSO80Lib.LFFolderClass(), connection)
        {
        }

        public LFFolder80(object folder, LFConnection connection)
            : base(folder, connection)
        {
        }

        public bool IsRecordFolder
        {
            get { return LFSO.IsRecordFolder; }
        }

        private LFSO80Lib.ILFFolder LFSO
        {
            get
            {
                return (LFSO80Lib.ILFFolder)this.BackingObject;
            }
        }

        public LFVolume DefaultVolume
        {
            get
            {
                return new LFVolume80(this.LFSO.DefaultVolume, this.Connection);
            }
            set
            {
                this.LFSO.DefaultVolume = (LFSO80Lib.LFVolume)value.BackingObject;
                // Update is called right after the assignment, so setting DefaultVolume needs no
                // separate save call.
                this.LFSO.Update();
            }
        }

        public LFCollection<LFObject> GetChildren()
        {
            return new LFCollection80<LFObject>(LFSO.GetChildren(), this.Connection);
        }

        public string GetNameSuggestion(string name)
        {
            return LFSO.GetNameSuggestion(name);
        }

        public void Create(string name, ILFFolder parentFolder, bool autoRename)
        {
            // The parent must be an LFFolder80; any other ILFFolder throws InvalidCastException,
            // and null throws on BackingObject.
            LFFolder80 castedParentFolder = (LFFolder80)(parentFolder);
            LFSO.Create(name, (LFSO80Lib.LFFolder)castedParentFolder.BackingObject, autoRename);
        }

        public LFFolderStats GetStats(bool recursive)
        {
            return new LFFolderStats80(LFSO.get_Stats(recursive), this.Connection);
        }

        public LFFieldData FieldData
        {
            get { return new LFFieldData80(LFSO.FieldData, this.Connection); }
        }

        public LFTemplate Template
        {
            get
            {
                LFSO80Lib.ILFTemplate lfTemplate = (LFSO80Lib.ILFTemplate)LFSO.Template;
                // A folder with no template yields null, not an empty wrapper.
                if (lfTemplate != null)
                {
                    return new LFTemplate80(lfTemplate, Connection);
                }
                else
                {
                    return null;
                }
            }
        }

        public LFProgress Migrate(LFVolume volume)
        {
            // A null volume is passed to Migrate as null instead of being dereferenced.
            LFSO80Lib.LFVolume castedVolume = null;
            if (volume != null)
            {
                castedVolume = (LFSO80Lib.LFVolume)volume.BackingObject;
            }
            System.Exception e = null;
            try
            {
                LFSO.Migrate(castedVolume);
            }
            catch (System.Exception ex)
            {
                e = ex;
            }
            return new LFProgress80(e, this.Connection);
        }

        public LFBriefcaseImporter ImportBriefcase(LFVolume volume)
        {
            // Unlike Migrate, volume must not be null here.
            LFSO80Lib.ILFBriefcaseImporter lfBriefcaseImporter = LFSO.ImportBriefcase((LFSO80Lib.LFVolume)volume.BackingObject);
            return new LFBriefcaseImporter80(lfBriefcaseImporter, this.Connection);
        }

        public LFFieldData PreloadFields()
        {
            return new LFFieldData80(LFSO.get_FieldDataEx(true), this.Connection);
        }

        /// <inheritdoc />
        public LFEntryListing GetEntryListing(LFEntryListingParams entryListParams, int rowsToPreload)
        {
            // The parameters must wrap an LFSO80Lib.LFEntryListingParams; rowsToPreload is passed
            // to the COM call unchanged.
            LFSO80Lib.ILFEntryListing entryListing = 
                            this.LFSO.GetEntryListing((LFSO80Lib.LFEntryListingParams)entryListParams.BackingObject, rowsToPreload);
            return new LFEntryListing80(entryListing, this.Connection);
        }
    }
}
