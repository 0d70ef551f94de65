/*
 * Declares the abstract volume shape (integer ID, name and unique-id string) that each derived
 * class must supply from its backing object.
 */
namespace Obnevio.Connection.Lfso
{
    public abstract class LFVolume:LFObject
    {
        protected LFVolume(object backingObject, Obnevio.Connection.Lfso.LFConnection connection) : base(backingObject, connection) { }
        public abstract int ID { get; }

        public abstract string Name { get; }

        public abstract string UniqueId { get; }
    }
}
