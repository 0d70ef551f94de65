/*
 * Walks an LFSO82Lib COM collection from index 1 through Count inclusive, reading each item
 * through the private indexer and converting it with ConvertObject before casting to T. Count and
 * the indexer accept either ILFCollection or ILFDocumentSignatureCollection and treat any other
 * object as empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal partial class LFCollectionEnumerator82<T> : IEnumerator<T>, IDisposable
    {
        private object collection;
        private LFConnection connection;
        private T current;
        /// <summary>
        /// Index 1 is the first item read; with Count 3, MoveNext reads indexes 1, 2 and 3 and
        /// returns false on its fourth call.
        /// </summary>
        private int currentIndex = 1;

        public LFCollectionEnumerator82(object collection, LFConnection connection)
        {
            this.collection = collection;
            this.connection = connection;
            this.current = default(T);
        }

        public T Current
        {
            get
            {
                return this.current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.current;
            }
        }

        private int Count
        {
            get
            {
                if (this.collection is ILFCollection)
                {
                    return ((LFSO82Lib.ILFCollection)this.collection).Count;
                }
                else if (this.collection is LFSO82Lib.ILFDocumentSignatureCollection)
                {
                    return ((LFSO82Lib.ILFDocumentSignatureCollection)this.collection).Count;
                }
                // Zero for an unsupported object makes MoveNext stop at once, so MoveNext never
                // reaches the null returned by the indexer below.
                return 0;
            }
        }

        private object this[int currentIndex]
        {
            get
            {
                if (this.collection is ILFCollection)
                {
                    return ((LFSO82Lib.ILFCollection)this.collection)[currentIndex];
                }
                else if (this.collection is LFSO82Lib.ILFDocumentSignatureCollection)
                {
                    return ((LFSO82Lib.ILFDocumentSignatureCollection)this.collection)[currentIndex];
                }
                return null;
            }
        }

        public void Dispose()
        {
            // Nothing to dispose, but this method is required as part of the IDisposable interface.
        }

        public bool MoveNext()
        {
            // Count is read again on every call, so the bound follows the collection's size at
            // that moment.
            if (this.currentIndex <= this.Count)
            {
                // The cast to T throws InvalidCastException if ConvertObject returns something
                // that is not a T; current is then left unchanged and the index is not advanced.
                this.current = (T)this.ConvertObject(this[this.currentIndex]);
                this.currentIndex++;
                return true;
            }
            else
            {
                // current is not cleared here, so Current keeps the last item after enumeration
                // ends.
                return false;
            }
        }

        /// <summary>
        /// Restores the state set by the constructor and field initializer, so the next MoveNext
        /// reads index 1 again.
        /// </summary>
        public void Reset()
        {
            this.currentIndex = 1;
            this.current = default(T);
        }
    }
}
