/*
 * Wraps an LFSO83Lib document-pages collection so callers work with LFDocumentPages and LFPage
 * objects, with each member forwarding to the wrapped object through the LFSO property. Pages
 * returned by GetPage, the enumerator and CreateNewPage are new LFPage83 wrappers on the same
 * connection, so two requests for one index give two distinct wrapper instances. MarkPageByIndex,
 * CopyMarkedPages and MoveMarkedPages pass straight through, so marking state lives in the wrapped
 * object and not in this class.
 */
using Obnevio.RepositoryAccess;
using System.Collections.Generic;
using System.Collections;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFDocumentPages83 : LFDocumentPages
    {
        #region ILFDocumentPages Members

        public LFDocumentPages83(LFSO83Lib.ILFDocumentPages pages, LFConnection conn)
            : base(pages, conn)
        {
        }
        private LFSO83Lib.ILFDocumentPages LFSO
        {
            get
            {
                return (LFSO83Lib.ILFDocumentPages)BackingObject;
            }
        }
        public override int Count
        {
            get { return LFSO.Count; }
        }

        public override int MarkedPageCount
        {
            get { return LFSO.MarkedPageCount; }
        }
        public override bool IsLocked
        {
            get { return LFSO.IsLocked; }
        }

        /// <summary>
        /// The target must also wrap an LFSO83Lib pages object, because its BackingObject is cast
        /// to LFSO83Lib.LFDocumentPages; a target from another implementation throws
        /// InvalidCastException here, and MoveMarkedPages has the same rule.
        /// </summary>
        public override void CopyMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
        {
            LFSO.CopyMarkedPages(targetIndex,
             (LFSO83Lib.LFDocumentPages)targetDocumentPages.BackingObject);
        }

        public override LFPage GetPage(int index)
        {
            return new LFPage83(LFSO[index], this.Connection);
        }

        /// <summary>
        /// Enumeration is lazy: each underlying page is wrapped only when the caller advances, and
        /// nothing is cached between enumerations.
        /// </summary>
        public override IEnumerator<LFPage> GetEnumerator()
        {
            foreach (LFSO83Lib.ILFPage page in LFSO)
                yield return new LFPage83(page, this.Connection);
        }

        /// <summary>
        /// The LFLockType is translated to the library's lock value by Enum83.ToLFSO83 before it is
        /// passed down.
        /// </summary>
        public override void LockObject(LFLockType type)
        {
            LFSO.LockObject(Enum83.ToLFSO83(type));
        }

        public override void MarkPageByIndex(int index)
        {
            LFSO.MarkPageByIndex(index);
        }

        public override void MoveMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
        {
            LFSO.MoveMarkedPages(targetIndex,
             (LFSO83Lib.LFDocumentPages)targetDocumentPages.BackingObject);
        }
        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public override void Update()
        {
            LFSO.Update();
        }

        public override LFPage CreateNewPage(int index)
        {
            return new LFPage83(LFSO.CreateNewPage(index), this.Connection);
        }
        #endregion
    }
}
