/*
 * Describes the move of a repository entry, answering each property either from cached
 * LFActivityData or from a live LFSO83Lib move activity. Each getter checks CachedData first and
 * reads the matching LFActivityProperty from it. When no cache exists, it falls back to the COM
 * object. The source and destination parent IDs are never read from the cache; when cached data is
 * present, ReloadActivity runs before the COM object is read.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Allows for accessing details about a move activity.
	/// </summary>
	internal sealed class LFMoveEntryActivity83 : LFMoveEntryActivity
	{
		public LFMoveEntryActivity83(LFSO83Lib.ILFMoveEntryActivity move, LFConnection conn)
			: base(move, conn)
		{
		}

        /// <summary>
        /// Builds the activity from cached data, so getters that check CachedData can answer
        /// without the COM object.
        /// </summary>
        internal LFMoveEntryActivity83(LFActivityData data, LFConnection connection)
            : base(data, connection)
        {
        }

		#region Public Properties

		public override ILFEntry Entry
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    // Entry resolves the cached id through the repository, so Entry and EntryID
                    // read the same LFActivityProperty.EntryId value.
                    var entryId = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(entryId);
                }
                else
                {
                    return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)this.LFSO.Entry, this.Connection);
                }
			}
		}

		public override string EntryGUID
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                else
                {
                    return LFSO.EntryGUID;
                }
			}
		}

		public override string DestEntryPath
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    // In the cache, the destination path is stored under
                    // LFActivityProperty.EntryPath, while the source path has its own SourcePath
                    // key.
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                else
                {
                    return LFSO.DestEntryPath;
                }
			}
		}

		public override int EntryID
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                }
                else
                {
                    return LFSO.EntryID;
                }
			}
		}

		public override LFEntryType EntryType
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<LFEntryType>(LFActivityProperty.EntryType);
                }
                else
                {
                    return LFSO.EntryType.ParseEntryType();
                }
			}
		}

		public override int DestParentID
		{
			get
			{
				if (this.CachedData != null)
				{
					// No cached property holds the parent IDs, so a cached activity is reloaded
					// before LFSO is read; without cached data, the COM object is read directly.
					ReloadActivity();
				}
				return LFSO.DestParentID;
			}
		}

		public override int SourceParentID
		{
			get
			{
				if (this.CachedData != null)
				{
					ReloadActivity();
				}
				return LFSO.SourceParentID;
			}
		}

		public override string SourceEntryPath
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.SourcePath);
                }
                else
                {
                    return LFSO.SourceEntryPath;
                }
			}
		}

		public override long SequenceNumber
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    // The sequence number and SID are plain members of LFActivityData, not keyed
                    // properties.
                    return data.SequenceNumber;
                }
                else
                {
                    return LFSO.SequenceNumber;
                }
			}
		}

		public override string SID
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    return data.UserSID;
                }
                else
                {
                    return LFSO.SID;
                }
			}
		}

		public override string UserName
		{
			get
			{
                var data = this.CachedData;
                if (data != null)
                {
                    // With cached data, the name comes from LFActivity.GetCachedUserName rather
                    // than from a stored property.
                    return LFActivity.GetCachedUserName(this, true);
                }
                else
                {
                    return LFSO.UserName;
                }
			}
		}

		public override LFActivityType Type
		{
			get
			{
				// This value is fixed for the class and needs no cache or COM lookup.
				return LFActivityType.MoveEntry;
			}
		}

		private LFSO83Lib.ILFMoveEntryActivity LFSO
		{
			// The as cast yields null when BackingObject is null or is not an
			// ILFMoveEntryActivity.
			get { return this.BackingObject as LFSO83Lib.ILFMoveEntryActivity; }
		}
		#endregion // Public Properties
	}
}
