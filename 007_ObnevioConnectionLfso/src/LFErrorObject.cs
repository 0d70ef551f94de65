namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An error that the repository reported for one object, such as a field value it refused.
    /// </summary>
    public abstract class LFErrorObject : LFObject
    {
        protected LFErrorObject(object backingObject, LFConnection connection) : base(backingObject, connection) { }

        public abstract int ErrorCode { get; }

        public abstract string ErrorString { get; }

        public abstract string ObjectName { get; }
    }
}
