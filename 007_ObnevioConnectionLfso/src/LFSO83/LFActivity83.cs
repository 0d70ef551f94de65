/*
 * Wraps one audit activity record from LFSO83Lib. The static Create method is the way in: it reads
 * the activity's Type and builds the matching specialized wrapper, falling back to a plain
 * LFActivity83 for any other type. The Is… checks test which COM interface the backing object
 * implements rather than reading Type.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    internal class LFActivity83 : LFActivity
    {
        /// <summary>
        /// Private, so code outside this class gets plain activity wrappers only through the
        /// default branch of Create.
        /// </summary>
        private LFActivity83(LFSO83Lib.ILFActivity activity, LFConnection conn) : base(activity, conn) { }

        private LFSO83Lib.ILFActivity LFSO
        {
            get { return (LFSO83Lib.ILFActivity)BackingObject; }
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
            // Converted through Enum83 on every read; Create switches on the raw library value
            // instead.
            get { return Enum83.ParseActivityType(LFSO.Type); }
        }

        public override string UserName
        {
            get { return LFSO.UserName; }
        }

        public override bool IsRestoreEntry()
        {
            return BackingObject is LFSO83Lib.ILFRestoreEntryActivity;
        }

        public override bool IsMoveEntry()
        {
            return BackingObject is LFSO83Lib.ILFMoveEntryActivity;
        }

        public override bool IsDeleteEntry()
        {
            return BackingObject is LFSO83Lib.ILFDeleteEntryActivity;
        }

        public override bool IsCreateEntry()
        {
            return BackingObject is LFSO83Lib.ILFCreateEntryActivity;
        }

        public override bool IsCopyEntry()
        {
            return BackingObject is LFSO83Lib.ILFCopyEntryActivity;
        }

        public override bool IsReleaseEntry()
        {
            return BackingObject is LFSO83Lib.ILFReleaseEntryActivity;
        }

        internal static LFActivity Create(LFSO83Lib.ILFActivity activity, LFConnection connection)
        {
            // Each case casts to the interface for its type code before wrapping; an unlisted type
            // takes the default branch, so only the common activity members are available for it.
            switch (activity.Type)
            {
                case LFSO83Lib.Activity_Type.ACT_COPY_ENTRY: return new LFCopyEntryActivity83((LFSO83Lib.ILFCopyEntryActivity)activity, connection);
                case LFSO83Lib.Activity_Type.ACT_CREATE_ENTRY: return new LFCreateEntryActivity83((LFSO83Lib.ILFCreateEntryActivity)activity, connection);
                case LFSO83Lib.Activity_Type.ACT_DELETE_ENTRY: return new LFDeleteEntryActivity83((LFSO83Lib.ILFDeleteEntryActivity)activity, connection);
                case LFSO83Lib.Activity_Type.ACT_MOVE_ENTRY: return new LFMoveEntryActivity83((LFSO83Lib.ILFMoveEntryActivity)activity, connection);
                case LFSO83Lib.Activity_Type.ACT_RELEASE_ENTRY: return new LFReleaseEntryActivity83((LFSO83Lib.ILFReleaseEntryActivity)activity, connection);
                case LFSO83Lib.Activity_Type.ACT_RESTORE_ENTRY: return new LFRestoreEntryActivity83((LFSO83Lib.ILFRestoreEntryActivity)activity, connection);
                case LFSO83Lib.Activity_Type.ACT_CREATE_DOCUMENT_SIGNATURE: return new LFCreateDocumentSignatureActivity83((LFSO83Lib.ILFCreateDocumentSignatureActivity)activity, connection);
                default: return new LFActivity83(activity, connection);
            }
        }
    }
}
