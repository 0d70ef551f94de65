/*
 * Shows a version 9.0 stamp annotation through ILFStampAnnotation, on top of LFAnnotation90, which
 * receives the same object viewed as ILFAnnotation. Most members pass straight through to the
 * library object. Rectangle hands out a new LFRectangle90 on every read. Rotation converts between
 * degrees and the library's Direction values in both directions.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// Stamp annotation wrapper; the rotation is changed between degrees and this version's directions.
    /// </summary>
    class LFStampAnnotation90 : LFAnnotation90, ILFStampAnnotation
    {
        /// <summary>
        /// The stamp is cast to ILFAnnotation for the base class, so both layers share one backing
        /// object.
        /// </summary>
        internal LFStampAnnotation90(LFSO90Lib.ILFStampAnnotation stamp, LFConnection connection)
            : base((LFSO90Lib.ILFAnnotation)stamp, connection)
        {
        }

        LFSO90Lib.ILFStampAnnotation LFSO
        {
            get
            {
                return (LFSO90Lib.ILFStampAnnotation)base.BackingObject;
            }
        }

        public LFRectangle Rectangle
        {
            get
            {
                // Each read builds a new wrapper over the rectangle that the library returns, so
                // two reads give two distinct LFRectangle90 instances.
                return new LFRectangle90(this.LFSO.Rectangle, this.Connection);
            }
            set
            {
                // Assigning null is ignored and leaves the rectangle as it was.
                if (value != null)
                {
                    // The setter copies the four edges onto the wrapper of the current rectangle
                    // instead of replacing the rectangle. LFRectangle has no settable Width or
                    // Height, so the edges are all it can pass on.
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
            // Only the stamp's ID is stored on the annotation. A null stamp throws
            // NullReferenceException.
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
                // Down gives 90, Left gives 180 and Up gives 270. Right, and any other value,
                // gives 0.
                switch (this.LFSO.Direction)
                {
                    case LFSO90Lib.Direction.Direction_Down:
                        return 90;
                    case LFSO90Lib.Direction.Direction_Left:
                        return 180;
                    case LFSO90Lib.Direction.Direction_Up:
                        return 270;
                    default:
                        return 0;
                }
            }
            set
            {
                // Only 0, 90, 180 and 270 are accepted. For example, setting 360 or -90 matches no
                // case, so Direction keeps its old value and the getter keeps returning the
                // previous angle.
                switch (value)
                {
                    case 0:
                        this.LFSO.Direction = LFSO90Lib.Direction.Direction_Right;
                        break;
                    case 90:
                        this.LFSO.Direction = LFSO90Lib.Direction.Direction_Down;
                        break;
                    case 180:
                        this.LFSO.Direction = LFSO90Lib.Direction.Direction_Left;
                        break;
                    case 270:
                        this.LFSO.Direction = LFSO90Lib.Direction.Direction_Up;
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
