/*
 * Presents an LFSO80Lib restore-entry activity as LFRestoreEntryActivity; every property except
 * Type reads the COM object on each access.
 */
using System;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFRestoreEntryActivity80 : LFRestoreEntryActivity
    {
        public LFRestoreEntryActivity80(ILFRestoreEntryActivity restore, LFConnection conn)
            : base(restore, conn)
        {
        }

        private ILFRestoreEntryActivity LFSO
        {
            get { return (ILFRestoreEntryActivity)BackingObject; }
        }

        public override ILFEntry Entry
        {
            // The COM entry is cast to the LFSO80Lib entry interface and wrapped by
            // LFEntry80.CreateLFEntry with this object's connection on each read.
            get { return LFEntry80.CreateLFEntry((LFSO80Lib.ILFEntry)LFSO.Entry, Connection); }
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
            // Converts the COM entry type through Enum80.ParseEntryType into the library's
            // LFEntryType.
            get { return Enum80.ParseEntryType(LFSO.EntryType); }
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
            // Fixed value; no COM call is made.
            get { return LFActivityType.RestoreEntry; }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
        }
    }
}
