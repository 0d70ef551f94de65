/*
 * Exposes a COM collection as an LFCollection<T>. Each GetEnumerator call creates a fresh
 * LFCollectionEnumerator80 carrying this collection's connection.
 */
using System.Collections;
using System.Collections.Generic;
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFCollection80<T> : LFCollection<T>
    {
        internal LFCollection80(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        internal LFCollection80(object backingObject)
            : base(backingObject)
        {
        }

        public override int? Count
        {
            get
            {
                // Null means the backing object isn't an ILFCollection, so the size is unknown.
                if (BackingObject is ILFCollection)
                {
                    return ((ILFCollection)BackingObject).Count;
                }

                return null;
            }
        }

        public override IEnumerator<T> GetEnumerator()
        {
            return new LFCollectionEnumerator80<T>(this.BackingObject, this.Connection);
        }
    }
}
