/*
 * Adapts an LFSO82Lib COM collection object to the library's LFCollection<T>: the count is read
 * straight from the COM object, and enumeration is handed to LFCollectionEnumerator82, which
 * converts each item.
 */
using LFSO82Lib;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFCollection82<T> : LFCollection<T>
    {
        internal LFCollection82(object backingObject, LFConnection connection) : base(backingObject, connection)
        {
        }
        internal LFCollection82(object backingObject) : base(backingObject)
        {
        }
        /// <summary>
        /// Returns null rather than 0 when the backing object implements neither ILFCollection nor
        /// ILFDocumentSignatureCollection, so an unknown size stays distinct from an empty
        /// collection.
        /// </summary>
        public override int? Count
        {
            get
            {
                if (this.BackingObject is LFSO82Lib.ILFCollection)
                {
                    return ((LFSO82Lib.ILFCollection)this.BackingObject).Count;
                }
                else if (this.BackingObject is LFSO82Lib.ILFDocumentSignatureCollection)
                {
                    return ((LFSO82Lib.ILFDocumentSignatureCollection)this.BackingObject).Count;
                }
                return null;
            }
        }

        /// <summary>
        /// Each call builds a fresh enumerator starting at the first item, so separate foreach
        /// loops never share a position.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            return new LFCollectionEnumerator82<T>(this.BackingObject, this.Connection);
        }
    }
}
