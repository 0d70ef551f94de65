/*
 * Exposes one copy-entry activity record from the 8.1 library. Each field is forwarded from the
 * library object. The source and destination entries are wrapped through LFEntry81.CreateLFEntry
 * with the same connection, and Type is fixed to CopyEntry.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFCopyEntryActivity81 : LFCopyEntryActivity
    {
        public LFCopyEntryActivity81(LFSO81Lib.ILFCopyEntryActivity copy, LFConnection conn)
            : base(copy, conn)
        { }

        private LFSO81Lib.ILFCopyEntryActivity LFSO =>
            (LFSO81Lib.ILFCopyEntryActivity)this.BackingObject;

        /// <summary>
        /// A new entry wrapper is built from the library's destination entry on every read.
        /// </summary>
        public override ILFEntry DestEntry =>
            LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)this.LFSO.DestEntry, this.Connection);

        public override string DestEntryGUID =>
            this.LFSO.DestEntryGUID;

        public override int DestEntryID =>
            this.LFSO.DestEntryID;

        public override string DestEntryPath =>
            this.LFSO.DestEntryPath;

        public override LFEntryType EntryType =>
            Enum81.ParseEntryType(this.LFSO.EntryType);

        public override string SourceEntryPath =>
            this.LFSO.SourceEntryPath;

        public override string SourceEntryGUID =>
            this.LFSO.SourceEntryGUID;

        public override int SourceEntryID =>
            this.LFSO.SourceEntryID;

        /// <summary>
        /// When the library reports no source entry, null is returned instead of a wrapper.
        /// Otherwise a new wrapper is built on each read.
        /// </summary>
        public override ILFEntry SourceEntry
        {
            get
            {
                var e = (LFSO81Lib.ILFEntry)this.LFSO.SourceEntry;
                if (e is object)
                {
                    return LFEntry81.CreateLFEntry(e, this.Connection);
                }
                else
                {
                    return null;
                }
            }
        }

        public override long SequenceNumber =>
            this.LFSO.SequenceNumber;

        public override string SID =>
            this.LFSO.SID;

        /// <summary>
        /// The activity type is constant for this class rather than read from the library.
        /// </summary>
        public override LFActivityType Type =>
            LFActivityType.CopyEntry;

        public override string UserName =>
            this.LFSO.UserName;
    }
}
