/*
 * Exposes a point from the 8.2 library as X and Y, reading and writing the backing object's
 * lower-case x and y members on every access. Setting X or Y changes the backing point at once,
 * which LFStickyNote82.Position relies on when it copies coordinates.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFPoint82 : LFPoint
    {
        public LFPoint82(LFSO82Lib.ILFPoint point, LFConnection conn) : base(point, conn)
        {
        }

        private LFSO82Lib.ILFPoint LFSO
        {
            get
            {
                return (LFSO82Lib.ILFPoint)this.BackingObject;
            }
        }

        public override int X
        {
            get
            {
                return LFSO.x;
            }
            set
            {
                LFSO.x = value;
            }
        }

        public override int Y
        {
            get
            {
                return LFSO.y;
            }
            set
            {
                LFSO.y = value;
            }
        }
    }
}
