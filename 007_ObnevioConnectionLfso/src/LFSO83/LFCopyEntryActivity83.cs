/*
 * Adapts a copy-entry activity record to LFCopyEntryActivity, answering each property from one of
 * two sources. When the base class holds CachedData, values come from its property bag or its own
 * fields, and entries are looked up by ID in the connection's repository. Otherwise they are read
 * from the backing COM activity through the private LFSO property. The two constructors pass
 * either the COM activity or prepared LFActivityData to the base class.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
    /// <summary>
    /// Represents an activity in which an entry is copied.
    /// </summary>
    sealed class LFCopyEntryActivity83 : LFCopyEntryActivity
    {
        public LFCopyEntryActivity83(LFSO83Lib.ILFCopyEntryActivity copy, LFConnection conn)
            : base(copy, conn)
        {
        }

        internal LFCopyEntryActivity83(LFActivityData data, LFConnection connection)
            : base(data, connection)
        {
        }

        /// <summary>
        /// The cached form resolves the destination by its stored entry ID with GetEntryById. The
        /// live form wraps the COM entry through LFEntry83.CreateLFEntry with this connection.
        /// </summary>
        public override ILFEntry DestEntry
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    int id = cache.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(id);
                }

                return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)this.LFSO.DestEntry, this.Connection);
            }
        }

        public override string DestEntryGUID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.EntryGuid);
                }

                return this.LFSO.DestEntryGUID;
            }
        }

        public override int DestEntryID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<int>(LFActivityProperty.EntryId);
                }

                return this.LFSO.DestEntryID;
            }
        }

        public override string DestEntryPath
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.EntryPath);
                }

                return this.LFSO.DestEntryPath;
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

        public override string SourceEntryPath
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.SourcePath);
                }

                return this.LFSO.SourceEntryPath;
            }
        }

        public override string SourceEntryGUID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.SourceEntryGuid);
                }

                return this.LFSO.SourceEntryGUID;
            }
        }

        public override int SourceEntryID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                }

                return this.LFSO.SourceEntryID;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the cached ID is not found through
        /// TryGetEntryById, or when the COM activity has no source entry.
        /// </summary>
        public override ILFEntry SourceEntry
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    int id = cache.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                    ILFEntry result;
                    if (this.Repository.TryGetEntryById(id, out result))
                    {
                        return result;
                    }
                    return null;
                }

                var lfentry = (LFSO83Lib.ILFEntry)this.LFSO.SourceEntry;
                if (lfentry != null)
                {
                    return LFEntry83.CreateLFEntry(lfentry, this.Connection);
                }

                return null;
            }
        }

        public override long SequenceNumber
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    // Sequence number, SID and user name are held on LFActivityData itself rather
                    // than in its property bag.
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
                    // The cached user name is resolved by the shared LFActivity.GetCachedUserName
                    // helper from this activity.
                    return LFActivity.GetCachedUserName(this, true);
                }

                return this.LFSO.UserName;
            }
        }

        public override LFActivityType Type
        {
            // The type is a constant, so it is correct for both the cached and the live form.
            get { return LFActivityType.CopyEntry; }
        }

        private LFSO83Lib.ILFCopyEntryActivity LFSO
        {
            get
            {
                // Every getter checks CachedData first, so this cast is evaluated only for the
                // live form. The as-cast gives null instead of throwing when the backing object is
                // missing or of another type.
                return this.BackingObject as LFSO83Lib.ILFCopyEntryActivity;
            }
        }
    }
}
