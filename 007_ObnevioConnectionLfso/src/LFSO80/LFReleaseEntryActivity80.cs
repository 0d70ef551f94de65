/*
 * Presents an LFSO80Lib release-entry activity as LFReleaseEntryActivity, reading entry details
 * and user data from the COM object while Type and IsVersionControlled are constants.
 */
using System;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFReleaseEntryActivity80 : LFReleaseEntryActivity
    {
        public LFReleaseEntryActivity80(ILFReleaseEntryActivity release, LFConnection conn)
            : base(release, conn)
        {
        }

        private ILFReleaseEntryActivity LFSO
        {
            get { return (ILFReleaseEntryActivity)BackingObject; }
        }

        public override uint Activities
        {
            // Returned unchanged from the COM object, with no decoding here.
            get { return LFSO.Activities; }
        }

        public override ILFEntry Entry
        {
            // Built on every read through LFEntry80.CreateLFEntry from the COM entry, using this
            // wrapper's connection.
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
            get { return Enum80.ParseEntryType(LFSO.EntryType); }
        }

        protected override bool HasActivityInternal(LFActivityType activity)
        {
            // Converts the activity type to its LFSO80 form before asking the COM object through
            // its get_HasActivity accessor.
            return LFSO.get_HasActivity(LFActivityTypeExtensions.ToLFSO80(activity));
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
            // Constant, since the wrapped interface already fixes the kind; the COM object is not
            // queried.
            get { return LFActivityType.ReleaseEntry; }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
        }

        public override bool IsVersionControlled
        {
            // False for this activity whatever the entry is.
            get { return false; }
        }
    }
}
