using System;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Object for reading data from an electronic file stored in the Obnevio repository.
	/// </summary>
	public abstract class LFElectFileReadStream : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		protected LFElectFileReadStream(object backingObject, LFConnection connection) : base(backingObject, connection)
		{
		}

		#region Implementation

		/// <summary>Gets the length of the electronic file attachment, in bytes.</summary>
		public abstract long DataLength { get; }

		/// <summary>True if the Entry is locked; otherwise, False.</summary>
		public abstract bool IsLocked { get; }

		/// <summary>
		/// Closes the electronic file.
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// Exports the attached electronic file to the specified file.
		/// </summary>
		/// <param name="filepath">The local path to the file to which the attachment will be written.</param>
		public abstract void Export(string filepath);

		/// <summary>
		/// Locks an electronic file object.
		/// </summary>
		/// <param name="lockType">Any one of the special lock constants of LockType which provides a lock either preventing you 
		/// from checking-out files or preventing you from changing any of the object's properties.</param>
		public abstract void LockObject(LFLockType lockType);

		/// <summary>
		/// Opens a electronic file attachment associated with the Entry object.
		/// </summary>
		public abstract void Open();

		/// <summary>
		/// Returns an amount of bytes from the electronic file.
		/// </summary>
		/// <param name="amountRequested">Number of bytes to read.</param>
		/// <returns>Object containing the requested data.</returns>
		public abstract object ReadData(int amountRequested);

		/// <summary>
		/// An amount of bytes from an electronic file stored in the Repository.
		/// </summary>
		/// <param name="buffer">Buffer that will hold the specified amount of bytes returned.</param>
		/// <returns>
		/// Returns the amount of bytes it is able to read in case of end of the file is 
		/// reached, it returns the amount it was able to read.
		/// </returns>
		public abstract int ReadToBuffer(ref object buffer);

		/// <summary>
		/// Unlocks the object.
		/// </summary>
		public abstract void UnlockObject();

		/// <summary>Saves any changes made to the electronic file.</summary>
		public abstract void Update();

		#endregion
	}
}
