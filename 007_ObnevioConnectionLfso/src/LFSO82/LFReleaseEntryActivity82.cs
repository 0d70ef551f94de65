/*
 * Wraps an 8.2 record of an entry being released. Like the other activity wrappers, it reads the
 * entry details and the acting user from the backing object and fixes Type as ReleaseEntry. Entry
 * is built through LFEntry82.CreateLFEntry. The record also carries a bit field of sub-activities
 * in Activities. HasActivityInternal tests that field either with its own bit arithmetic or
 * through the backing get_HasActivity call.
 */
using System;
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFReleaseEntryActivity82 : LFReleaseEntryActivity
    {
        public LFReleaseEntryActivity82(LFSO82Lib.ILFReleaseEntryActivity release, LFConnection conn) : base(release, conn)
        {
        }

        private LFSO82Lib.ILFReleaseEntryActivity LFSO
        {
            get
            {
                return (LFSO82Lib.ILFReleaseEntryActivity)this.BackingObject;
            }
        }

        /// <summary>
        /// Returns the raw sub-activity bit field as the backing object gives it, without
        /// conversion.
        /// </summary>
        public override uint Activities
        {
            get
            {
                return LFSO.Activities;
            }
        }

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
            get { return LFActivityType.ReleaseEntry; }
        }

        public override string UserName
        {
            get
            {
                return LFSO.UserName;
            }
        }

        public override bool IsVersionControlled 
        { 
            get 
            { 
                //Not supported pre 9.2 Ref-7114
                return false; 
            } 
        }

        /// <summary>
        /// Maps the neutral activity to its 8.2 value first. A non-default activity that maps to
        /// the default 8.2 value is treated as unsupported and throws NotSupportedException.
        /// </summary>
        protected override bool HasActivityInternal(LFActivityType activity)
        {
            LFSO82Lib.Activity_Type type = LFActivityTypeExtensions.ToLFSO82(activity);

            if (type == default(LFSO82Lib.Activity_Type) 
                && (activity != default(LFActivityType)))
            {
                throw new System.NotSupportedException(string.Format("The ActivityType '{0} is not supported.", activity));
            }

            // For these three kinds the bit is tested here against Activities instead of asking
            // get_HasActivity, using bitValue = 1 << (type - 1). For an 8.2 value of 3 the mask is
            // 4, so Activities = 6 (binary 110) gives true and Activities = 3 (binary 011) gives
            // false.
            if (activity == LFActivityType.MoveAnnotation || activity == LFActivityType.CreateDocumentSignature
                || activity == LFActivityType.DeleteDocumentSignature)
            {
                int bitValue = 1 << (((int)type) - 1);
                // Activities is widened to Int64, and the int mask is promoted to match before the
                // comparison.
                return ((Int64)this.LFSO.Activities & bitValue) == bitValue;
            }
            else 
            {
                // A type still at the default value here returns false without calling the backing
                // object.
                return (type == default(LFSO82Lib.Activity_Type)) ? false : LFSO.get_HasActivity(type);
            }
        }
    }
}
