/*
 * Adapts an LFSO80Lib rectangle to LFRectangle, passing each edge read and write to the COM
 * object.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFRectangle80 : LFRectangle
    {
        public LFRectangle80(ILFRectangle rect, LFConnection conn)
            : base(rect, conn)
        {
        }

        private ILFRectangle LFSO
        {
            get { return (ILFRectangle)BackingObject; }
        }

        public override int Bottom
        {
            get { return LFSO.Bottom; }
            set { LFSO.Bottom = value; }
        }

        /// <summary>
        /// Read-only, because no setter is overridden; the value is read from the COM object rather
        /// than computed from Top and Bottom here.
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

        /// <summary>
        /// Like Height, read-only and taken from the COM object.
        /// </summary>
        public override int Width
        {
            get { return LFSO.Width; }
        }
    }
}
