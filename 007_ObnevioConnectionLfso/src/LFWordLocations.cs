using System.Collections.Generic;
using System.Drawing;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// LFWordLocations object
    /// </summary>
    public abstract class LFWordLocations : LFObject
    {
        #region Members

        /// <summary>
        /// Get enumerable collection of word locations
        /// </summary>
        public abstract IEnumerable<Rectangle> Locations
        {
            // Plain System.Drawing rectangles, unlike the LFRectangle items of a linked
            // annotation.
            get;
        }

        /// <summary>
        /// Get locations count
        /// </summary>
        public abstract int Count
        {
            // Declared apart from Locations; this class does not itself derive it from that
            // sequence.
            get;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="backingObject">The interface being wrapped</param>
        /// <param name="conn">The LFConnection object that associates with this <see cref="LFObject"/></param>
        protected LFWordLocations(object backingObject, LFConnection conn)
            : base(backingObject, conn)
        {
        }

        #endregion
    }
}
