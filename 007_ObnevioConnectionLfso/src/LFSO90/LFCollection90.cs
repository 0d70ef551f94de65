/*
 * Presents LFSO90 collection objects as typed, enumerable common-layer collections. The backing
 * object may be either an ILFCollection or an ILFDocumentSignatureCollection, and both the
 * collection and its enumerator test for these two interfaces in that order. The enumerator walks
 * the library's 1-based indexer from 1 up to Count. It passes each raw item through ConvertObject,
 * from another part of this partial class, and casts the result to T. A backing object of any
 * other type reports a null Count and yields no items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFCollection90<T> : LFCollection<T>
    {
        internal LFCollection90(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        internal LFCollection90(object backingObject)
            : base(backingObject) { }

        public override int? Count
        {
            get
            {
                // Count is null rather than zero for an unsupported backing object, which keeps it
                // distinct from an empty collection.
                if (this.BackingObject is ILFCollection)
                    return ((ILFCollection)this.BackingObject).Count;

                if (this.BackingObject is ILFDocumentSignatureCollection)
                    return ((ILFDocumentSignatureCollection)this.BackingObject).Count;

                return null;
            }
        }

        public override IEnumerator<T> GetEnumerator()
        {
            // Each call creates a new enumerator starting at index 1, so separate enumerations
            // over the same backing object do not share position.
            return new LFCollectionEnumerator90<T>(this.BackingObject, this.Connection);
        }
    }

    internal partial class LFCollectionEnumerator90<T> : IEnumerator<T>
    {
        private object collection;
        private LFConnection connection;
        private T current;

        public LFCollectionEnumerator90(object collection, LFConnection connection)
        {
            this.collection = collection;
            this.connection = connection;
            this.current = default(T);
        }

        /// <summary>
        /// The provided index is 1-based.
        /// </summary>
        private object this[int currentIndex]
        {
            get
            {
                if (this.collection is ILFCollection)
                    return ((ILFCollection)this.collection)[currentIndex];

                if (this.collection is ILFDocumentSignatureCollection)
                    return ((ILFDocumentSignatureCollection)this.collection)[currentIndex];

                return null;
            }
        }

        /// <summary>
        /// Count is read again on every MoveNext, so it follows the library collection's current
        /// size. An unsupported type gives 0, which ends enumeration at once.
        /// </summary>
        private int Count
        {
            get
            {
                if (this.collection is ILFCollection)
                    return ((ILFCollection)this.collection).Count;
                if (this.collection is ILFDocumentSignatureCollection)
                    return ((ILFDocumentSignatureCollection)this.collection).Count;
                return 0;
            }
        }

        #region IEnumerator<T> Members

        public T Current { get { return this.current; } }

        #endregion

        #region IDisposable Members

        public void Dispose() { }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current { get { return this.current; } }

        /// <summary>
        /// Starts at 1 to match the library's 1-based indexing, and Reset puts it back to 1.
        /// </summary>
        private int currentIndex = 1;
        public bool MoveNext()
        {
            // With Count 3, the first three calls read indexes 1, 2 and 3 and return true, and the
            // fourth returns false. The post-increment reads the index before advancing it.
            if (currentIndex <= this.Count)
            {
                this.current = (T)this.ConvertObject(this[currentIndex++]);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Reset()
        {
            this.currentIndex = 1;
            this.current = default(T);
        }

        #endregion
    }
}
