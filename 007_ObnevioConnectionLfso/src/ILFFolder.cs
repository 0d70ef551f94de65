namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents a Folder in the Obnevio Repository.
    /// </summary>
    public interface ILFFolder : Obnevio.Connection.Lfso.ILFEntry, System.IDisposable, ISupportJournals, Obnevio.Connection.Lfso.IBackingObject, Obnevio.Connection.Lfso.ILFHasTemplate
    {
        /// <summary>
        /// This indicates whether this folder is a record folder.
        /// </summary>
        bool IsRecordFolder { get; }

        /// <summary>
        /// Gets or sets the default volume for this folder.
        /// </summary>
        LFVolume DefaultVolume { get; set; }

        /// <summary>
        /// Returns a collection of objects filed in this Folder.
        /// </summary>
        LFCollection<LFObject> GetChildren();

        /// <summary>
        /// This function provides suggestions for what a duplicate name in the current folder should be changed to.
        /// </summary>
        /// <param name="name">the duplicated name</param>
        /// <returns>A suggestion for a new name</returns>
        string GetNameSuggestion(string name);

        /// <summary>
        /// Creates a new instance of a folder.
        /// </summary>
        /// <param name="name">The name of folder</param>
        /// <param name="parentFolder">The parent folder.</param>
        /// <param name="autoRename">Whether or not to auto rename this folder</param>
        void Create(string name, ILFFolder parentFolder, bool autoRename);

        /// <summary>
        /// Returns various statistics about this Folder.
        /// </summary>
        LFFolderStats GetStats(bool recursive);

        /// <summary>
        /// Moves pages or an electronic file with pages attached from one location to another, or between fixed and removable media volumes.
        /// </summary>
        /// <param name="volume">The destination volume.</param>
        /// <returns>Migrate LFProgress</returns>
        LFProgress Migrate(LFVolume volume);

        /// <summary>
        /// Import briefcase containing many entries.
        /// </summary>
        /// <param name="volume">The volume object.</param>
        LFBriefcaseImporter ImportBriefcase(LFVolume volume);

        /// <summary>
        /// Gets the LFEntryListParams which provide the searching/sorting mechanism for this folder.
        /// </summary>
        /// <param name="entryListParams">Specifies the current browse sort order and search criteria</param>
        /// <param name="rowsToPreload">Specifies how many rows worth of entry data to preload</param>
        /// <returns>LFEntryListing object that can be used to retrieve child entries.</returns>
        LFEntryListing GetEntryListing(LFEntryListingParams entryListParams, int rowsToPreload);
    }
}
