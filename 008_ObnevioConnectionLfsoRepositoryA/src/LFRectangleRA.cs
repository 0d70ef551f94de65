/*
 * Exposes an annotation's rectangle over a value-type library rectangle that is held as the
 * backing object. Every edge setter copies the current value out, changes one edge and stores the
 * copy back. Changing a property of the value a getter returns would only touch a temporary copy.
 */
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// The rectangle of an annotation. The library's rectangle is a value, so each change stores a
    /// new one as the backing object.
    /// </summary>
    internal class LFRectangleRA : LFRectangle
    {
        internal LFRectangleRA(LfRectangle rectangle, LFConnection connection)
            : base(rectangle, connection)
        {
        }

        private LfRectangle Rectangle
        {
            // Unboxes the backing object, which must hold an LfRectangle or the cast throws.
            get { return (LfRectangle)BackingObject; }
            set { BackingObject = value; }
        }

        public override int Left
        {
            get { return Rectangle.Left; }
            // Only the one edge changes: setting Left to 5 on (0,0,10,10) stores (5,0,10,10),
            // because the other edges come from the stored copy.
            set { LfRectangle r = Rectangle; r.Left = value; Rectangle = r; }
        }

        public override int Top
        {
            get { return Rectangle.Top; }
            set { LfRectangle r = Rectangle; r.Top = value; Rectangle = r; }
        }

        public override int Right
        {
            get { return Rectangle.Right; }
            set { LfRectangle r = Rectangle; r.Right = value; Rectangle = r; }
        }

        public override int Bottom
        {
            get { return Rectangle.Bottom; }
            set { LfRectangle r = Rectangle; r.Bottom = value; Rectangle = r; }
        }

        public override int Width
        {
            get { return Rectangle.Width; }
        }

        public override int Height
        {
            get { return Rectangle.Height; }
        }
    }
}
