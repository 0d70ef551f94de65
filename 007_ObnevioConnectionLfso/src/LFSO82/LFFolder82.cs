namespace Obnevio.Connection.Lfso.LFSO82
{
    using System.Linq;

    /// <summary>
    /// Folder adapter over the LFSO82Lib folder object, delegating each member to the backing COM
    /// object and wrapping results for the given connection.
    /// </summary>
    internal sealed class LFFolder82 : LFEntry82, ILFFolder
    {
        public LFFolder82(LFConnection connection)
            : base(new LFSO82Lib.LFFolderClass(), connection)
        {
        }

        public LFFolder82(object folder, LFConnection connection)
            : base(folder, connection)
        {
        }

        /// <inheritdoc />
        public bool IsRecordFolder
        {
            get
            {
                return LFSO.IsRecordFolder;
            }
        }

        /// <summary>
        /// Convenient reference for backing object
        /// </summary>
        private LFSO82Lib.ILFFolder LFSO
        {
            get
            {
                // Throws InvalidCastException when the wrapped object is not an
                // LFSO82Lib.ILFFolder.
                return (LFSO82Lib.ILFFolder)this.BackingObject;
            }
        }

        /// <inheritdoc />
        public LFVolume DefaultVolume
        {
            get
            {
                // A new volume wrapper is created on every read.
                return new LFVolume82(this.LFSO.DefaultVolume, this.Connection);
            }
            set
            {
                // A null value throws NullReferenceException before the assignment.
                this.LFSO.DefaultVolume = (LFSO82Lib.LFVolume)value.BackingObject;
                // Update runs right after the assignment, so setting this property commits the
                // change in the same call.
                this.LFSO.Update();
            }
        }

        /// <summary>
        /// Gets the direct child objects from this LFFolder.
        /// </summary>
        /// <returns>The LFCollection that contains the child objects in this LFFolder.</returns>
        public LFCollection<LFObject> GetChildren()
        {
            // Children are typed only as LFObject, so callers must test each item for its concrete
            // kind.
            return new LFCollection82<LFObject>(this.LFSO.GetChildren(), this.Connection);
        }

        /// <summary>
        /// Gets a unique name for an object within this LFFolder based on a suggested name.
        /// </summary>
        /// <param name="name">The name that needs to be checked for uniqueness.</param>
        /// <returns>A unique name suggestion for objects within this LFFolder</returns>
        public string GetNameSuggestion(string name)
        {
            return this.LFSO.GetNameSuggestion(name);
        }

        /// <summary>
        /// Creates an LFFolder with the desired properties and makes its location as a child of the specified parent folder
        /// </summary>
        /// <param name="name">The name of the folder to be created</param>
        /// <param name="parentFolder">The location of the created folder will be a child of this parent folder</param>
        /// <param name="autoRename">True to allow auto renaming of conflicting objects. False otherwise.</param>
        public void Create(string name, ILFFolder parentFolder, bool autoRename)
        {
            // The parent must be an LFFolder82; other implementations fail the cast, and a null
            // parent throws on BackingObject.
            LFFolder82 tmp = (LFFolder82)parentFolder;
            this.LFSO.Create(name, (LFSO82Lib.LFFolder)tmp.BackingObject, autoRename);
        }

        /// <summary>
        /// Returns page statistics for all documents in this folder, and optionally its subfolders.
        /// </summary>
        /// <param name="recursive">If true, include results for all subfolders of this folder.</param>
        /// <returns>An LFFolderStats object that represents page statistics for documents in this folder, and optionally its subfolders.</returns>
        public LFFolderStats GetStats(bool recursive)
        {
            // get_Stats is the accessor of an indexed COM property, taking the recursive flag as
            // its index.
            return new LFFolderStats82(LFSO.get_Stats(recursive), Connection);
        }

        /// <inheritdoc />
        public LFFieldData FieldData
        {
            get
            {
                return new LFFieldData82(this.LFSO.FieldData, this.Connection);
            }
        }

        /// <inheritdoc />
        public LFTemplate Template
        {
            get
            {
                // No template is reported as null, so callers must check the result.
                LFSO82Lib.ILFTemplate temp = this.LFSO.Template;
                if (temp != null)
                {
                    return new LFTemplate82(temp, this.Connection);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <inheritdoc />
        public LFProgress Migrate(LFVolume volume)
        {
            // A null volume is forwarded to Migrate as null rather than dereferenced.
            LFSO82Lib.LFVolume vol = null;
            if (volume != null)
            {
                vol = (LFSO82Lib.LFVolume)volume.BackingObject;
            }

            LFSO82Lib.ILFProgress progress = this.LFSO.Migrate(vol);
            return new LFProgress82(progress, this.Connection);
        }

        /// <inheritdoc />
        public LFBriefcaseImporter ImportBriefcase(LFVolume volume)
        {
            // Unlike Migrate, a volume is required here, since a null one throws on BackingObject.
            LFSO82Lib.ILFBriefcaseImporter briefCaseImporter
                        = this.LFSO.ImportBriefcase((LFSO82Lib.LFVolume)volume.BackingObject);
            return new LFBriefcaseImporter82(briefCaseImporter, this.Connection);
        }

        /// <inheritdoc />
        public LFEntryListing GetEntryListing(LFEntryListingParams entryListParams, int rowsToPreload)
        {
            // The parameters must wrap an LFSO82Lib.LFEntryListingParams; rowsToPreload is passed
            // to the COM call unchanged.
            LFSO82Lib.ILFEntryListing entryListing = 
                            this.LFSO.GetEntryListing((LFSO82Lib.LFEntryListingParams)entryListParams.BackingObject, rowsToPreload);
            return new LFEntryListing82(entryListing, this.Connection);
        }

        /// <summary>
        /// Gets the field data of this folder with its fields preloaded.
        /// </summary>
        /// <returns>
        /// An <see cref="LFFieldData"/> object that contains field information.
        /// </returns>
        public LFFieldData PreloadFields()
        {
            // The true argument is what makes this differ from the FieldData property.
            LFSO82Lib.ILFFieldData data = this.LFSO.get_FieldDataEx(true);
            return new LFFieldData82(data, this.Connection);
        }
    }
}
