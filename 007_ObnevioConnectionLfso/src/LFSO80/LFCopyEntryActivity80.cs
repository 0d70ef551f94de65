/*
 * Wraps a COM copy-entry activity record. IDs, GUIDs, paths, sequence number, user name and SID
 * are read straight from the COM object, and the entry type goes through Enum80. Source and
 * destination entries are wrapped by LFEntry80.CreateLFEntry with this connection, and Type is
 * always CopyEntry.
 */
using System;
using Obnevio.Connection.Lfso;
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFCopyEntryActivity80 : LFCopyEntryActivity
    {
        public LFCopyEntryActivity80(ILFCopyEntryActivity copy, LFConnection conn)
            : base(copy, conn)
        {
        }
        private ILFCopyEntryActivity LFSO
        {
            get { return (ILFCopyEntryActivity)BackingObject; }
        }

        public override ILFEntry DestEntry
        {
            // The COM value is cast through object to the LFSO80Lib entry interface and handed to
            // CreateLFEntry without the null test that SourceEntry makes.
            get { return Obnevio.Connection.Lfso.LFSO80.LFEntry80.CreateLFEntry((LFSO80Lib.ILFEntry)(object)LFSO.DestEntry, this.Connection); }
        }

        public override string DestEntryGUID
        {
            get { return LFSO.DestEntryGUID; }
        }

        public override int DestEntryID
        {
            get { return LFSO.DestEntryID; }
        }

        public override string DestEntryPath
        {
            get { return LFSO.DestEntryPath; }
        }

        public override LFEntryType EntryType
        {
            get { return Enum80.ParseEntryType(LFSO.EntryType); }
        }

        public override string SourceEntryPath
        {
            get { return LFSO.SourceEntryPath; }
        }

        public override string SourceEntryGUID
        {
            get { return LFSO.SourceEntryGUID; }
        }

        public override int SourceEntryID
        {
            get { return LFSO.SourceEntryID; }
        }

        public override ILFEntry SourceEntry
        {
            get
            {
                LFSO80Lib.ILFEntry sourceEntry = (LFSO80Lib.ILFEntry)(object)LFSO.SourceEntry;

                // A missing source entry yields null rather than a wrapper.
                if (sourceEntry != null)
                {
                    return LFEntry80.CreateLFEntry(sourceEntry, this.Connection);
                }

                return null;
            }
        }

        public override long SequenceNumber
        {
            get { return LFSO.SequenceNumber; }
        }

        public override string SID
        {
            get { return LFSO.SID; }
        }

        public override LFActivityType Type
        {
            // Fixed as CopyEntry rather than read from the COM object.
            get { return LFActivityType.CopyEntry; }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
        }
    }
}
