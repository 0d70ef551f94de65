namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents an activity that indicates an entry was created.
	/// </summary>
	public abstract class LFCreateEntryActivity : LFActivity, ILFEntryActivity
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="conn">The connection associated with this object</param>
		protected LFCreateEntryActivity(object backingObject, LFConnection conn) : base(backingObject, conn) { }

		#region Implementation

		/// <summary>
		/// Entry that is associated with this activity. May return NULL if the entry 
		/// is not available to the caller due to permission constraints.
		/// </summary>
		public abstract ILFEntry Entry { get; }

        public abstract string EntryGUID { get; }

        public abstract int EntryId { get; }

        public abstract string EntryPath { get; }

		/// <summary>A value that indicates whether the entry is a document, picture, folder or shortcut.</summary>
        public abstract LFEntryType EntryType { get; }

        /// <summary>
        /// Nullable, so there is a third state besides locked and unlocked. Callers must handle
        /// null rather than reading .Value directly.
        /// </summary>
        public abstract bool? IsLocked { get; }

		/// <summary>
		/// Gets whether this object should release the backing COM object. This is
		/// always false because CreateEntryActivity are destroyed as part of a
		/// ObnevioActivityEvents but we also need it for the library events to work.
		/// </summary>
		protected override bool ReleaseCOMObjectOnDispose
		{
			// Disposing this wrapper does not release the COM object, so the activity events keep
			// ownership of its lifetime.
			get { return false;	}
		}

		#endregion
	}
}
