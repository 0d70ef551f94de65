/*
 * Wraps an 8.2 rectangle. Left, Top, Right and Bottom are read and written straight through to the
 * backing object. Height and Width are read-only and also come from the backing object rather than
 * being computed here from the edges. Changing an edge therefore alters Height or Width only as
 * far as the backing object itself reports new values.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFRectangle82 : LFRectangle
    {
        public LFRectangle82(LFSO82Lib.ILFRectangle rect, LFConnection conn) : base(rect, conn)
        {
        }

        private LFSO82Lib.ILFRectangle LFSO
        {
            get
            {
                return (LFSO82Lib.ILFRectangle)this.BackingObject;
            }
        }

        public override int Bottom
        {
            get
            {
                return LFSO.Bottom;
            }
            set
            {
                LFSO.Bottom = value;
            }
        }

        public override int Height
        {
            get
            {
                return LFSO.Height;
            }
        }

        public override int Left
        {
            get
            {
                return LFSO.Left;
            }
            set
            {
                LFSO.Left = value;
            }
        }

        public override int Right
        {
            get
            {
                return LFSO.Right;
            }
            set
            {
                LFSO.Right = value;
            }
        }

        public override int Top
        {
            get
            {
                return LFSO.Top;
            }
            set
            {
                LFSO.Top = value;
            }
        }

        public override int Width
        {
            get
            {
                return LFSO.Width;
            }
        }
    }
}
