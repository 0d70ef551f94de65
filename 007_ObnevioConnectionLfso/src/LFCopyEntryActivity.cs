namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Activity representing a copy entry operation in the Repository
	/// </summary>
	public abstract class LFCopyEntryActivity : LFActivity
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		protected LFCopyEntryActivity(object backingObject, LFConnection connection) : base(backingObject, connection)
		{
		}

		#region Implementation

		/// <summary>
		/// The destination entry participating in the copy operation.  Null if the
		/// operation was performed using the ID of the destination entry.
		/// </summary>
		public abstract ILFEntry DestEntry { get; }

		/// <summary>
		/// The id of the destination entry participating in the copy operation.  This provides an
		/// identifier for the destination when DestEntry is null (which happens only in very rare
		/// circumstances).
		/// </summary>
		public abstract string DestEntryGUID { get; }

		/// <summary>
		/// The id of the destination entry participating in the copy operation.  Returns -1 in
		/// the case that the operation was not performed on an id but performed on a path (a very
		/// rare case).
		/// </summary>
		public abstract int DestEntryID { get; }

		/// <summary>	
		/// The destination path to which the entry was copied.  
		/// </summary>
		public abstract string DestEntryPath { get; }

		/// <summary>
		/// The type of the items involved in the copy operation.
		/// </summary>
		public abstract LFEntryType EntryType { get; }

		/// <summary>
		/// The path from which the entry was copied.
		/// </summary>
		public abstract string SourceEntryPath { get; }

		/// <summary>
		/// The guid of the folder from which the entry was copied.
		/// </summary>
		public abstract string SourceEntryGUID { get; }

		/// <summary>
		/// The entry ID of the folder from which the entry was copied.
		/// </summary>
		public abstract int SourceEntryID { get; }

		/// <summary>
		/// The source entry participating in the copy operation.  May be null when
		/// insufficient access rights to the source entry exist (by design, of course).
		/// </summary>
		public abstract ILFEntry SourceEntry { get; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Wrapper to get the destination folder object for the copy operation.
		/// Uses the DestinationParentPath
		/// </summary>
		/// <returns>The destination folder for the copy operation.</returns>
		public virtual ILFFolder GetDestinationFolder()
		{
			// The as cast yields null instead of throwing when the entry found at the parent path
			// is not an ILFFolder. Callers must null-check the result.
			return Repository.GetEntryByPath(DestinationParentPath) as ILFFolder;
		}

		/// <summary>
		/// Wrapper to get the source folder object for the copy operation.
		/// Uses the SourceParentPath
		/// </summary>
		/// <returns>The source folder for the copy operation</returns>
		public virtual ILFFolder GetSourceFolder()
		{
			// The lookup goes by the parent path string, not by SourceEntry. It can therefore
			// return a folder even when SourceEntry is null, and it returns null when the entry at
			// that path is not an ILFFolder.
			return Repository.GetEntryByPath(SourceParentPath) as ILFFolder;
		}

        /// <summary>
        /// Gets the full server path to the destination folder of the entry.  
        /// (e.g. "\Forms" if the entry path is "\Forms\MyForm.lasx") 
        /// </summary>
        public virtual string DestinationParentPath
        {
            get
            {
                // Recomputed from DestEntryPath on every read, with nothing cached. Each call to
                // GetDestinationFolder repeats both the path split and the repository lookup.
                // Example: "\Forms\MyForm.lasx" gives "\Forms".
                return EntryUtils.GetPath(DestEntryPath);
            }
        }

        /// <summary>
        /// Gets the full server path to the source folder of the entry.  
        /// (e.g. "\Forms" if the entry path is "\Forms\MyForm.lasx") 
        /// </summary>
        public virtual string SourceParentPath
        {
            get
            {
                // Recomputed from SourceEntryPath on every read. This value feeds GetSourceFolder.
                return EntryUtils.GetPath(SourceEntryPath);
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets whether this object should release the backing COM object. This is
        /// always false because CopyEntryActivities are destroyed as part of a
        /// ObnevioActivityEvents but we also need it for the library events to work.
        /// </summary>
        protected override bool ReleaseCOMObjectOnDispose
        {
            get
            {
                // Dispose leaves the COM object alive. A subclass that returns true here would
                // release an object that the activity events still use.
                return false;
            }
        }

        #endregion
	}
}
