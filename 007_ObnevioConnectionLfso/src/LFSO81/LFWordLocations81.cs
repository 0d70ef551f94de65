using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Collections;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Obnevio repository word locations for LFSO81A SDK.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    internal sealed class LFWordLocations81 : LFWordLocations
    {
        #region Constructor
        /// <summary>
        /// Initialized a new instance of the <see cref="LFWordLocations81" /> class.
        /// </summary>
        /// <param name="wordLocations">The back SDK object for the current instantizing object.</param>
        /// <param name="conn">The LFConnection object that we are using.</param>
        public LFWordLocations81(LFSO81Lib.ILFWordLocations wordLocations, LFConnection conn)
            : base(wordLocations, conn)
        { }
        #endregion

        #region Private Properties
        /// <summary>
        /// Cast on each access to the 8.1 word locations interface; a wrong backing object fails
        /// here.
        /// </summary>
        private LFSO81Lib.ILFWordLocations LFSO
        {
            get
            {
                return (LFSO81Lib.ILFWordLocations)BackingObject;
            }
        }
        #endregion

        #region Public Properties
        /// <inheritdoc/>
        public override IEnumerable<Rectangle> Locations
        {
            get
            {
                // The SDK gives edge coordinates; width and height come from the differences.
                // Example: Left 10, Top 20, Right 110, Bottom 50 gives a rectangle at (10, 20) of
                // size 100 by 30.
                foreach (LFSO81Lib.LFRectStruct rec in this.LFSO.AllLocations)
                {
                    // If Right is less than Left or Bottom less than Top, the size comes out
                    // negative; no check is made.
                    yield return new Rectangle(rec.Left, rec.Top, rec.Right - rec.Left, rec.Bottom - rec.Top);
                }
            }
        }

        /// <inheritdoc/>
        public override int Count
        {
            // Count is read from the SDK and is not derived from the enumerated Locations.
            get { return LFSO.Count; }
        }
        #endregion
    }
}
