namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// A point of an annotation on a page, in page coordinates. Each library version wraps its own point object.
    /// </summary>
    public abstract class LFPoint : LFObject
    {
        protected LFPoint(object backingObject, LFConnection connection) : base(backingObject, connection) { }

        public abstract int X { get; set; }

        public abstract int Y { get; set; }
    }
}
