/*
 * Exposes one create-entry activity record from the 8.1 library. Fields are read through, the
 * entry is wrapped via LFEntry81.CreateLFEntry on each read, and Type is fixed to CreateEntry.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFCreateEntryActivity81 : LFCreateEntryActivity
    {
        public LFCreateEntryActivity81(LFSO81Lib.ILFCreateEntryActivity create, LFConnection conn)
            : base(create, conn)
        { }

        private LFSO81Lib.ILFCreateEntryActivity LFSO =>
            (LFSO81Lib.ILFCreateEntryActivity)this.BackingObject;

        public override ILFEntry Entry =>
            LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)this.LFSO.Entry, this.Connection);

        /// <summary>
        /// Lock state is not reported by this version, so IsLocked is always null.
        /// </summary>
        public override bool? IsLocked =>
            default;

        public override string EntryGUID =>
            this.LFSO.EntryGUID;

        public override int EntryId =>
            this.LFSO.EntryID;

        public override string EntryPath =>
            this.LFSO.EntryPath;

        public override LFEntryType EntryType =>
            Enum81.ParseEntryType(this.LFSO.EntryType);

        public override long SequenceNumber =>
            this.LFSO.SequenceNumber;

        public override string SID =>
            this.LFSO.SID;

        public override LFActivityType Type =>
            LFActivityType.CreateEntry;

        public override string UserName =>
            this.LFSO.UserName;
    }
}
