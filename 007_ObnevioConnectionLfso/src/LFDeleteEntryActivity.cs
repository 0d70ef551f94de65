using System.Linq;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents an activity that indicates an entry was deleted. DeleteEntryActivity offers 
	/// more detailed information about the deleted entry and its parent, however these 
	/// values will be NULL if the application does not have adequate privileges.
	/// These fields are still populated from the activity log and can therefore be used to do things 
	/// like check if a folder was deleted or to get additional information about the deleted entry.
	/// </summary>
	public abstract class LFDeleteEntryActivity : LFActivity
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="conn">The connection associated with this object</param>
		protected LFDeleteEntryActivity(object backingObject, LFConnection conn) : base(backingObject, conn) { }

		#region Implementation

		/// <summary>
		/// GUID of the entry that was deleted
		/// </summary>
		public abstract string EntryGUID { get; }

		/// <summary>Gets the ID number of the entry that was deleted.</summary>
		public abstract int EntryID { get;}

		/// <summary>Gets the path to the entry that was deleted</summary>
		public abstract string EntryPath { get;}

		/// <summary>Gets the type of entry (ltEntryTypeDocument, ltEntryTypeFolder, ltEntryTypeShortcut, ltEntryTypePicture)</summary>
		public abstract LFEntryType EntryType { get;}

		/// <summary>
		/// The entry that was deleted.  Returns null if it is not possible to instance
		/// the entry because it no longer exists or the caller does not have permissions to
		/// instance the entry (most commonly due to insufficient permissions to the underlying
		/// template)
		/// </summary>
		public abstract ILFEntry Target { get; }

		/// <summary>
		/// The id of the deleted entry.  Using this value can be a useful way to lookup 
		/// information that is not otherwise available about the deleted entry
		/// in cases where the Target attribute is null.
		/// </summary>
        public abstract int TargetID { get; }

		/// <summary>
		/// Gets the parent folder of the deleted entry. Returns null if the database administrator 
		/// did not configured the database to record folder names or if it is not possible to 
		/// instantiate the folder. For checking to see if a folder was deleted, use the 
		/// DeleteEntryActivity.EntryType property.		
		/// </summary>
		public abstract ILFFolder Parent { get;}

		/// <summary>Gets the path to the parent folder of the deleted entry.</summary>
		public abstract string ParentPath { get;}

		/// <summary>Gets the entry ID of the parent folder of the deleted entry.</summary>
		public abstract int ParentId { get;}

		/// <summary>Gets the guid of the folder.</summary>
		public abstract string ParentGuid { get; }

		/// <summary>
		/// Gets whether this object should release the backing COM object. This is
		/// always false because DeleteEntryActivity are destroyed as part of a
		/// ObnevioActivityEvents but we also need it for the library events to work.
		/// </summary>
		protected override bool ReleaseCOMObjectOnDispose
		{
			// Disposing this wrapper, for example in a using block inside an event handler, leaves
			// the backing COM object intact. The activity events still use it, and its lifetime
			// stays theirs. A subclass that returned true here would release the object while the
			// event source still holds it. Because of this, code can dispose the wrapper freely.
			// Reading EntryID, EntryPath, EntryType or the parent fields after the handler returns
			// depends on the event source, not on this wrapper.
			get { return false; }
		}

		#endregion
	}
}
