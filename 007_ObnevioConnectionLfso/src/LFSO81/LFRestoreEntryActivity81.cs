using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Audit activity for a restored entry; the activity type is fixed rather than read from the
    /// native object.
    /// </summary>
    internal sealed class LFRestoreEntryActivity81 : LFRestoreEntryActivity
    {
        public LFRestoreEntryActivity81(LFSO81Lib.ILFRestoreEntryActivity restore, LFConnection conn)
            : base(restore, conn)
        { }

        private LFSO81Lib.ILFRestoreEntryActivity LFSO
        {
            get { return (LFSO81Lib.ILFRestoreEntryActivity)BackingObject; }
        }
        /// <summary>
        /// Represents the entry that the restore activity happened on.
        /// </summary>
        public override ILFEntry Entry
        {
            get { return LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)LFSO.Entry, this.Connection); }
        }
        /// <summary>
        /// Returns the GUID for the entry that the release or restore activity happened on.
        /// </summary>
        public override string EntryGUID
        {
            get { return LFSO.EntryGUID; }
        }
        /// <summary>
        /// Represents the unique identifier for the entry that the release or restore activity happened on.
        /// </summary>
        public override int EntryID
        {
            get { return LFSO.EntryID; }
        }
        /// <summary>
        /// Represents the path to the entry that the release or restore activity happened on.
        /// </summary>
        public override string EntryPath
        {
            get { return LFSO.EntryPath; }
        }
        /// <summary>
        /// Represents the type of the entry that the release or restore activity happened on.
        /// </summary>
        public override LFEntryType EntryType
        {
            get { return Enum81.ParseEntryType(LFSO.EntryType); }
        }
        /// <summary>
        /// Represents the place the event's happened in the sequence of the audit trail.
        /// </summary>
        public override long SequenceNumber
        {
            get { return LFSO.SequenceNumber; }
        }
        /// <summary>
        /// Represents the SID (Security IDentifier) for the entry that the release or restore activity happened on.
        /// </summary>
        public override string SID
        {
            get { return LFSO.SID; }
        }
        /// <summary>
        /// Represents the type of the audit activity.
        /// </summary>
        public override LFActivityType Type
        {
            get { return LFActivityType.RestoreEntry; }
        }
        /// <summary>
        /// Represents the user name recorded for the activity.
        /// </summary>
        public override string UserName
        {
            get { return LFSO.UserName; }
        }
    }
}
