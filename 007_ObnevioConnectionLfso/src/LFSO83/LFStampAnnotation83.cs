/*
 * Adds stamp-specific members to the 8.3 annotation wrapper, reading and writing the COM stamp
 * directly. Rotation is presented in degrees and converted to and from the library's four
 * Direction values. The rectangle is exposed through a fresh LFRectangle83 on each read.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    /// <summary>
    /// Stamp annotation wrapper; the rotation is changed between degrees and this version's directions.
    /// </summary>
    class LFStampAnnotation83 : LFAnnotation83, ILFStampAnnotation
    {
        /// <summary>
        /// The base constructor takes an ILFAnnotation, so the stamp is passed up cast to that
        /// interface, and LFSO below casts it back to the stamp interface.
        /// </summary>
        internal LFStampAnnotation83(LFSO83Lib.ILFStampAnnotation stamp, LFConnection connection)
            : base((LFSO83Lib.ILFAnnotation)stamp, connection)
        {
        }

        LFSO83Lib.ILFStampAnnotation LFSO
        {
            get
            {
                return (LFSO83Lib.ILFStampAnnotation)base.BackingObject;
            }
        }

        public LFRectangle Rectangle
        {
            get
            {
                return new LFRectangle83(this.LFSO.Rectangle, this.Connection);
            }
            set
            {
                // A null rectangle is ignored. Otherwise the four edges are copied one by one onto
                // a new wrapper of the stamp's current rectangle, rather than replacing the
                // rectangle object.
                if (value != null)
                {
                    LFRectangle r = this.Rectangle;
                    r.Left = value.Left;
                    r.Top = value.Top;
                    r.Bottom = value.Bottom;
                    r.Right = value.Right;
                }
            }
        }

        public void SetStamp(LFCommonStamp stamp)
        {
            // Only the stamp's ID is stored, so a null stamp throws NullReferenceException here.
            this.LFSO.StampID = stamp.ID;
        }

        public int StampID
        {
            get { return this.LFSO.StampID; }
        }

        public int Opacity
        {
            get { return this.LFSO.Opacity; }
            set { this.LFSO.Opacity = value; }
        }

        public int Rotation
        {
            get
            {
                // Right and any other direction read as 0; for example, Direction_Left reads as
                // 180.
                switch (this.LFSO.Direction)
                {
                    case LFSO83Lib.Direction.Direction_Down:
                        return 90;
                    case LFSO83Lib.Direction.Direction_Left:
                        return 180;
                    case LFSO83Lib.Direction.Direction_Up:
                        return 270;
                    default:
                        return 0;
                }
            }
            set
            {
                // Only exact values of 0, 90, 180 and 270 change anything; 45, -90 or 360 leave
                // the previous direction in place.
                switch (value)
                {
                    case 0:
                        this.LFSO.Direction = LFSO83Lib.Direction.Direction_Right;
                        break;
                    case 90:
                        this.LFSO.Direction = LFSO83Lib.Direction.Direction_Down;
                        break;
                    case 180:
                        this.LFSO.Direction = LFSO83Lib.Direction.Direction_Left;
                        break;
                    case 270:
                        this.LFSO.Direction = LFSO83Lib.Direction.Direction_Up;
                        break;
                }
            }
        }

        public uint Color
        {
            get { return this.LFSO.Color; }
            set { this.LFSO.Color = value; }
        }

        public object Data
        {
            get { return this.LFSO.Data; }
        }
    }
}
