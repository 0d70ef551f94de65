/*
 * Converts the connection layer's LFLockType into the lock enum of each library version it
 * targets, and into the RepositoryAccess lock type, with one extension method per target. Each
 * method is a stateless switch. Any value not listed falls back to that target's None, so an
 * unrecognised lock quietly becomes no lock.
 */
namespace Obnevio.Connection.Lfso
{
    static class LFLockTypeExtensions
    {
        internal static LFSO80Lib.Lock_Type ToLFSO80(this LFLockType lockType)
        {
            switch (lockType)
            {
                case LFLockType.ConsistentRead:
                    return LFSO80Lib.Lock_Type.Lock_Type_ConsistentRead;
                case LFLockType.None:
                    return LFSO80Lib.Lock_Type.Lock_Type_None;
                // The 80 and 81 conversions map WriteWithCheck to plain Write, so the check part
                // of the request does not reach those targets.
                case LFLockType.Write:
                case LFLockType.WriteWithCheck:
                    return LFSO80Lib.Lock_Type.Lock_Type_Write;
                default:
                    return LFSO80Lib.Lock_Type.Lock_Type_None;
            }
        }

        internal static LFSO81Lib.Lock_Type ToLFSO81(this LFLockType lockType)
        {
            switch (lockType)
            {
                case LFLockType.ConsistentRead:
                    return LFSO81Lib.Lock_Type.Lock_Type_ConsistentRead;
                case LFLockType.None:
                    return LFSO81Lib.Lock_Type.Lock_Type_None;
                case LFLockType.Write:
                case LFLockType.WriteWithCheck:
                    return LFSO81Lib.Lock_Type.Lock_Type_Write;
                default:
                    return LFSO81Lib.Lock_Type.Lock_Type_None;
            }
        }

        internal static LFSO82Lib.Lock_Type ToLFSO82(this LFLockType lockType)
        {
            switch (lockType)
            {
                case LFLockType.ConsistentRead:
                    return LFSO82Lib.Lock_Type.Lock_Type_ConsistentRead;
                case LFLockType.None:
                    return LFSO82Lib.Lock_Type.Lock_Type_None;
                case LFLockType.Write:
                    return LFSO82Lib.Lock_Type.Lock_Type_Write;
                // Only the 82 conversion keeps WriteWithCheck as its own lock type.
                case LFLockType.WriteWithCheck:
                    return LFSO82Lib.Lock_Type.Lock_Type_WriteWithCheck;
                default:
                    return LFSO82Lib.Lock_Type.Lock_Type_None;
            }
        }

        internal static Obnevio.RepositoryAccess.LockType ToLFSORA(this LFLockType lockType)
        {
            switch (lockType)
            {
                case LFLockType.Write:
                case LFLockType.WriteWithCheck:
                    return Obnevio.RepositoryAccess.LockType.Write;
                // ConsistentRead has no case here and falls through to default, so this conversion
                // only ever yields Write or None.
                case LFLockType.None:
                default:
                    return Obnevio.RepositoryAccess.LockType.None;
            }
        }
    }
}
