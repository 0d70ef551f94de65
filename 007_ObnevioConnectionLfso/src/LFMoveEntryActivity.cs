using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents an activity that moves an <see cref="ILFEntry"/>.
    /// </summary>
    public abstract class LFMoveEntryActivity : LFActivity
    {
        /// <summary>
        /// Gets the path of the destination entry.
        /// </summary>
        public abstract string DestEntryPath { get; }

        /// <summary>
        /// Gets the entry ID of the parent folder of the moved entry.
        /// </summary>
        public abstract int DestParentID { get; }

        /// <summary>
        /// Gets the <see cref="LFEntry"/> that is being moved.
        /// </summary>
        public abstract ILFEntry Entry { get; }

        /// <summary>
        /// Gets the globally unique identifier of the entry that is being moved.
        /// </summary>
        public abstract string EntryGUID { get; }

        /// <summary>
        /// Gets the ID of the entry that is being moved.
        /// </summary>
        public abstract int EntryID { get; }

        /// <summary>
        /// Gets the entry type of the entry that is being moved.
        /// </summary>
        public abstract LFEntryType EntryType { get; }

        /// <summary>
        /// Gets the path of the source entry.
        /// </summary>
        public abstract string SourceEntryPath { get; }

        /// <summary>
        /// Gets the entry ID of the parent folder of the entry being moved.
        /// </summary>
        public abstract int SourceParentID { get; }

        /// <summary>
        /// Worked out from SourceEntryPath on each read rather than stored, so it always follows
        /// the current source path.
        /// </summary>
        public virtual string SourceParentPath { get { return EntryUtils.GetPath( this.SourceEntryPath ); } }

        /// <summary>
        /// Worked out from DestEntryPath on each read, in the same way as SourceParentPath.
        /// </summary>
        public virtual string DestinationParentPath { get { return EntryUtils.GetPath( this.DestEntryPath ); } }

        /// <summary>
        /// True when the source and destination parent paths match ignoring case. A move that keeps
        /// the same parent can only have changed the name.
        /// </summary>
        public virtual bool EntryWasRenamed { get { return String.Equals( this.SourceParentPath, this.DestinationParentPath, StringComparison.OrdinalIgnoreCase ); } }

        /// <summary>
        /// Each call makes a new repository lookup. The as-cast yields null instead of throwing
        /// when the path resolves to an entry that is not a folder.
        /// </summary>
        public virtual ILFFolder GetSourceFolder()
        {
            return this.Connection.Repository.GetEntryByPath( this.SourceParentPath ) as ILFFolder;
        }

        /// <summary>
        /// Same lookup as GetSourceFolder but on the destination parent, so it also returns null
        /// for an entry that is not a folder.
        /// </summary>
        public virtual ILFFolder GetDestinationFolder()
        {
            return this.Connection.Repository.GetEntryByPath( this.DestinationParentPath ) as ILFFolder;
        }

        /// <summary>
        /// Inherited by child classes to initialize an instance of this class.
        /// </summary>
        /// <param name="backingObject">The COM classic object that should back this object.</param>
        /// <param name="connection">Connection object associated with this object.</param>
        /// <seealso cref="LFObject.LFObject(Object, LFConnection)"/>
        protected LFMoveEntryActivity( object backingObject, LFConnection connection )
            : base( backingObject, connection )
        {
        }

        /// <summary>
        /// Disposing this wrapper leaves the backing COM object unreleased.
        /// </summary>
        protected override bool ReleaseCOMObjectOnDispose
        {
            get {return false;}
        }
    }
}
