/*
 * Wraps an 8.2 record of an entry being restored. It exposes the entry, its ID, GUID, path and
 * type, the acting user's name and SID, and the sequence number. Values are read from the backing
 * object each time: EntryType is converted by Enum82, and Entry is built by the
 * LFEntry82.CreateLFEntry factory. Type always reports RestoreEntry without consulting the backing
 * object.
 */
using System;
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFRestoreEntryActivity82 : LFRestoreEntryActivity
    {
        public LFRestoreEntryActivity82(LFSO82Lib.ILFRestoreEntryActivity restore, LFConnection conn) : base(restore, conn)
        {
        }

        private LFSO82Lib.ILFRestoreEntryActivity LFSO
        {
            get
            {
                return (LFSO82Lib.ILFRestoreEntryActivity)this.BackingObject;
            }
        }

        /// <summary>
        /// Each read calls the factory again with the current backing entry, and the factory
        /// chooses the wrapper type.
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

        public override string EntryPath
        {
            get
            {
                return LFSO.EntryPath;
            }
        }

        public override LFEntryType EntryType
        {
            get
            {
                return Enum82.ParseEntryType(LFSO.EntryType);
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
            get { return LFActivityType.RestoreEntry; }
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
