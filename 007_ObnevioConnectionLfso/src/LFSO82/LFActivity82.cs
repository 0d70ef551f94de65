/*
 * Adapts an LFSO82Lib activity record to LFActivity. The static Create factory is the way in: it
 * switches on the library's activity type and builds the matching specialised wrapper for copy,
 * create, delete, move, release, restore or document-signature activities. Any other type falls
 * back to a plain LFActivity82, whose constructor is private so it can only come from that
 * fallback. The Is* checks test which library interface the backing object implements, and Type is
 * mapped through Enum82.ParseActivityType.
 */
using LFSO = LFSO82Lib;
using System;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFActivity82 : LFActivity
    {
        private LFActivity82(LFSO.ILFActivity activity, LFConnection conn) : base(activity, conn)
        { }

        private LFSO.ILFActivity LFSO
        {
            get { return (LFSO.ILFActivity)BackingObject; }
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
            get { return Enum82.ParseActivityType(LFSO.Type); }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
        }

        /// <summary>
        /// These checks look at the runtime interface of the backing object, not at its Type value.
        /// A fallback LFActivity82 may therefore still answer true if the library object implements
        /// one of these interfaces.
        /// </summary>
        public override bool IsRestoreEntry()
        {
            return (this.BackingObject is LFSO.ILFRestoreEntryActivity);
        }

        public override bool IsMoveEntry()
        {
            return (this.BackingObject is LFSO.ILFMoveEntryActivity);
        }

        public override bool IsDeleteEntry()
        {
            return (this.BackingObject is LFSO.ILFDeleteEntryActivity);
        }

        public override bool IsCreateEntry()
        {
            return (this.BackingObject is LFSO.ILFCreateEntryActivity);
        }

        public override bool IsCopyEntry()
        {
            return (this.BackingObject is LFSO.ILFCopyEntryActivity);
        }

        public override bool IsReleaseEntry()
        {
            return (this.BackingObject is LFSO.ILFReleaseEntryActivity);
        }

        /// <summary>
        /// Each case casts the activity to the interface that matches its type, so an object whose
        /// Type does not match its interface throws InvalidCastException. For example,
        /// LFACT_COPY_ENTRY yields an LFCopyEntryActivity82, while an unlisted type yields a
        /// generic LFActivity82.
        /// </summary>
        internal static LFActivity Create(LFSO.ILFActivity activity, LFConnection connection)
        {
            switch (activity.Type)
            {
                case LFSO82Lib.Activity_Type.LFACT_COPY_ENTRY:
                    return new LFCopyEntryActivity82((LFSO.ILFCopyEntryActivity)activity, connection);
                case LFSO82Lib.Activity_Type.LFACT_CREATE_ENTRY:
                    return new LFCreateEntryActivity82((LFSO.ILFCreateEntryActivity)activity, connection);
                case LFSO82Lib.Activity_Type.LFACT_DELETE_ENTRY:
                    return new LFDeleteEntryActivity82((LFSO.ILFDeleteEntryActivity)activity, connection);
                case LFSO82Lib.Activity_Type.LFACT_MOVE_ENTRY:
                    return new LFMoveEntryActivity82((LFSO.ILFMoveEntryActivity)activity, connection);
                case LFSO82Lib.Activity_Type.LFACT_RELEASE_ENTRY:
                    return new LFReleaseEntryActivity82((LFSO.ILFReleaseEntryActivity)activity, connection);
                case LFSO82Lib.Activity_Type.LFACT_RESTORE_ENTRY:
                    return new LFRestoreEntryActivity82((LFSO.ILFRestoreEntryActivity)activity, connection);
                case LFSO82Lib.Activity_Type.LFACT_CREATE_DOCUMENT_SIGNATURE:
                    return new LFCreateDocumentSignatureActivity82((LFSO.ILFCreateDocumentSignatureActivity)activity, connection);
                default:
                    return new LFActivity82(activity, connection);
            }
        }
    }
}
