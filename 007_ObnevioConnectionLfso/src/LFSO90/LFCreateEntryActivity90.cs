/*
 * Represents a create-entry activity, backed either by cached LFActivityData or by a live LFSO90
 * activity object. Every property except Type checks CachedData first and answers from its
 * property bag or dedicated fields. Only when no data is cached does it read the library object
 * through the LFSO accessor. Entry resolves the cached id through the connection's repository, or
 * wraps the library's entry with LFEntry90.CreateLFEntry. Type is always CreateEntry.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFCreateEntryActivity90 : LFCreateEntryActivity
    {
        public LFCreateEntryActivity90(LFSO90Lib.ILFCreateEntryActivity create, LFConnection conn)
            : base(create, conn) { }

        internal LFCreateEntryActivity90(LFActivityData data, LFConnection connection)
            : base(data, connection)
        {
        }

        public override ILFEntry Entry
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                {
                    // The cached entry id is looked up with GetEntryById, not a Try variant.
                    var entryId = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(entryId);
                }

                // Without cached data, the library's entry object is wrapped as returned.
                return LFEntry90.CreateLFEntry((LFSO90Lib.ILFEntry)this.LFSO.Entry, this.Connection);
            }
        }
        public override string EntryGUID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                return this.LFSO.EntryGUID;
            }
        }
        public override int EntryId
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                return this.LFSO.EntryID;
            }
        }
        public override string EntryPath
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                return this.LFSO.EntryPath;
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
        public override bool? IsLocked
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<bool>(LFActivityProperty.SourcePath);
                return this.LFSO.IsLocked;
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
                // Cached activities resolve the user name through the shared
                // LFActivity.GetCachedUserName helper.
                if (data != null)
                    return LFActivity.GetCachedUserName(this, true);
                return this.LFSO.UserName;
            }
        }
        /// <summary>
        /// The type is fixed and does not depend on cached or library data.
        /// </summary>
        public override LFActivityType Type { get { return LFActivityType.CreateEntry; } }

        /// <summary>
        /// The as cast gives null rather than an exception when the backing object is missing or of
        /// another type.
        /// </summary>
        private LFSO90Lib.ILFCreateEntryActivity LFSO { get { return this.BackingObject as LFSO90Lib.ILFCreateEntryActivity; } }
    }
}
