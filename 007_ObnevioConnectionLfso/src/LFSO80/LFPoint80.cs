/*
 * Adapts an LFSO80Lib point to LFPoint; X and Y reads and writes go straight to the wrapped COM
 * object, with no cached copy.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFPoint80 : LFPoint
    {
        public LFPoint80(ILFPoint point, LFConnection conn)
            :base(point, conn)
        {
        }

        /// <summary>
        /// Casts the base BackingObject again on each access.
        /// </summary>
        private ILFPoint LFSO
        {
            get { return (ILFPoint)BackingObject; }
        }

        public override int X
        {
            get { return LFSO.x; }
            set	{ LFSO.x = value; }
        }

        public override int Y
        {
            get	{ return LFSO.y; }
            set	{ LFSO.y = value; }
        }
    }

}
