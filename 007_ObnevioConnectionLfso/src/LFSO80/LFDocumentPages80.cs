/*
 * Adapts a document's page collection from LFSO80Lib to the LFDocumentPages base. Counts and lock
 * state are read straight from the wrapped object, and marking, copying, moving, locking, creating
 * and saving are forwarded to it. Pages are handed out as LFPage80 wrappers built with this
 * instance's Connection. Every call reaches the library directly, and every page returned is a new
 * wrapper rather than a stored one.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFDocumentPages80 : LFDocumentPages
    {
        public LFDocumentPages80(LFSO80Lib.ILFDocumentPages pages, LFConnection conn) : base(pages, conn)
        {
        }

        private LFSO80Lib.ILFDocumentPages LFSO
        {
            get
            {
                return (LFSO80Lib.ILFDocumentPages)BackingObject;
            }
        }

        public override int Count
        {
            get
            {
                return LFSO.Count;
            }
        }

        public override int MarkedPageCount
        {
            get
            {
                return LFSO.MarkedPageCount;
            }
        }

        public override bool IsLocked
        {
            get
            {
                return LFSO.IsLocked;
            }
        }

        /// <summary>
        /// index goes unchanged to the library indexer, so its base and its handling of
        /// out-of-range values are the library's. Each call builds a new LFPage80.
        /// </summary>
        public override LFPage GetPage(int index)
        {
            return new LFPage80((LFSO80Lib.ILFPage)LFSO[index], Connection);
        }

        /// <summary>
        /// Because this is an iterator, the library collection is enumerated only once the caller
        /// starts iterating, and each pass wraps every page afresh.
        /// </summary>
        public override IEnumerator<LFPage> GetEnumerator()
        {
            foreach (LFSO80Lib.ILFPage page in LFSO)
            {
                yield return new LFPage80(page, Connection);
            }
        }

        #region ILfLockableObject Members

        /// <summary>
        /// The LFLockType is converted with ToLFSO80 before being forwarded.
        /// </summary>
        public override void LockObject(LFLockType type)
        {
            LFSO.LockObject(type.ToLFSO80());
        }

        public override void MarkPageByIndex(int index)
        {
            LFSO.MarkPageByIndex(index);
        }

        /// <summary>
        /// The target's BackingObject is cast to the LFSO80Lib.LFDocumentPages class, as in
        /// MoveMarkedPages. A target wrapping any other object therefore fails with
        /// InvalidCastException before the library is called.
        /// </summary>
        public override void CopyMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
        {
            LFSO.CopyMarkedPages(targetIndex, (LFSO80Lib.LFDocumentPages)targetDocumentPages.BackingObject);
        }

        public override void MoveMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
        {
            LFSO.MoveMarkedPages(targetIndex, (LFSO80Lib.LFDocumentPages)targetDocumentPages.BackingObject);
        }


        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }
        #endregion

        public override void Update()
        {
            LFSO.Update();
        }

        /// <summary>
        /// The new page object returned by the library is cast to ILFPage and wrapped in a fresh
        /// LFPage80.
        /// </summary>
        public override LFPage CreateNewPage(int index)
        {
            return new LFPage80((LFSO80Lib.ILFPage)LFSO.CreateNewPage(index), Connection);
        }
    }
}
