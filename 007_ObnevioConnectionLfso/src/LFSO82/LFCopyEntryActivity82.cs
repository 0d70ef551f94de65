/*
 * Exposes an LFSO82Lib copy-entry activity: the source and destination IDs, GUIDs and paths, plus
 * the entry type. Source and destination entries are wrapped through LFEntry82.CreateLFEntry with
 * this activity's connection. Type is fixed to CopyEntry and is not read from the library.
 */
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFCopyEntryActivity82 : LFCopyEntryActivity
    {
        public LFCopyEntryActivity82(LFSO.ILFCopyEntryActivity copy, LFConnection conn) : base(copy, conn)
        {
        }

        private LFSO.ILFCopyEntryActivity LFSO
        {
            get { return (LFSO.ILFCopyEntryActivity)BackingObject; }
        }

        public override ILFEntry DestEntry
        {
            // The library's DestEntry is cast and passed straight to CreateLFEntry, so a new
            // wrapper is built on each read.
            get { return LFEntry82.CreateLFEntry((LFSO.ILFEntry)LFSO.DestEntry, this.Connection); }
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
            // The library entry type is mapped through Enum82.ParseEntryType.
            get { return Enum82.ParseEntryType(LFSO.EntryType); }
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
                LFSO.ILFEntry entry = (LFSO.ILFEntry)LFSO.SourceEntry;
                // Returns null itself when the library has no source entry, instead of passing
                // null to CreateLFEntry.
                return (entry != null) ? LFEntry82.CreateLFEntry(entry, this.Connection) : null; 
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
            // The constant matches the type LFActivity82.Create used to choose this class.
            get { return LFActivityType.CopyEntry; }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
        }
    }
}
