/*
 * Exposes one delete-entry activity record from the 8.1 library. Plain fields are read straight
 * through. Target is wrapped through LFEntry81.CreateLFEntry and Parent in a new LFFolder81, both
 * with this connection and rebuilt on each read. Type is fixed to DeleteEntry.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFDeleteEntryActivity81 : LFDeleteEntryActivity
    {
        public LFDeleteEntryActivity81(LFSO81Lib.ILFDeleteEntryActivity delete, LFConnection conn)
            : base(delete, conn)
        { }

        private LFSO81Lib.ILFDeleteEntryActivity LFSO =>
            (LFSO81Lib.ILFDeleteEntryActivity)this.BackingObject;

        public override string EntryGUID =>
            this.LFSO.EntryGUID;

        public override int EntryID =>
            this.LFSO.EntryID;

        public override string EntryPath =>
            this.LFSO.EntryPath;

        public override LFEntryType EntryType =>
            Enum81.ParseEntryType(this.LFSO.EntryType);

        public override ILFEntry Target =>
            LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)this.LFSO.Target, this.Connection);

        public override int TargetID =>
            this.LFSO.TargetID;

        /// <summary>
        /// Parent is wrapped directly as a folder rather than through the entry factory used for
        /// Target.
        /// </summary>
        public override ILFFolder Parent =>
            new LFFolder81(this.LFSO.Parent, this.Connection);

        public override string ParentPath =>
            this.LFSO.ParentPath;

        public override int ParentId =>
            this.LFSO.ParentID;

        public override string ParentGuid =>
            this.LFSO.ParentGUID;

        public override long SequenceNumber =>
            this.LFSO.SequenceNumber;

        public override string SID =>
            this.LFSO.SID;

        public override LFActivityType Type =>
            LFActivityType.DeleteEntry;

        public override string UserName =>
            this.LFSO.UserName;
    }
}
