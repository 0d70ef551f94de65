/*
 * Wraps LFSO90 activity records and picks the wrapper for each kind. Create reads the COM
 * activity's Type and builds a type-specific wrapper, casting the COM object to the matching
 * activity interface; types with no case get a plain LFActivity90. The Is* checks instead test
 * which COM interface the backing object implements, so they depend on the object's runtime type
 * rather than on Type.
 */
using System;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    using ILFActivity = LFSO90Lib.ILFActivity;

    internal class LFActivity90 : LFActivity
    {
        /// <summary>
        /// Private, so instances of this class itself come only from Create, which uses it for
        /// activity types without a dedicated wrapper.
        /// </summary>
        private LFActivity90(ILFActivity activity, LFConnection conn)
            : base(activity, conn)
        { }

        private ILFActivity LFSO
        {
            get { return (ILFActivity)BackingObject; }
        }

        #region ILFActivity Members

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
                return Enum90.ParseActivityType(LFSO.Type);
            }
        }

        public override string UserName
        {
            get
            {
                return LFSO.UserName;
            }
        }


        #endregion


        /// <summary>
        /// Each of these checks is a runtime interface test on BackingObject; for example a
        /// default-case activity whose COM object still implements ILFMoveEntryActivity would
        /// report IsMoveEntry as true.
        /// </summary>
        public override bool IsRestoreEntry()
        {
            return BackingObject is ILFRestoreEntryActivity;
        }

        public override bool IsMoveEntry()
        {
            return BackingObject is ILFMoveEntryActivity;
        }

        public override bool IsDeleteEntry()
        {
            return BackingObject is ILFDeleteEntryActivity;
        }

        public override bool IsCreateEntry()
        {
            return BackingObject is ILFCreateEntryActivity;
        }

        public override bool IsCopyEntry()
        {
            return BackingObject is ILFCopyEntryActivity;
        }

        public override bool IsReleaseEntry()
        {
            return BackingObject is ILFReleaseEntryActivity;
        }


        internal static LFActivity Create(ILFActivity activity, LFConnection connection)
        {
            // The cast in each case assumes Type matches the COM interface; an ACT_COPY activity
            // whose object lacks ILFCopyEntryActivity throws InvalidCastException rather than
            // falling to the default.
            switch (activity.Type)
            {
                case Activity_Type.ACT_COPY:
                    return new LFCopyEntryActivity90((ILFCopyEntryActivity)activity, connection);

                case Activity_Type.ACT_CREATE:
                    return new LFCreateEntryActivity90((ILFCreateEntryActivity)activity, connection);

                case Activity_Type.ACT_DELETE:
                    return new LFDeleteEntryActivity90((ILFDeleteEntryActivity)activity, connection);

                case Activity_Type.ACT_MOVE:
                    return new LFMoveEntryActivity90((ILFMoveEntryActivity)activity, connection);

                case Activity_Type.ACT_RELEASE:
                    return new LFReleaseEntryActivity90((ILFReleaseEntryActivity)activity, connection);

                case Activity_Type.ACT_RESTORE:
                    return new LFRestoreEntryActivity90((ILFRestoreEntryActivity)activity, connection);

                case Activity_Type.ACT_CREATE_DOCUMENT_SIGNATURE:
                    return new LFCreateDocumentSignatureActivity90((ILFCreateDocumentSignatureActivity)activity, connection);

                case Activity_Type.ACT_VERSIONING:
                    return new LFVersioningActivity90((ILFVersioningActivity)activity, connection);

                // Any Type not listed above still gets a base wrapper exposing SequenceNumber,
                // SID, Type and UserName instead of an exception.
                default:
                    return new LFActivity90(activity, connection);
            }
        }
    }
}
