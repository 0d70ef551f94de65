/*
 * Represents a copy-entry activity read from one of two sources: a live LFSO90 activity object or
 * cached LFActivityData. Every property except Type first checks CachedData. When cached data is
 * present, the answer comes from its property bag or its dedicated fields; only when it is null is
 * the library object read through the LFSO accessor. Entry-valued properties resolve cached ids
 * through the connection's repository, and otherwise wrap the library's entry objects with
 * LFEntry90.CreateLFEntry. Type is always CopyEntry, whatever the source.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFCopyEntryActivity90 : LFCopyEntryActivity
    {
        public LFCopyEntryActivity90(LFSO90Lib.ILFCopyEntryActivity copy, LFConnection conn)
            : base(copy, conn) { }

        internal LFCopyEntryActivity90(LFActivityData data, LFConnection connection)
            : base(data, connection)
        {
        }

        public override ILFEntry DestEntry
        {
            get
            {
                // With cached data, the destination is fetched by the cached entry id through
                // GetEntryById, unlike SourceEntry, which uses TryGetEntryById.
                var data = this.CachedData;
                if (data != null)
                {
                    var id = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(id);
                }

                // Without cached data, the library's destination entry object is wrapped as
                // returned.
                return LFEntry90.CreateLFEntry((LFSO90Lib.ILFEntry)this.LFSO.DestEntry, this.Connection);
            }
        }
        /// <summary>
        /// Like the other scalar properties, the GUID comes from the cached property bag when
        /// present and from the library object otherwise.
        /// </summary>
        public override string DestEntryGUID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                return this.LFSO.DestEntryGUID;
            }
        }
        public override int DestEntryID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                return this.LFSO.DestEntryID;
            }
        }
        public override string DestEntryPath
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                return this.LFSO.DestEntryPath;
            }
        }
        public override LFEntryType EntryType
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<LFEntryType>(LFActivityProperty.EntryType);
                // The library's entry type is translated into the common-layer enum by
                // Enum90.ParseEntryType.
                return Enum90.ParseEntryType(this.LFSO.EntryType);
            }
        }
        public override string SourceEntryPath
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.SourcePath);
                return this.LFSO.SourceEntryPath;
            }
        }
        public override string SourceEntryGUID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.SourceEntryGuid);
                return this.LFSO.SourceEntryGUID;
            }
        }
        public override int SourceEntryID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                return this.LFSO.SourceEntryID;
            }
        }
        public override ILFEntry SourceEntry
        {
            get
            {
                // Both branches can give null: a cached id that the repository cannot find, or a
                // null source entry from the library.
                var data = this.CachedData;
                if (data != null)
                {
                    var srcEntryId = data.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                    ILFEntry srcEntry;

                    // A source entry that can no longer be found yields null instead of an
                    // exception.
                    if (this.Repository.TryGetEntryById(srcEntryId, out srcEntry))
                        return srcEntry;

                    return null;
                }

                // The library object is checked for null before wrapping, so a missing source
                // gives null.
                var entry = (LFSO90Lib.ILFEntry)this.LFSO.SourceEntry;
                return entry == null ? null : LFEntry90.CreateLFEntry(entry, this.Connection);
            }
        }
        public override long SequenceNumber
        {
            get
            {
                var data = this.CachedData;
                // The sequence number and the SID come from dedicated fields on the cached data,
                // not from its property bag.
                if (data != null)
                    return data.SequenceNumber;
                return this.LFSO.SequenceNumber;
            }
        }
        public override string SID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.UserSID;
                return this.LFSO.SID;
            }
        }
        public override string UserName
        {
            get
            {
                var data = this.CachedData;
                // Cached activities get the user name through the shared
                // LFActivity.GetCachedUserName helper rather than from a stored string.
                if (data != null)
                    return LFActivity.GetCachedUserName(this, true);
                return this.LFSO.UserName;
            }
        }
        public override LFActivityType Type
        {
            get { return LFActivityType.CopyEntry; }
        }

        /// <summary>
        /// The as cast gives null rather than an exception when the backing object is missing or of
        /// another type.
        /// </summary>
        private LFSO90Lib.ILFCopyEntryActivity LFSO { get { return this.BackingObject as LFSO90Lib.ILFCopyEntryActivity; } }
    }
}
