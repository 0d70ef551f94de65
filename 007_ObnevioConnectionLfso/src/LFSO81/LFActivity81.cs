
/*
 * Presents an LFSO81 activity record through LFActivity, reading its sequence number, SID, type
 * and user name from the wrapped COM object. The constructor is private, so instances come only
 * from CreateActivity. That method inspects the activity's Type and returns a dedicated wrapper
 * for copy, create, delete, move, release and restore activities, and an LFActivity81 for every
 * other type. The Is* methods test which LFSO81 activity interface the backing object implements
 * rather than reading Type.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    using LFSO81 = LFSO81Lib;

    internal sealed class LFActivity81 : LFActivity
    {
        /// <summary>
        /// Private, so outside code must go through CreateActivity and receives the dedicated
        /// wrapper where one exists.
        /// </summary>
        private LFActivity81(LFSO81.ILFActivity activity, LFConnection conn) : base(activity, conn) { }

        private LFSO81.ILFActivity LFSO
        {
            get
            {
                return (LFSO81.ILFActivity)BackingObject;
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
                // Throws ArgumentException when ParseActivityType meets a type it does not map.
                return Enum81.ParseActivityType(LFSO.Type);
            }
        }

        public override string UserName
        {
            get
            {
                return LFSO.UserName;
            }
        }

        public override bool IsRestoreEntry()
        {
            // A runtime interface check on the COM object, independent of the Type property and of
            // which wrapper class CreateActivity chose.
            return BackingObject is LFSO81.ILFRestoreEntryActivity;
        }

        public override bool IsMoveEntry()
        {
            return BackingObject is LFSO81.ILFMoveEntryActivity;
        }

        public override bool IsDeleteEntry()
        {
            return BackingObject is LFSO81.ILFDeleteEntryActivity;
        }

        public override bool IsCreateEntry()
        {
            return BackingObject is LFSO81.ILFCreateEntryActivity;
        }

        public override bool IsCopyEntry()
        {
            return BackingObject is LFSO81.ILFCopyEntryActivity;
        }

        public override bool IsReleaseEntry()
        {
            return BackingObject is LFSO81.ILFReleaseEntryActivity;
        }

        internal static LFActivity CreateActivity(LFSO81.ILFActivity activity, LFConnection connection)
        {
            // Type is read once and compared in turn. For example, an activity whose Type is
            // ActivityTypeMoveEntry is cast to ILFMoveEntryActivity and wrapped in
            // LFMoveEntryActivity81. Any other type, ActivityTypeUnknown included, gets the
            // general LFActivity81 wrapper.
            LFSO81.Activity_Type x = activity.Type;
            if (x == LFSO81.Activity_Type.ActivityTypeCopyEntry)
            {
                // Each cast relies on the object that reports this Type also implementing the
                // matching interface; if it does not, InvalidCastException is thrown.
                return new LFCopyEntryActivity81((LFSO81.ILFCopyEntryActivity)activity, connection);
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeCreateEntry)
            {
                return new LFCreateEntryActivity81((LFSO81.ILFCreateEntryActivity)activity, connection);
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeDeleteEntry)
            {
                return new LFDeleteEntryActivity81((LFSO81.ILFDeleteEntryActivity)activity, connection);
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeMoveEntry)
            {
                return new LFMoveEntryActivity81((LFSO81.ILFMoveEntryActivity)activity, connection);
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeReleaseEntry)
            {
                return new LFReleaseEntryActivity81((LFSO81.ILFReleaseEntryActivity)activity, connection);
            }
            else if (x == LFSO81.Activity_Type.ActivityTypeRestoreEntry)
            {
                return new LFRestoreEntryActivity81((LFSO81.ILFRestoreEntryActivity)activity, connection);
            }
            else return new LFActivity81(activity, connection);
        }
    }
}
