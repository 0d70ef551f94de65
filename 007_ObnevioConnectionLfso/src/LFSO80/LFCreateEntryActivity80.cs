/*
 * Adapts a version-specific create-entry activity object to the shared LFCreateEntryActivity
 * abstraction. The constructor passes the wrapped object to the base class, and the LFSO property
 * reads it back from BackingObject. Most properties forward straight to it; the entry and entry
 * type are converted through LFEntry80 and Enum80.
 */
using System;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFCreateEntryActivity80 : LFCreateEntryActivity
    {
        public LFCreateEntryActivity80(LFSO80Lib.ILFCreateEntryActivity create, LFConnection conn)
            : base(create, conn)
        {
        }

        private LFSO80Lib.ILFCreateEntryActivity LFSO
        {
            get
            {
                // The cast throws InvalidCastException if BackingObject does not implement this
                // interface.
                return (LFSO80Lib.ILFCreateEntryActivity)BackingObject;
            }
        }

        public override ILFEntry Entry
        {
            get
            {
                // The entry wrapper is requested on each read rather than stored, and it is tied
                // to this activity's Connection.
                return LFEntry80.CreateLFEntry((LFSO80Lib.ILFEntry)LFSO.Entry, this.Connection);
            }
        }

        public override bool? IsLocked
        {
            get
            {
                // Always null, so callers see the lock state as unknown here.
                return null;
            }
        }

        public override string EntryGUID
        {
            get
            {
                return LFSO.EntryGUID;
            }
        }

        public override int EntryId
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
                // Maps the native entry type value onto the shared LFEntryType enum.
                return Enum80.ParseEntryType(LFSO.EntryType);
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
                // A constant; the wrapped object is not consulted.
                return LFActivityType.CreateEntry;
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
