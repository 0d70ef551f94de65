using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents an activity that restores a <see cref="ILFEntry"/>.
    /// </summary>
    public abstract class LFRestoreEntryActivity : LFActivity
    {
        /// <summary>
        /// Gets the <see cref="LFEntry"/> that is being restored.
        /// </summary>
        public abstract ILFEntry Entry
        {
            get;
        }

        /// <summary>
        /// Gets the globally unique identifier of the entry that is being restored.
        /// </summary>
        public abstract string EntryGUID
        {
            get;
        }

        /// <summary>
        /// Gets the ID of the entry that is being restored.
        /// </summary>
        public abstract int EntryID
        {
            get;
        }

        /// <summary>
        /// Gets the entry type of the entry that is being restored.
        /// </summary>
        public abstract LFEntryType EntryType
        {
            get;
        }

        /// <summary>
        /// Gets the path of the entry being restored.
        /// </summary>
        public abstract string EntryPath
        {
            get;
        }

        /// <summary>
        /// Inherited by child classes to initialize an instance of this class.
        /// </summary>
        /// <param name="backingObject">The COM classic object that should back this object.</param>
        /// <param name="conn">Connection object associated with this object.</param>
        /// <seealso cref="LFObject.LFObject(Object, LFConnection)"/>
        protected LFRestoreEntryActivity( object backingObject, LFConnection conn )
            : base( backingObject, conn )
        {
        }

        /// <summary>
        /// Disposing this wrapper leaves the backing COM object unreleased, in line with the move
        /// and release activity wrappers. Entry, EntryGUID, EntryID, EntryType and EntryPath are
        /// read-only.
        /// </summary>
        protected override bool ReleaseCOMObjectOnDispose
        {
            get {return false;}
        }
    }
}
