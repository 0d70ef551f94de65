using System;
using LFSO = LFSO90Lib;

namespace Obnevio.Connection.Lfso {
	/// <summary>
	/// Base class for types of activity relating to entries.
	/// </summary>
	public abstract class LFVersioningActivity : LFActivity, ILFEntryActivity {
		#region Constructor(s)
		/// <summary>
		/// Protected, so only derived activity types call it. Both arguments pass unchanged to
		/// LFActivity, where CachedData reads the backing object as LFActivityData. Subclasses
		/// supply every entry property declared below.
		/// </summary>
		protected LFVersioningActivity(object backingObject, LFConnection conn) : base(backingObject, conn) {
		}
		#endregion
		#region Public Property(s)
		/// <summary>
		/// The entry this change applies to
		/// </summary>
		public abstract ILFEntry Entry { get; }
		/// <summary>
		/// The GUID of the LFEntry this change applies to
		/// </summary>
		public abstract string EntryGUID { get; }
		/// <summary>
		/// The Id of the LFEntry this change applies to
		/// </summary>
		public abstract int EntryId { get; }
		/// <summary>The path of the LFEntry that this versioning activity applies to.</summary>
		/// <remarks>
		/// This contains the path of the entry at the time of the
		/// event. The location of this entry may have since changed, so this path may be invalid.  Any activity data before the
		/// the expiration data of the activities database may not be accessible.  In these cases,
		/// this property will be empty.
		/// </remarks>
		public abstract string EntryPath { get; }
		/// <summary>
		/// The Version of the LFEntry this change applies to 
		/// </summary>
		public abstract int Version { get; }
		/// <summary>
		/// The type of versioning action that the Versioning Activity indicates.
		/// </summary>
		public abstract LFVersioningActivityType VersioningAction { get; }
		#endregion
	}
}
