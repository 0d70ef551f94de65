/*
 * Abstract wrapper for a page image: subclasses supply width and height, resolution throws
 * not-supported unless overridden, and emptiness is derived from the two dimensions.
 */
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// The image of a page. Libraries before 8.3 report no resolution.
    /// </summary>
    public abstract class LFImage : LFObject
    {
        protected LFImage(object backingObject, LFConnection connection) : base(backingObject, connection) { }

        public abstract int Height { get; }

        public abstract int Width { get; }

        public virtual int DPIX { get { throw WER.NewNotSupportedException(); } }

        public virtual int DPIY { get { throw WER.NewNotSupportedException(); } }

        /// <summary>
        /// A 0-by-1100 image counts as empty, since either zero dimension is enough.
        /// </summary>
        public virtual bool IsEmpty { get { return Width == 0 || Height == 0; } }
    }
}
