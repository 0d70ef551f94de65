/*
 * Exposes a native LFSO81Lib point as an LFPoint; X and Y read and write the native lowercase x
 * and y fields directly, with no conversion or caching.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFPoint81 : LFPoint
    {
        public LFPoint81(LFSO81Lib.ILFPoint point, LFConnection conn)
            : base(point, conn)
        { }

        LFSO81Lib.ILFPoint LFSO
        {
            get { return (LFSO81Lib.ILFPoint)BackingObject; }
        }

        public override int X
        {
            get { return LFSO.x; }
            set { LFSO.x = value; }
        }

        public override int Y
        {
            get { return LFSO.y; }
            set { LFSO.y = value; }
        }
    }
}
