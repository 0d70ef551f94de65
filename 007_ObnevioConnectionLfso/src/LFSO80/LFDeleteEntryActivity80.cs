/*
 * Presents a version-8 delete-entry activity record through the shared LFDeleteEntryActivity base.
 * Each property reads the wrapped object on every access and caches nothing. The entry type goes
 * through Enum80.ParseEntryType, while Target and Parent build fresh wrapper objects that carry
 * the same connection. Type is fixed to DeleteEntry rather than read from the wrapped record.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFDeleteEntryActivity80 : LFDeleteEntryActivity
    {
        public LFDeleteEntryActivity80(LFSO80Lib.ILFDeleteEntryActivity delete, LFConnection conn) : base(delete, conn) { }
        /// <summary>
        /// Casts BackingObject, set by the base constructor, back to the version-8 interface that
        /// every property below reads.
        /// </summary>
        private LFSO80Lib.ILFDeleteEntryActivity LFSO { get { return (LFSO80Lib.ILFDeleteEntryActivity)BackingObject; } }
        public override string EntryGUID { get { return LFSO.EntryGUID; } }
        public override int EntryID { get { return LFSO.EntryID; } }
        public override string EntryPath { get { return LFSO.EntryPath; } }
        public override LFEntryType EntryType { get { return Enum80.ParseEntryType(LFSO.EntryType); } }
        /// <summary>
        /// The library's target is cast to its entry interface before LFEntry80.CreateLFEntry
        /// builds the wrapper, and this happens on every read.
        /// </summary>
        public override ILFEntry Target { get { return LFEntry80.CreateLFEntry((LFSO80Lib.ILFEntry)LFSO.Target, Connection); } }
        public override int TargetID { get { return LFSO.TargetID; } }
        /// <summary>
        /// A new LFFolder80 is built on each read, so two reads give two distinct objects.
        /// </summary>
        public override ILFFolder Parent { get { return new LFFolder80(LFSO.Parent, Connection); } }
        public override string ParentPath { get { return LFSO.ParentPath; } }
        public override int ParentId { get { return LFSO.ParentID; } }
        public override string ParentGuid { get { return LFSO.ParentGUID; } }
        public override long SequenceNumber { get { return LFSO.SequenceNumber; } }
        public override string SID { get { return LFSO.SID; } }
        /// <summary>
        /// Constant for this class; nothing is read from the wrapped record here.
        /// </summary>
        public override LFActivityType Type { get { return LFActivityType.DeleteEntry; } }
        public override string UserName { get { return LFSO.UserName; } }
    }
}
