using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>Point represents a screen coordinate.</summary>
    internal class LFPointRA : LFPoint
    {

        /// <summary>Initializes a new instance of the LFPointRA class.</summary>
        /// <param name="connection">The connection.</param>
        internal LFPointRA(LFConnection connection)
            : base(new LfPoint(), connection)
        {

        }

        internal LFPointRA(LfPoint point, LFConnection connection)
            : base(point, connection)
        {

        }

        /// <summary>Gets or sets the x attribute of point.</summary>
        /// <value>The x attribute value.</value>
        public override int X
        {
            get
            {
                // Reads come straight from the current backing point, so they reflect the most
                // recent set of either coordinate.
                return this.Info.X;
            }
            set
            {
                // The backing point is replaced instead of changed in place, keeping the current
                // Y; for example, setting X to 5 on (2, 7) gives (5, 7).
                this.BackingObject = new LfPoint(value, this.Y);
            }
        }

        /// <summary>Gets or sets the y attribute of point.</summary>
        /// <value>The y attribute value.</value>
        public override int Y
        {
            get
            {
                return this.Info.Y;
            }
            set
            {
                // As with X, a new point is built from the current X and the new Y, so (2, 7) with
                // Y set to 9 becomes (2, 9).
                this.BackingObject = new LfPoint(this.X, value);
            }
        }

        private LfPoint Info
        {
            get
            {
                return (LfPoint)this.BackingObject;
            }
        }
    }
}
