/*
 * Abstract wrapper that binds a backing object to a connection through LFObject, declaring no
 * members of its own.
 */
namespace Obnevio.Connection.Lfso
{
    public abstract class LFSigningKeyPair : LFObject
    {
        protected LFSigningKeyPair(object backingObject, LFConnection connection)
            : base( backingObject, connection ) { }
    }
}
