/*
 * Wraps an 8.1 library document's page collection. Counts, lock state and page operations pass
 * through to the library object, and each page handed out is a new LFPage81 bound to the same
 * connection.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFDocumentPages81 : LFDocumentPages
    {
        public LFDocumentPages81(LFSO81Lib.ILFDocumentPages pages, LFConnection conn)
            : base(pages, conn)
        { }

        private LFSO81Lib.ILFDocumentPages LFSO =>
            (LFSO81Lib.ILFDocumentPages)this.BackingObject;

        public override int Count =>
            this.LFSO.Count;

        public override int MarkedPageCount =>
            this.LFSO.MarkedPageCount;

        public override bool IsLocked =>
            this.LFSO.IsLocked;

        public override void CopyMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
        {
            // The target must wrap an 8.1 page collection, since its BackingObject is cast to
            // LFSO81Lib.LFDocumentPages before the call; MoveMarkedPages has the same requirement.
            this.LFSO.CopyMarkedPages(targetIndex, (LFSO81Lib.LFDocumentPages)targetDocumentPages.BackingObject);
        }

        public override LFPage GetPage(int index)
        {
            // The index goes unchanged to the library's indexer, and a new wrapper is returned on
            // each call.
            return new LFPage81(this.LFSO[index], this.Connection);
        }

        /// <summary>
        /// As an iterator, this touches the library only once enumeration begins, and it builds a
        /// fresh LFPage81 for every page on each pass.
        /// </summary>
        public override IEnumerator<LFPage> GetEnumerator()
        {
            foreach (LFSO81Lib.ILFPage p in this.LFSO)
                yield return new LFPage81(p, this.Connection);
        }

        public override void LockObject(LFLockType type)
        {
            // ToLFSO81 maps the lock type to the library's own value before the call.
            this.LFSO.LockObject(type.ToLFSO81());
        }

        public override void MarkPageByIndex(int index)
        {
            this.LFSO.MarkPageByIndex(index);
        }

        public override void MoveMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
        {
            this.LFSO.MoveMarkedPages(targetIndex, (LFSO81Lib.LFDocumentPages)targetDocumentPages.BackingObject);
        }

        public override void UnlockObject()
        {
            this.LFSO.UnlockObject();
        }

        public override void Update()
        {
            this.LFSO.Update();
        }

        public override LFPage CreateNewPage(int index)
        {
            // The library creates the page at the given index, and the result is wrapped just like
            // GetPage's.
            return new LFPage81(this.LFSO.CreateNewPage(index), this.Connection);
        }
    }
}
