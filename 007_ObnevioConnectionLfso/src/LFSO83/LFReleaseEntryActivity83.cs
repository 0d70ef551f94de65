/*
 * Represents a release-entry activity that can be served either from a live LFSO83Lib activity or
 * from a cached LFActivityData snapshot. Every property first checks CachedData; when it is
 * present, the property answers from the cached values without touching the COM object, and
 * otherwise it reads the COM activity. In the cached case the entry is looked up by ID through the
 * connection's repository; otherwise it is wrapped from the COM entry. HasActivityInternal tests
 * single activity flags in a bitmask.
 */
using System;

using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO83
{
	internal sealed class LFReleaseEntryActivity83 : LFReleaseEntryActivity
	{
		internal LFReleaseEntryActivity83( global::LFSO83Lib.ILFReleaseEntryActivity release, LFConnection connection ) : base(release, connection)
        {
        }

		internal LFReleaseEntryActivity83(LFActivityData data, LFConnection connection)
			: base(data, connection)
		{
		}

		/// <summary>
		/// In the cached case the bitmask is read from the cached property stored under SourcePath,
		/// as a uint.
		/// </summary>
		public override uint Activities
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return cachedData.GetProperty<uint>(LFActivityProperty.SourcePath);

				return this.LFSO.Activities;
			}
		}

		public override ILFEntry Entry
		{
			get { 
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
				{
					int entryId = cachedData.GetProperty<int>(LFActivityProperty.EntryId);
					return this.Connection.Repository.GetEntryById(entryId);
				}

				return LFEntry83.CreateLFEntry( this.LFSO.Entry, this.Connection );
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

				return Enum83.ParseEntryType(this.LFSO.EntryType);
			}
		}

		public override bool IsVersionControlled
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
					return this.CachedData.GetProperty<bool>(LFActivityProperty.IsVersionControlled);

				return this.LFSO.IsVersionControlled;
			}
		}

		public override long SequenceNumber
		{
			get
			{
				LFActivityData cachedData = this.CachedData;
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
			get { return LFActivityType.ReleaseEntry; }
		}


		/// <summary>
		/// Uses as, so this yields null rather than throwing when the backing object is not an
		/// ILFReleaseEntryActivity.
		/// </summary>
		private global::LFSO83Lib.ILFReleaseEntryActivity  LFSO
		{
			get { return this.BackingObject as global::LFSO83Lib.ILFReleaseEntryActivity; }
		}

		/// <summary>
		/// Maps the activity to the LFSO83Lib enum; a default result means there is no mapping and
		/// throws. The exception is AddComment, which falls through both blocks and always returns
		/// false. For MoveAnnotation, CreateDocumentSignature and DeleteDocumentSignature, the
		/// answer is derived from the Activities bitmask. Other mapped types use the cached bitmask
		/// when present and the COM HasActivity otherwise.
		/// </summary>
		protected override bool HasActivityInternal(LFActivityType activity)
		{
			global::LFSO83Lib.Activity_Type activityType = Enum83.ToLFSO83(activity);

			if ((activityType == default(global::LFSO83Lib.Activity_Type)) && (activity != LFActivityType.AddComment))
				throw new NotSupportedException(string.Format("The ActivityType '{0} is not supported.", activity));

			// Missing activities are derived
			if (activity == LFActivityType.MoveAnnotation || activity == LFActivityType.CreateDocumentSignature || activity == LFActivityType.DeleteDocumentSignature)
			{
				// Each mapped value selects one bit, counting from one: an enum value of 3 gives 1
				// << 2 = 4. The test is true only when that bit is set in the mask widened to
				// long.
				int flag = 1 << ((int)activityType - 1);
				return ((long)(ulong)this.Activities & flag) == flag;
			}

			if (activityType != default(global::LFSO83Lib.Activity_Type))
			{
				LFActivityData cachedData = this.CachedData;
				if (cachedData != null)
				{
					uint sourcePath = cachedData.GetProperty<uint>(LFActivityProperty.SourcePath);

					int flag = 1 << ((int)activityType - 1);
					return ((long)(ulong)sourcePath & flag) == flag;
				}

				return this.LFSO.get_HasActivity(activityType);
			}

			return false;
		}
	}
}
