/*
 * Wraps an 8.2 record of an entry being moved. It gives the source and destination paths and
 * parent IDs, the entry's ID, GUID and type, the acting user's name and SID, and the sequence
 * number. Most values are read from the backing object on each access. Entry goes through the
 * LFEntry82.CreateLFEntry factory and EntryType through Enum82. Type is fixed rather than read, so
 * it reports MoveEntry whatever the backing object holds.
 */
using System;
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFMoveEntryActivity82 : LFMoveEntryActivity
    {
        public LFMoveEntryActivity82(LFSO82Lib.ILFMoveEntryActivity move, LFConnection conn) : base(move, conn)
        {
        }

        private LFSO82Lib.ILFMoveEntryActivity LFSO
        {
            get
            {
                return (LFSO82Lib.ILFMoveEntryActivity)this.BackingObject;
            }
        }

        public override string DestEntryPath
        {
            get
            {
                return LFSO.DestEntryPath;
            }
        }

        public override int DestParentID
        {
            get
            {
                return LFSO.DestParentID;
            }
        }

        /// <summary>
        /// Built through the factory on each read instead of with a constructor, so CreateLFEntry
        /// chooses the wrapper class for the backing entry.
        /// </summary>
        public override ILFEntry Entry
        {
            get
            {
                return LFSO82.LFEntry82.CreateLFEntry(LFSO.Entry, this.Connection);
            }
        }

        public override string EntryGUID
        {
            get
            {
                return LFSO.EntryGUID;
            }
        }

        public override int EntryID
        {
            get
            {
                return LFSO.EntryID;
            }
        }

        public override LFEntryType EntryType
        {
            get
            {
                return Enum82.ParseEntryType(LFSO.EntryType);
            }
        }

        public override string SourceEntryPath
        {
            get
            {
                return LFSO.SourceEntryPath;
            }
        }

        public override int SourceParentID
        {
            get
            {
                return LFSO.SourceParentID;
            }
        }

        /// <summary>
        /// Kept as a long, matching the backing SequenceNumber without narrowing.
        /// </summary>
        public override long SequenceNumber
        {
            get
            {
                return LFSO.SequenceNumber;
            }
        }

        public override string SID
        {
            get
            {
                return LFSO.SID;
            }
        }

        public override LFActivityType Type
        {
            get { return LFActivityType.MoveEntry; }
        }

        public override string UserName
        {
            get
            {
                return LFSO.UserName;
            }
        }
    }
}
