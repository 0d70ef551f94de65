/*
 * Adapts an LFSO82 delete-entry activity record to the LFDeleteEntryActivity base type. Scalar
 * values such as IDs, paths, GUIDs, the sequence number and the user come straight from the COM
 * object on each read. Target and Parent are wrapped in new connection-level objects, and
 * EntryType is converted through Enum82. Type is the constant DeleteEntry.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Defines a Obnevio Delete Entry Activity Record.
    /// </summary>
    internal sealed class LFDeleteEntryActivity82 : LFDeleteEntryActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="delete">The masked COM object</param>
        /// <param name="conn">Pointer to parent LFConnection.</param>
        public LFDeleteEntryActivity82(LFSO82Lib.ILFDeleteEntryActivity delete, LFConnection conn) : base(delete, conn) { }
        #region Properties

        /// <summary>
        /// Recasts BackingObject on each access; every COM-backed property below reads through it.
        /// </summary>
        private LFSO82Lib.ILFDeleteEntryActivity LFSO
        {
            get { return (LFSO82Lib.ILFDeleteEntryActivity)BackingObject; }
        }

        public override string EntryGUID
        {
            get { return LFSO.EntryGUID; }
        }
        public override int EntryID
        {
            get { return LFSO.EntryID; }
        }
        public override string EntryPath
        {
            get { return LFSO.EntryPath; }
        }
        public override LFEntryType EntryType
        {
            get { return Enum82.ParseEntryType(LFSO.EntryType); }
        }
        public override ILFEntry Target
        {
            // Goes through LFEntry82.CreateLFEntry, whereas Parent below constructs an LFFolder82
            // directly.
            get { return LFEntry82.CreateLFEntry((LFSO82Lib.ILFEntry)LFSO.Target, Connection); }
        }
        public override int TargetID
        {
            get { return LFSO.TargetID; }
        }
        public override ILFFolder Parent
        {
            // Creates a new LFFolder82 on every read, bound to this activity's Connection.
            get { return new LFFolder82((object) LFSO.Parent, Connection); }
        }
        public override string ParentPath
        {
            get { return LFSO.ParentPath; }
        }
        public override int ParentId
        {
            get { return LFSO.ParentID; }
        }
        public override string ParentGuid
        {
            get { return LFSO.ParentGUID; }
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
            get { return LFActivityType.DeleteEntry; }
        }
        public override string UserName
        {
            get { return LFSO.UserName; }
        }

        #endregion Properties
    }
}
