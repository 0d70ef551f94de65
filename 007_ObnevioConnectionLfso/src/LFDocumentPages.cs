/*
 * Declares the abstract page collection of a document, built on LFObject with its backing object
 * and connection. It counts pages and marked pages, gets or creates a page by index, marks pages
 * by index, and copies or moves marked pages into another page collection at a target index. It
 * also exposes locking, unlocking and updating.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFDocumentPages : LFObject, IEnumerable<LFPage>
    {
        public abstract int Count
        {
            get;
        }

        public abstract int MarkedPageCount
        {
            get;
        }

        public abstract bool IsLocked
        {
            get;
        }

        public abstract void CopyMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages);

        public abstract LFPage GetPage(int index);

        public abstract IEnumerator<LFPage> GetEnumerator();

        /// <summary>
        /// This explicit non-generic implementation forwards to the abstract generic enumerator, so
        /// both kinds of foreach see the same pages.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public abstract void LockObject(LFLockType type);

        public abstract void MarkPageByIndex(int index);

        public abstract void MoveMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages);

        public abstract void UnlockObject();

        public abstract void Update();

        public abstract LFPage CreateNewPage(int index);

        protected LFDocumentPages(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {}
    }
}
