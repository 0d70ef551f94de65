/*
 * Adapts an LFSO81 move-entry activity to the LFMoveEntryActivity base. It reports the moved
 * entry, its source and destination paths and parent IDs, and the user, SID and sequence number
 * recorded with it. Most values pass straight through, but the entry is rebuilt by a factory and
 * the entry type is translated.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements

    using System;

    #endregion Using Statements

    internal sealed class LFMoveEntryActivity81 : LFMoveEntryActivity
    {
        #region Constructors

        public LFMoveEntryActivity81(LFSO81Lib.ILFMoveEntryActivity move, LFConnection conn)
            : base(move, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFMoveEntryActivity LFSO
        {
            get { return (LFSO81Lib.ILFMoveEntryActivity)this.BackingObject; }
        }

        public override string DestEntryPath
        {
            get { return this.LFSO.DestEntryPath; }
        }

        public override int DestParentID
        {
            get { return this.LFSO.DestParentID; }
        }

        public override ILFEntry Entry
        {
            // The backing entry is cast to the LFSO81 entry interface and handed to
            // LFEntry81.CreateLFEntry, which chooses the wrapper; a new one is built on every
            // read.
            get { return LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)this.LFSO.Entry, this.Connection); }
        }

        public override string EntryGUID
        {
            get { return this.LFSO.EntryGUID; }
        }

        public override int EntryID
        {
            get { return this.LFSO.EntryID; }
        }

        public override LFEntryType EntryType
        {
            // ParseEntryType converts the LFSO81 entry type into the library-neutral LFEntryType.
            get { return this.LFSO.EntryType.ParseEntryType(); }
        }

        public override string SourceEntryPath
        {
            get { return this.LFSO.SourceEntryPath; }
        }

        public override int SourceParentID
        {
            get { return this.LFSO.SourceParentID; }
        }

        public override long SequenceNumber
        {
            get { return this.LFSO.SequenceNumber; }
        }

        public override string SID
        {
            get { return this.LFSO.SID; }
        }

        public override LFActivityType Type
        {
            // Fixed to MoveEntry rather than read from the backing object.
            get { return LFActivityType.MoveEntry; }
        }

        public override string UserName
        {
            get { return this.LFSO.UserName; }
        }

        #endregion Properties
    }
}
