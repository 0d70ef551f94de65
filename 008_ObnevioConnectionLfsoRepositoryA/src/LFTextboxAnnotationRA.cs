/*
 * Wraps a repository text-box annotation so it can be used through ILFTextboxAnnotation, with
 * every property reading or writing the wrapped TextBoxAnnotation that the base class holds as
 * BackingObject. Most properties pass values straight through. BorderColor and BackColor convert
 * between the repository color type and a uint OLE color, using 0xFFFFFFFF to mean transparent.
 * Rotation maps the four text directions to angles of 0, 90, 180 and 270.
 */
using Obnevio.RepositoryAccess;
using System.Drawing;
using System;
using LfRACommonNameSpace = Obnevio.RepositoryAccess.Common;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    class LFTextboxAnnotationRA: LFAnnotationRA, ILFTextboxAnnotation
    {
        #region Constructors

        /// <summary>
        /// Only code in this assembly can build the wrapper; the annotation and connection go
        /// unchanged to LFAnnotationRA.
        /// </summary>
        internal LFTextboxAnnotationRA(TextBoxAnnotation annotation, LFConnection connection)
            : base(annotation, connection)
        {
        }
        #endregion

        #region ILFTextboxAnnotation Members
        /// <summary>
        /// The cast assumes BackingObject is still the TextBoxAnnotation given to the constructor.
        /// </summary>
        private TextBoxAnnotation TextBox
        {
            get
            {
                return (TextBoxAnnotation)BackingObject;
            }
        }
        
        public LFRectangle Rectangle
        {
            get
            {
                // Each read builds a new LFRectangleRA over the current coordinates, so two reads
                // give two separate wrapper objects.
                return new LFRectangleRA(TextBox.Coordinates, Connection);

            }
            set
            {
                // The value must be an LFObject whose BackingObject is an LfRectangle; anything
                // else throws InvalidCastException from the casts.
                TextBox.Coordinates = (LfRACommonNameSpace.LfRectangle)((LFObject)value).BackingObject;
            }
        }

        public String Text
        {
            get
            {
                return TextBox.Text;
            }
            set
            {
                TextBox.Text = value;
            }
        }

        public BorderStyle BorderStyle
        {
            get
            {
                return EnumRA.Parse(TextBox.BorderStyle);
            }
            set
            {
                TextBox.BorderStyle = EnumRA.Parse(value);                
            }
        }

        public uint BorderColor
        {
            get
            {
                // Transparent is checked first and reported as 0xFFFFFFFF, a value an ordinary OLE
                // color cannot hold because OLE colors keep no alpha.
                if (TextBox.BorderColor == LfRACommonNameSpace.LfColor.TRANSPARENT)
                {
                    return 0xFFFFFFFF;
                }

                Color color = Color.FromArgb(TextBox.BorderColor.ToArgb());
                // ToOle packs the color as 0x00BBGGRR, so opaque red with ARGB 0xFFFF0000 comes
                // back as 0x000000FF.
                return (uint)ColorTranslator.ToOle(color);
            }
            set
            {
                // 0xFFFFFFFF is read as transparent, so reading after this write also gives
                // 0xFFFFFFFF.
                if (value == 0xFFFFFFFF)
                {
                    TextBox.BorderColor = LfRACommonNameSpace.LfColor.TRANSPARENT;
                    return;
                }

                // The cast makes values above int.MaxValue negative before FromOle reads them. For
                // example, 0x000000FF becomes opaque red.
                Color color = ColorTranslator.FromOle((int)value);
                TextBox.BorderColor = LfRACommonNameSpace.LfColor.FromArgb(color.ToArgb());
            }
        }

        public uint BackColor
        {
            get
            {
                // Works like BorderColor, but on the fill color, with the same transparent value
                // of 0xFFFFFFFF.
                if (TextBox.FillColor == LfRACommonNameSpace.LfColor.TRANSPARENT)
                {
                    return 0xFFFFFFFF;
                }

                Color color = Color.FromArgb(TextBox.FillColor.ToArgb());
                return (uint)ColorTranslator.ToOle(color);
            }
            set
            {
                if (value == 0xFFFFFFFF)
                {
                    TextBox.FillColor = LfRACommonNameSpace.LfColor.TRANSPARENT;
                    return;
                }

                Color color = ColorTranslator.FromOle((int)value);
                TextBox.FillColor = LfRACommonNameSpace.LfColor.FromArgb(color.ToArgb());
}
        }

        public Int32 BorderThickness
        {
            get
            {
                return TextBox.BorderThickness;
            }
            set
            {
                TextBox.BorderThickness = value;
            }
        }

        public Int32 Opacity
        {
            get
            {
                return TextBox.Opacity;
            }
            set
            {
                TextBox.Opacity = value;
            }
        }

        public Int32 Rotation
        {
            get
            {
                // Any direction not listed here reads as 0, the same as left-to-right.
                switch (TextBox.Direction)
                {
                    case TextDirection.RA_TD_BOTTOM_TOP:
                        return 270;
                    case TextDirection.RA_TD_LEFT_RIGHT:
                        return 0;
                    case TextDirection.RA_TD_RIGHT_LEFT:
                        return 180;
                    case TextDirection.RA_TD_TOP_BOTTOM:
                        return 90;
                    default:
                        return 0;
                }
            }
            set
            {
                // Only 90, 180 and 270 pick a rotated direction. Any other value, such as 45, -90
                // or 360, is stored as left-to-right, so reading Rotation afterwards returns 0.
                switch (value)
                {
                    case 90:
                        TextBox.Direction = TextDirection.RA_TD_TOP_BOTTOM;
                        break;
                    case 180:
                        TextBox.Direction = TextDirection.RA_TD_RIGHT_LEFT;
                        break;
                    case 270:
                        TextBox.Direction = TextDirection.RA_TD_BOTTOM_TOP;
                        break;
                    case 0:
                    default:
                        TextBox.Direction = TextDirection.RA_TD_LEFT_RIGHT;
                        break;
                }
            }
        }

        public Int32 TextSize
        {
            get
            {
                return TextBox.TextSize;
            }
            set
            {
                TextBox.TextSize = value;
            }
        }
        #endregion
    }
}
