/*
 * Adapts a native LFSO81Lib rectangle to LFRectangle, passing every get and set straight through
 * to the native object.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFRectangle81 : LFRectangle
    {
        public LFRectangle81(LFSO81Lib.ILFRectangle rect, LFConnection conn)
            : base(rect, conn)
        { }

        /// <summary>
        /// Recasts the backing object on each access; it holds whatever the constructor received.
        /// </summary>
        private LFSO81Lib.ILFRectangle LFSO
        {
            get { return (LFSO81Lib.ILFRectangle)BackingObject; }
        }

        public override int Bottom
        {
            get { return LFSO.Bottom; }
            set { LFSO.Bottom = value; }
        }

        /// <summary>
        /// Height and Width have no setters here, so the rectangle is resized only by moving its
        /// Top, Bottom, Left or Right edges.
        /// </summary>
        public override int Height
        {
            get { return LFSO.Height; }
        }

        public override int Left
        {
            get { return LFSO.Left; }
            set { LFSO.Left = value; }
        }

        public override int Right
        {
            get { return LFSO.Right; }
            set { LFSO.Right = value; }
        }

        public override int Top
        {
            get { return LFSO.Top; }
            set { LFSO.Top = value; }
        }

        public override int Width
        {
            get { return LFSO.Width; }
        }
    }
}
