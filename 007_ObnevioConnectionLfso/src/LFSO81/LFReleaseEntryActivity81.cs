/*
 * Presents a native LFSO81Lib release-entry audit activity as an LFReleaseEntryActivity. Most
 * values are read from the native object, and the entry and entry type are converted through
 * LFEntry81.CreateLFEntry and Enum81.ParseEntryType. Type and IsVersionControlled are fixed
 * constants rather than native reads.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFReleaseEntryActivity81 : LFReleaseEntryActivity
    {
        public LFReleaseEntryActivity81(LFSO81Lib.ILFReleaseEntryActivity release, LFConnection conn)
            : base(release, conn)
        { }

        private LFSO81Lib.ILFReleaseEntryActivity LFSO
        {
            get { return (LFSO81Lib.ILFReleaseEntryActivity)BackingObject; }
        }

        public override uint Activities
        {
            get { return LFSO.Activities; }
        }

        public override ILFEntry Entry
        {
            // The native Entry value is cast to ILFEntry and handed to the factory, so each read
            // builds a new wrapper.
            get { return LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)LFSO.Entry, this.Connection); }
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
            get { return Enum81.ParseEntryType(LFSO.EntryType); }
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
            get { return LFActivityType.ReleaseEntry; }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
        }

        /// <summary>
        /// Always reports false, whatever the native activity holds.
        /// </summary>
        public override bool IsVersionControlled
        {
            get { return false; }
        }

        /// <summary>
        /// Converts the shared activity enum with ToLFSO81 and asks the native object whether that
        /// activity flag is present.
        /// </summary>
        protected override bool HasActivityInternal(LFActivityType activity)
        {
            return LFSO.get_HasActivity(activity.ToLFSO81());
        }
    }
}
