/*
 * Wraps a folder object from the LFSO81Lib library behind ILFFolder. Each member casts
 * BackingObject to the library's folder interface through the private LFSO property and forwards
 * the call. Library results come back wrapped in the matching 81 classes, which share this
 * wrapper's connection. Wrapper arguments are unwrapped to their BackingObject before being passed
 * in. Entry listings are not supported and throw.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFFolder81 : LFEntry81, ILFFolder
    {
        /// <summary>
        /// Wraps a freshly constructed library folder instance rather than an existing one, so
        /// Create can then name it and place it under a parent.
        /// </summary>
        public LFFolder81(LFConnection connection)
            : base(new LFSO81Lib.LFFolderClass(), connection)
        {
        }

        public LFFolder81(object folder, LFConnection connection)
            : base(folder, connection)
        {
        }

        public bool IsRecordFolder
        {
            get { return LFSO.IsRecordFolder; }
        }

        /// <summary>
        /// The cast is repeated on every access and throws InvalidCastException if the backing
        /// object is not a library folder.
        /// </summary>
        private LFSO81Lib.ILFFolder LFSO
        {
            get
            {
                return (LFSO81Lib.ILFFolder)this.BackingObject;
            }
        }

        public LFVolume DefaultVolume
        {
            get
            {
                return new LFVolume81(this.LFSO.DefaultVolume, this.Connection);
            }
            set
            {
                // A null value throws NullReferenceException here, before anything is assigned or
                // saved.
                this.LFSO.DefaultVolume = (LFSO81Lib.LFVolume)value.BackingObject;
                // Update is called straight after the assignment so the new default volume is
                // persisted at once.
                this.LFSO.Update();
            }
        }

        public LFCollection<LFObject> GetChildren()
        {
            return new LFCollection81<LFObject>(LFSO.GetChildren(), this.Connection);
        }

        public string GetNameSuggestion(string name)
        {
            return LFSO.GetNameSuggestion(name);
        }

        public void Create(string name, ILFFolder parentFolder, bool autoRename)
        {
            // Any ILFFolder other than LFFolder81 throws InvalidCastException here. A null parent
            // passes this cast but throws on the next line.
            LFFolder81 castedParentFolder = (LFFolder81)(parentFolder);
            LFSO.Create(name, (LFSO81Lib.LFFolder)castedParentFolder.BackingObject, autoRename);
        }

        public LFFolderStats GetStats(bool recursive)
        {
            return new LFFolderStats81(LFSO.get_Stats(recursive), this.Connection);
        }

        public LFFieldData FieldData
        {
            get { return new LFFieldData81(LFSO.FieldData, this.Connection); }
        }

        public LFTemplate Template
        {
            get
            {
                LFSO81Lib.ILFTemplate lfTemplate = LFSO.Template;
                // A folder without a template returns null, not an empty wrapper.
                if (lfTemplate != null)
                {
                    return new LFTemplate81(lfTemplate, Connection);
                }
                else
                {
                    return null;
                }
            }
        }

        public LFProgress Migrate(LFVolume volume)
        {
            LFSO81Lib.LFVolume castedVolume = null;
            // A null volume is passed to the library as null rather than being dereferenced.
            if (volume != null)
            {
                castedVolume = (LFSO81Lib.LFVolume)volume.BackingObject;
            }
            LFSO81Lib.ILFProgress lfProgress = LFSO.Migrate(castedVolume);
            return new LFProgress81(lfProgress, this.Connection);
        }

        public LFBriefcaseImporter ImportBriefcase(LFVolume volume)
        {
            // The volume is dereferenced directly, so a null volume throws.
            LFSO81Lib.ILFBriefcaseImporter lfBriefcaseImporter = LFSO.ImportBriefcase((LFSO81Lib.LFVolume)volume.BackingObject);
            return new LFBriefcaseImporter81(lfBriefcaseImporter, this.Connection);
        }

        public LFFieldData PreloadFields()
        {
            return new LFFieldData81(LFSO.get_FieldDataEx(true), this.Connection);
        }

        public LFEntryListing GetEntryListing(LFEntryListingParams entryListParams, int rowsToPreload)
        {
            //LFSO81 doesn't support entry listings; they are only implemented for LFSO82+
            throw new System.NotImplementedException();
        }
    }
}
