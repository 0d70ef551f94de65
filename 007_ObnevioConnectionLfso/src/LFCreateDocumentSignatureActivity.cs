using System;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents an activity that indicates a document signature was created 
	/// in the Repository
	/// </summary>
	public abstract class LFCreateDocumentSignatureActivity : LFActivity, ILFEntryActivity
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		protected LFCreateDocumentSignatureActivity(object backingObject, LFConnection connection) : base(backingObject, connection)
		{
		}

		#region Implementation

		/// <summary>
		/// Gets the overall type of the activity. This always map back to the
		/// name of the derived activity class.
		/// </summary>
		public override LFActivityType Type
		{
			// A constant, so the type reported is fixed by this class and does not depend on the
			// backing COM object.
			get { return LFActivityType.CreateDocumentSignature; }
		}

		/// <summary>
		/// Gets the Id of the signature added in this operation.
		/// </summary>
		public abstract int SignatureId { get; }

        public abstract string EntryGUID { get; }

        public abstract int EntryId { get; }

        public abstract string EntryPath { get; }

        /// <summary>
        /// The entry associated with this activity. May return null in the case
        /// that the caller does not have permissions to the entry or if some outside
        /// process has deleted the entry from the Repository.
        /// </summary>
        public virtual ILFEntry Entry
        {
            get
            {
                // A fresh server lookup on every read, with no caching. Read it once into a local
                // variable when it is needed several times.
                return this.Connection.Repository.GetEntryById(EntryId);
            }
        }

        public ILFDocument Document
        {
            // A direct cast. If Entry is null, this yields null. If the entry exists but is not an
            // ILFDocument, it throws InvalidCastException instead of returning null.
            get { return (ILFDocument)Entry; }
        }

		#endregion
	}
}
