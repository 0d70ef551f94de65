/*
 * Adapts an LFSO82Lib word-locations object to the shared LFWordLocations base. It turns each
 * edge-based LFRectStruct into a System.Drawing.Rectangle and passes Count through unchanged.
 */
using System.Collections.Generic;
using LFSO82Lib;
using System.Drawing;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFWordLocations82 : LFWordLocations
    {
        public LFWordLocations82(ILFWordLocations wordLocations, LFConnection conn)
            : base(wordLocations, conn)
        {
        }
        private ILFWordLocations LFSO
        {
            get { return (ILFWordLocations)this.BackingObject; }
        }

        public override IEnumerable<Rectangle> Locations
        {
            get
            {
                // This is lazy, so AllLocations is read again on each enumeration.
                foreach (LFRectStruct loc in LFSO.AllLocations)
                {
                    // Rectangle takes a width and height, so they are edge differences: Left 10,
                    // Top 5, Right 50, Bottom 25 gives width 40, height 20.
                    Rectangle rect = new Rectangle(loc.Left, loc.Top, loc.Right - loc.Left, loc.Bottom - loc.Top);
                    yield return rect;
                }
            }
        }

        public override int Count
        {
            get { return LFSO.Count; }
        }
    }
}
