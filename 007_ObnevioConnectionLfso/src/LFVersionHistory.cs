/*
 * Abstract, indexable sequence of LFDocumentVersion wrappers over a backing object, where
 * subclasses supply Count and the indexer.
 */
using System.Collections.Generic;
using System.Collections;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFVersionHistory : LFObject, IEnumerable<LFDocumentVersion>
    {
        protected LFVersionHistory(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        public abstract int Count { get; }
        public abstract LFDocumentVersion this[int index] { get; }
        public abstract IEnumerator<LFDocumentVersion> GetEnumerator();

        #region IEnumerable<LFDocumentVersion> Members

        /// <summary>
        /// The non-generic enumerator just forwards to the abstract generic one, so subclasses
        /// write enumeration once.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
