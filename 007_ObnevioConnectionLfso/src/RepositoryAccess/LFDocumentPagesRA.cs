/*
 * Presents a document's pages as LFDocumentPages, returning pages as LFPageRA wrappers and passing
 * lock, unlock and save calls to the DocumentInfo backing object. To copy or move pages, a caller
 * first marks page indexes with MarkPageByIndex, which collects them in a private PageSet.
 * CopyMarkedPages or MoveMarkedPages then hands that set to the document. The target pages object
 * must also be backed by a DocumentInfo.
 */
using Obnevio.RepositoryAccess;
using System;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFDocumentPagesRA : LFDocumentPages
    {
        /// <summary>
        /// Marks are cleared after each CopyMarkedPages and MoveMarkedPages call on the same
        /// instance.
        /// </summary>
        private PageSet markedPages = new PageSet();

        internal LFDocumentPagesRA(DocumentInfo document, LFConnection connection)
            : base(document, connection)
        {
        }

        public override Int32 Count
        {
            get { return Info.PageCount; }
        }

        public override Int32 MarkedPageCount
        {
            get { return markedPages.GetTotalPageCount(); }
        }

        public override Boolean IsLocked
        {
            get { return Info.IsLocked; }
        }

        private DocumentInfo Info
        {
            get { return (DocumentInfo)BackingObject; }
        }

        public override void CopyMarkedPages(Int32 targetIndex, LFDocumentPages targetDocumentPages)
        {
            // The target's backing object is cast to DocumentInfo, so a target backed by any other
            // type throws before anything is copied.
            Info.CopyPagesTo(markedPages, (DocumentInfo)targetDocumentPages.BackingObject, targetIndex);
            // The new set is created only after CopyPagesTo returns, so if the copy throws, the
            // marks are kept.
            markedPages = new PageSet();
        }

        public override LFPage GetPage(Int32 index)
        {
            return new LFPageRA(Info.GetPageInfo(index), Connection);
        }

        public override IEnumerator<LFPage> GetEnumerator()
        {
            // This is an iterator, so GetPageInfos runs only when enumeration starts, and it runs
            // again each time the pages are enumerated.
            foreach (PageInfo info in Info.GetPageInfos())
            {
                yield return new LFPageRA(info, Connection);
            }
        }

        public override void LockObject(LFLockType type)
        {
            Info.Lock(type.ToLFSORA());
        }

        public override void MarkPageByIndex(Int32 index)
        {
            markedPages.AddPage(index);
        }

        public override void MoveMarkedPages(Int32 targetIndex, LFDocumentPages targetDocumentPages)
        {
            Info.MovePagesTo(markedPages, (DocumentInfo)targetDocumentPages.BackingObject, targetIndex);
            // As with copying, the marks are replaced only after MovePagesTo returns.
            markedPages = new PageSet();
        }

        public override void UnlockObject()
        {
            Info.Unlock();
        }

        public override void Update()
        {
            // Update saves the document through its Save call.
            Info.Save();
        }

        public override LFPage CreateNewPage(Int32 index)
        {
            // Inserts a new page at index in the document and returns a wrapper for the inserted
            // page.
            return new LFPageRA(Info.InsertPage(index), Connection);
        }
    }
}
