/*
 * Exposes a 90-library textbox annotation through ILFTextboxAnnotation, on top of LFAnnotation90.
 * Colours, text and text size pass straight through. Border style and rotation are translated
 * between the connection's values and the library's enums, and thickness and opacity are narrowed
 * to short. Rectangle edits are copied onto the wrapper of the current rectangle rather than
 * replacing it.
 */
using Obnevio.Connection.Properties;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO90
{
    class LFTextboxAnnotation90 : LFAnnotation90, ILFTextboxAnnotation
    {
        internal LFTextboxAnnotation90(LFSO90Lib.ILFTextboxAnnotation textbox, LFConnection connection)
            : base((LFSO90Lib.ILFAnnotation)textbox, connection)
        {
        }

        /// <summary>
        /// Casts the base backing object to the textbox interface on each access; this holds
        /// because the constructor was given a textbox.
        /// </summary>
        LFSO90Lib.ILFTextboxAnnotation LFSO
        {
            get
            {
                return (LFSO90Lib.ILFTextboxAnnotation)base.BackingObject;
            }
        }

        public BorderStyle BorderStyle
        {
            get
            {
                // Library dash styles map to the connection's dotted names: Dash reads as LineDot,
                // DashDot as LineDotDot and DashSpace as LineSpace. Solid and any unlisted style
                // read as Line.
                switch (this.LFSO.LineStyle)
                {
                    case LFSO90Lib.Line_Style.Line_Style_Dash:
                        return BorderStyle.LineDot;
                    case LFSO90Lib.Line_Style.Line_Style_DashDot:
                        return BorderStyle.LineDotDot;
                    case LFSO90Lib.Line_Style.Line_Style_DashSpace:
                        return BorderStyle.LineSpace;
                    case LFSO90Lib.Line_Style.Line_Style_Dot:
                        return BorderStyle.Dot;
                    case LFSO90Lib.Line_Style.Line_Style_Solid:
                    default:
                        return BorderStyle.Line;
                }
            }
            set
            {
                // This is the inverse of the getter, so the five named styles round-trip. Any
                // other value is written as Solid.
                switch (value)
                {
                    case BorderStyle.Dot:
                        this.LFSO.LineStyle = LFSO90Lib.Line_Style.Line_Style_Dot;
                        break;
                    case BorderStyle.LineSpace:
                        this.LFSO.LineStyle = LFSO90Lib.Line_Style.Line_Style_DashSpace;
                        break;
                    case BorderStyle.LineDotDot:
                        this.LFSO.LineStyle = LFSO90Lib.Line_Style.Line_Style_DashDot;
                        break;
                    case BorderStyle.LineDot:
                        this.LFSO.LineStyle = LFSO90Lib.Line_Style.Line_Style_Dash;
                        break;
                    case BorderStyle.Line:
                    default:
                        this.LFSO.LineStyle = LFSO90Lib.Line_Style.Line_Style_Solid;
                        break;
                }
            }
        }

        public uint BorderColor
        {
            get
            {
                return this.LFSO.LineColor;
            }
            set
            {
                this.LFSO.LineColor = value;
            }
        }

        public uint BackColor
        {
            get
            {
                return this.LFSO.FillColor;
            }
            set
            {
                this.LFSO.FillColor = value;
            }
        }

        public int BorderThickness
        {
            get
            {
                return this.LFSO.Thickness;
            }
            set
            {
                // This is a narrowing cast. In an unchecked context a value outside the short
                // range wraps, so 40000 is stored as -25536.
                this.LFSO.Thickness = (short)value;
            }
        }

        public int Opacity
        {
            get
            {
                return this.LFSO.Opacity;
            }
            set
            {
                // Opacity is narrowed to short the same way as thickness, with the same wrap for
                // out-of-range values.
                this.LFSO.Opacity = (short)value;
            }
        }

        public int Rotation
        {
            get
            {
                // Directions become degrees counted in quarter turns from Right: Down is 90, Left
                // is 180 and Up is 270. An unknown direction reads as 0.
                switch (this.LFSO.Direction)
                {
                    case LFSO90Lib.Direction.Direction_Right:
                        return 0;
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
                // Only 0, 90, 180 and 270 change the direction. Any other value, such as 45 or
                // 360, is ignored and the previous direction stays.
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

        public int TextSize
        {
            get
            {
                return this.LFSO.TextSize;
            }
            set
            {
                this.LFSO.TextSize = value;
            }
        }

        public LFRectangle Rectangle
        {
            get
            {
                return new LFRectangle90(this.LFSO.Rectangle, this.Connection);
            }
            set
            {
                // A null rectangle is ignored. Otherwise all four edges are copied onto the
                // wrapper of the current rectangle, each as a separate property write.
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

        public string Text
        {
            get
            {
                return this.LFSO.Text;
            }
            set
            {
                this.LFSO.Text = value;
            }
        }
    }
}
