/*
 * Reports a restore-entry activity either from cached LFActivityData or from the version 9.0
 * library object. Each property reads CachedData first: when it is present, the value comes from
 * that data, mostly keyed by LFActivityProperty; otherwise it comes from the backing
 * ILFRestoreEntryActivity. The two constructors decide which source is available. Type is
 * RestoreEntry in both cases.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// Restore-entry activity with the same cache-first lookup as the release activity, without an
	/// activity bit mask.
	/// </summary>
	internal sealed class LFRestoreEntryActivity90 : LFRestoreEntryActivity
	{
		/// <summary>
		/// Built over the library's activity object. The properties read from it whenever
		/// CachedData is null.
		/// </summary>
		public LFRestoreEntryActivity90( global::LFSO90Lib.ILFRestoreEntryActivity restore, LFConnection conn ) : base(restore, conn)
        {
        }

        /// <summary>
        /// Built from activity data that is already held, so the properties can answer without
        /// calling the library object.
        /// </summary>
        internal LFRestoreEntryActivity90(LFActivityData data, LFConnection connection)
			: base(data, connection)
		{
		}

		public override ILFEntry Entry
		{
			get { 
				// CachedData is copied into a local so that the null test and the read that
				// follows both see the same value.
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
				{
					int entryId = cachedData.GetProperty<int>(LFActivityProperty.EntryId);
					// Cached data holds only the entry ID, so the entry is fetched from the
					// repository.
					return this.Connection.Repository.GetEntryById(entryId);
				}

				// With no cached data, the library's entry object is wrapped through CreateLFEntry
				// over the same connection.
				return LFEntry90.CreateLFEntry( this.LFSO.Entry, this.Connection );
			}
		}

		public override string EntryGUID
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return cachedData.GetProperty<string>(LFActivityProperty.EntryGuid);

				return this.LFSO.EntryGUID;
			}
		}

		public override int EntryID
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return cachedData.GetProperty<int>(LFActivityProperty.EntryId);

				return this.LFSO.EntryID;
			}
		}

		public override string EntryPath
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return cachedData.GetProperty<string>(LFActivityProperty.EntryPath);

				return this.LFSO.EntryPath;
			}
		}

		public override LFEntryType EntryType
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return cachedData.GetProperty<LFEntryType>(LFActivityProperty.EntryType);

				// The library's entry type is converted to the common LFEntryType by
				// Enum90.ParseEntryType. The cached data already stores the common type.
				return Enum90.ParseEntryType(this.LFSO.EntryType);
			}
		}
	
		public override long SequenceNumber
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				// Sequence number is held directly on the cached data rather than as a keyed
				// property.
				if (cachedData != null)
					return this.CachedData.SequenceNumber;

				return this.LFSO.SequenceNumber;
			}
		}

		public override string SID
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return cachedData.UserSID;

				return this.LFSO.SID;
			}
		}

		public override string UserName
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return LFActivity.GetCachedUserName(this, true);

				return this.LFSO.UserName;
			}
		}

		public override LFActivityType Type
		{
			get { return LFActivityType.RestoreEntry; }
		}


		/// <summary>
		/// Because the cast uses as, a backing object of another type gives null here. The
		/// properties that call LFSO then fail with NullReferenceException instead of
		/// InvalidCastException.
		/// </summary>
		private global::LFSO90Lib.ILFRestoreEntryActivity  LFSO
		{
			get { return this.BackingObject as global::LFSO90Lib.ILFRestoreEntryActivity; }
		}
	}
}
