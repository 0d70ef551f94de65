/*
 * Walks a COM ILFCollection by 1-based index, converting each item with ConvertObject and casting
 * it to T. MoveNext rereads Count on every call, so items added or removed mid-walk move the point
 * where it stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal partial class LFCollectionEnumerator80<T> : IEnumerator<T>
    {
        ILFCollection collection;
        LFConnection connection;
        int currentIndex = 1; //collection index begins at 1 instead of 0
        T current;

        public LFCollectionEnumerator80(object collection, LFConnection connection)
        {
            // A null argument leaves the collection null, so MoveNext returns false at once.
            this.collection = (ILFCollection)collection;
            this.connection = connection;
            this.current = default(T);
        }

        #region IEnumerator<T> Members

        public T Current
        {
            get { return this.current; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Do nothing.
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get { return this.current; }
        }

        public bool MoveNext()
        {
            if (this.collection == null)
            {
                return false;
            }

            // Example: with Count 3, calls one to three yield items at indices 1, 2 and 3, the
            // fourth returns false, and Current keeps the third item.
            if (currentIndex <= this.collection.Count)
            {
               this.current = (T)ConvertObject(this.collection[currentIndex]);
               currentIndex++;
                return true;
            }

            return false;
        }

        public void Reset()
        {
            // Starts again at index 1 and clears Current.
            this.currentIndex = 1;
            this.current = default(T);
        }

        #endregion
    }
}
