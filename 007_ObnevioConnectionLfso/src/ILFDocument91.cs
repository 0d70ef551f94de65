using System;
namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing properties and behaviors of a document (91 and higher).
    /// </summary>
    public interface ILFDocument91 : ILFDocument, ILFEntry, System.IDisposable, ISupportJournals, Obnevio.Connection.Lfso.IBackingObject, Obnevio.Connection.Lfso.ILFHasTemplate
    {
        /// <summary>
        /// Gets the name of the volume where this document is stored.
        /// </summary>
        string VolumeName { get; }

        /// <summary>
        /// Initializes the newly created object with a parent folder, volume, and the name of the object.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        /// <param name="parentFolder">The parent folder.</param>
        /// <param name="volumeName">The volume name of where the document will be stored.</param>
        /// <param name="autoRename">Whether or not to auto rename this document</param>
        void Create(string name, Obnevio.Connection.Lfso.ILFFolder parentFolder, string volumeName, bool autoRename);

        /// <summary>
        /// Moves pages or an electronic file with pages attached from one location to another, or between fixed and removable media volumes.
        /// </summary>
        /// <param name="volumeName">The destination volume name.</param>
        void Migrate(String volumeName);
    }
}
