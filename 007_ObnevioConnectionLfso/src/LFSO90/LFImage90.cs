/*
 * Reports an LFSO90Lib image's size, resolution and emptiness, reading each value from the backing
 * object on every access.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFImage90 : LFImage
    {
        public LFImage90(LFSO90Lib.ILFImage backingObject, LFConnection conn) :
            base(backingObject, conn)
        {
        }

        /// <summary>
        /// Casts BackingObject on every access, so an object of another type throws
        /// InvalidCastException.
        /// </summary>
        private LFSO90Lib.ILFImage LFSO
        {
            get { return (LFSO90Lib.ILFImage)BackingObject; }
        }

        public override int Height
        {
            get { return LFSO.Height; }
        }

        public override int Width
        {
            get { return LFSO.Width; }
        }

        /// <summary>
        /// DPIX and DPIY come from the backing XDotsPerInch and YDotsPerInch.
        /// </summary>
        public override int DPIX
        {
            get { return LFSO.XDotsPerInch; }
        }

        public override int DPIY
        {
            get { return LFSO.YDotsPerInch; }
        }

        public override bool IsEmpty
        {
            get { return LFSO.IsEmpty; }
        }
    }
}
