/*
 * Presents an LFSO80Lib move-entry activity as an LFMoveEntryActivity. It reads the entry's ID,
 * GUID and type, the source and destination paths and parent IDs, and the user, SID and sequence
 * number from the wrapped object.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFMoveEntryActivity80 : LFMoveEntryActivity
    {
        public LFMoveEntryActivity80(LFSO80Lib.ILFMoveEntryActivity move, LFConnection conn) : base(move, conn)
        {
		}

		private LFSO80Lib.ILFMoveEntryActivity LFSO
		{
			get
			{
				return (LFSO80Lib.ILFMoveEntryActivity)BackingObject;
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
		public override ILFEntry Entry
		{
			get
			{
				// The entry wrapper is rebuilt on each read through LFEntry80.CreateLFEntry on
				// this connection.
				return LFEntry80.CreateLFEntry((LFSO80Lib.ILFEntry)LFSO.Entry, Connection);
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
				// The raw entry type is translated with Enum80.ParseEntryType.
				return Enum80.ParseEntryType(LFSO.EntryType);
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
			get
			{
				// Type returns the constant MoveEntry and does not consult the wrapped object.
				return LFActivityType.MoveEntry;
			}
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
