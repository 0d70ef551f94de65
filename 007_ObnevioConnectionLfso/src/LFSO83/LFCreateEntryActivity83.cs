/*
 * Adapts a create-entry activity to LFCreateEntryActivity. Each getter first checks CachedData
 * from the base class, and if it is present answers from its property bag or its own
 * SequenceNumber and UserSID fields, resolving Entry by ID through the connection's repository.
 * With no cache, it reads the backing COM activity through the private LFSO property. Type is a
 * constant and depends on neither source.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
    /// <summary>
    /// Represents an activity in which an entry is created.
    /// </summary>
    sealed class LFCreateEntryActivity83 : LFCreateEntryActivity
    {
        public LFCreateEntryActivity83(LFSO83Lib.ILFCreateEntryActivity create, LFConnection conn)
            : base(create, conn) { }

        internal LFCreateEntryActivity83(LFActivityData data, LFConnection connection)
            : base(data, connection) { }

        /// <summary>
        /// The live form wraps the COM entry through LFEntry83.CreateLFEntry with this connection,
        /// and the cached form looks the entry up by its stored ID with GetEntryById.
        /// </summary>
        public override ILFEntry Entry
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    int id = cache.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(id);
                }

                return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)this.LFSO.Entry, this.Connection);
            }
        }

        public override string EntryGUID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                return this.LFSO.EntryGUID;
            }
        }

        public override int EntryId
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<int>(LFActivityProperty.EntryId);
                }
                return this.LFSO.EntryID;
            }
        }

        public override string EntryPath
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                return this.LFSO.EntryPath;
            }
        }

        public override LFEntryType EntryType
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<LFEntryType>(LFActivityProperty.EntryType);
                }
                // The COM entry type is translated into the shared LFEntryType through Enum83.
                return Enum83.ParseEntryType(this.LFSO.EntryType);
            }
        }

        public override bool? IsLocked
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<bool>(LFActivityProperty.SourcePath);
                }
                return this.LFSO.IsLocked;
            }
        }

        public override long SequenceNumber
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    // Sequence number and SID are fields of LFActivityData rather than entries in
                    // its property bag.
                    return cache.SequenceNumber;
                }
                return this.LFSO.SequenceNumber;
            }
        }

        public override string SID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.UserSID;
                }
                return this.LFSO.SID;
            }
        }

        public override string UserName
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    // Cached user names are resolved by the shared LFActivity.GetCachedUserName
                    // helper from this activity.
                    return LFActivity.GetCachedUserName(this, true);
                }
                return this.LFSO.UserName;
            }
        }

        public override LFActivityType Type
        {
            // The type is a constant, so it is correct for both the cached and the live form.
            get { return LFActivityType.CreateEntry; }
        }

        private LFSO83Lib.ILFCreateEntryActivity LFSO
        {
            get
            {
                // Every getter checks CachedData first, so this cast is evaluated only for the
                // live form. The as-cast gives null instead of throwing when the backing object is
                // missing or of another type.
                return this.BackingObject as LFSO83Lib.ILFCreateEntryActivity;
            }
        }
    }
}
