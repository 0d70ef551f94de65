/*
 * Adapts the LFSO83Lib collection objects to the shared LFCollection<T> type. Two backing shapes
 * are recognized: the general ILFCollection and ILFDocumentSignatureCollection. Each call tests
 * which shape it holds and uses that shape's Count and indexer. Enumeration goes through
 * LFCollectionEnumerator83, which walks indexes 1 through Count and passes each raw item through
 * ConvertObject before casting it to T.
 */
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFCollection83<T> : LFCollection<T>
    {
        internal LFCollection83(object backingObject, LFConnection connection) : base(backingObject, connection) { }
        internal LFCollection83(object backingObject) : base(backingObject) { }

        public override int? Count 
        { 
            get 
            {
                if (this.BackingObject is LFSO83Lib.ILFCollection)
                {
                    return ((LFSO83Lib.ILFCollection)this.BackingObject).Count;
                }
                else if (this.BackingObject is LFSO83Lib.ILFDocumentSignatureCollection)
                {
                    return ((LFSO83Lib.ILFDocumentSignatureCollection)this.BackingObject).Count;
                }
                else
                {
                    // Null marks an unrecognized backing object, so callers can tell an unknown
                    // count apart from zero.
                    return null;
                }
            }
        }

        public override IEnumerator<T> GetEnumerator()
        {
            return new LFCollectionEnumerator83<T>(this.BackingObject, this.Connection);
        }
  
    }

    internal partial class LFCollectionEnumerator83<T> : IEnumerator<T>
    {
        private object collection;
        private LFConnection connection;
        private T current;
        /// <summary>
        /// 1-based cursor holding the next index to read, not the one last returned.
        /// </summary>
        private int currentIndex = 1;
        public LFCollectionEnumerator83(object collection, LFConnection connection)
        {
            this.collection = collection;
            this.connection = connection;
            this.current = default(T);
        }
        public T Current
        {
            // Holds default(T) before the first MoveNext and keeps the last item after MoveNext
            // returns false.
            get { return current; }
        }
        object System.Collections.IEnumerator.Current
        {
            get { return current; }
        }

        /// <summary>
        /// Reported as 0 for an unrecognized collection, so enumeration then yields nothing instead
        /// of failing.
        /// </summary>
        private int Count
        {
            get
            {
                if (this.collection is LFSO83Lib.ILFCollection)
                {
                    return ((LFSO83Lib.ILFCollection)this.collection).Count;
                }
                else if (this.collection is LFSO83Lib.ILFDocumentSignatureCollection)
                {
                    return ((LFSO83Lib.ILFDocumentSignatureCollection)this.collection).Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        private object this[int currentIndex]
        {
            get
            {
                if (this.collection is LFSO83Lib.ILFCollection)
                {
                    return ((LFSO83Lib.ILFCollection)this.collection)[currentIndex];
                }
                else if (this.collection is LFSO83Lib.ILFDocumentSignatureCollection)
                {
                    return ((LFSO83Lib.ILFDocumentSignatureCollection)this.collection)[currentIndex];
                }
                else
                {
                    return null;
                }
            }
        }
        public void Dispose() { }

        public bool MoveNext()
        {
            // Count is read again on every call. For a collection of 3, the calls return items 1,
            // 2 and 3, then false once currentIndex reaches 4.
            if (currentIndex <= this.Count)
            {
                this.current = (T)ConvertObject(this[currentIndex]);
                currentIndex++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            // Returns to the state right after construction: index 1 and a default Current.
            currentIndex = 1;
            this.current = default(T);
        }
    }
}
