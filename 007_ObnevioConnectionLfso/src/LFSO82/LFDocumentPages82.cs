/*
 * Wraps an LFSO82Lib document page collection for the LFDocumentPages contract. Counts, lock
 * state, marking, moving and updating pass straight to the backing COM object, and each page
 * handed out is wrapped in a new LFPage82 that shares the connection.
 */
using System.Collections.Generic;
using LFSO82Lib;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFDocumentPages82 : LFDocumentPages
    {
        public LFDocumentPages82(LFSO82Lib.ILFDocumentPages pages, LFConnection conn) : base(pages, conn) { }

        private ILFDocumentPages LFSO { get { return (ILFDocumentPages)this.BackingObject; } }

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
        /// The target must be backed by an LFSO82Lib.LFDocumentPages object, or the cast throws;
        /// MoveMarkedPages has the same requirement.
        /// </summary>
        public override void CopyMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages)
        {
            LFSO.CopyMarkedPages(targetIndex, (LFSO82Lib.LFDocumentPages)targetDocumentPages.BackingObject);
        }

        public override LFPage GetPage(int index) { return new LFPage82(LFSO[index], this.Connection); }

        /// <summary>
        /// Wraps pages lazily as the caller enumerates, creating one new LFPage82 per COM page.
        /// </summary>
        public override IEnumerator<LFPage> GetEnumerator()
        {
            foreach (ILFPage page in LFSO)
            {
                yield return new LFPage82(page, Connection);
            }
        }

        public override void LockObject(LFLockType type)
        {
            // The lock type is converted to the LFSO82 enum with ToLFSO82 before the call.
            LFSO.LockObject(type.ToLFSO82());
        }

        public override void MarkPageByIndex(int index) { LFSO.MarkPageByIndex(index); }

        public override void MoveMarkedPages(int targetIndex, LFDocumentPages targetDocumentPages) { LFSO.MoveMarkedPages(targetIndex, (LFSO82Lib.LFDocumentPages)targetDocumentPages.BackingObject); }

        public override void UnlockObject() { LFSO.UnlockObject(); }

        public override void Update() { LFSO.Update(); }

        public override LFPage CreateNewPage(int index) { return new LFPage82(LFSO.CreateNewPage(index), this.Connection); }
    }
}
