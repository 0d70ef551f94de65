using System;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Object for writing data into an electronic file stored in the Obnevio repository.
	/// </summary>
	public abstract class LFElectFileWriteStream : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		protected LFElectFileWriteStream(object backingObject, LFConnection connection) : base(backingObject, connection)
		{
		}

		#region Implementation

		/// <summary>True if the Entry is locked; otherwise, False.</summary>
		public abstract bool IsLocked { get; }

		/// <summary>Indicates whether the object is open for writing.</summary>
		public abstract bool IsWritable { get; }

		/// <summary>
		/// Gets the lock type for an electronic file object.
		/// </summary>
		public abstract LFLockType LockType { get; }

		/// <summary>
		/// Closes an electronic file attachment.
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// Imports an attachment from the specified file.
		/// </summary>
		/// <param name="filepath">Path where the file attachment will be read from; must be a raw Win32 path.</param>
		public abstract void Import(string filepath);
		/// <summary>
		/// Locks an electronic file object.
		/// </summary>
		/// <param name="lockType">Any one of the special lock constants of LockType which provides a lock either preventing you 
		/// from checking-out files or preventing you from changing any of the object's properties.</param>
		public abstract void LockObject(LFLockType lockType);

		/// <summary>
		/// Opens an electronic file attachment associated with the Entry object for 
		/// write access. Requests that a specified number of bytes be allocated for the electronic 
		/// file attachment.
		/// </summary>
		/// <param name="size">The size, in bytes, of the electronic file.</param>
		public abstract void Open(long size);

		/// <summary>
		/// Unlocks the object.
		/// </summary>
		public abstract void UnlockObject();

		/// <summary>Saves any changes made to the electronic file.</summary>
		public abstract void Update();

		/// <summary>
		/// Writes data into an electronic file attachment associated with the Entry object.
		/// </summary>
		/// <param name="byteArray">A byte array containing the read data.</param>
		public abstract void Write(object byteArray);

		#endregion
	}
}
