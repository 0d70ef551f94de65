namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing properties and behaviors of a folder (91 and higher).
    /// </summary>
    public interface ILFFolder91 : ILFFolder, ILFEntry, System.IDisposable, ISupportJournals, Obnevio.Connection.Lfso.IBackingObject, Obnevio.Connection.Lfso.ILFHasTemplate
    {
        /// <summary>
        /// Gets or sets the name of the default volume for this folder.
        /// </summary>
        string DefaultVolumeName { get; set; }
    }
}
