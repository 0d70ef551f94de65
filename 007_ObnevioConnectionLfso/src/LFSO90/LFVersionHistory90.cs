using System.Collections.Generic;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFVersionHistory90 : LFVersionHistory
    {
        internal LFVersionHistory90(LFSO90Lib.LFVersionHistory history, LFConnection connection)
            : base(history, connection)
        {
        }

        public override int Count
        {
            get
            {
                return ((ILFVersionHistory)this.History).Count;
            }
        }

        public override LFDocumentVersion this[int index]
        {
            get
            {
                // The public index is 0-based and the COM history is 1-based, so index 0 maps to
                // item 1.
                return new LFDocumentVersion90(((ILFVersionHistory)this.History)[index + 1], this.Connection);
            }
        }

        private LFSO90Lib.LFVersionHistory History
        {
            get { return (LFSO90Lib.LFVersionHistory)this.BackingObject; }
        }

        public override IEnumerator<LFDocumentVersion> GetEnumerator()
        {
            // Each step creates a new version wrapper through the indexer, and Count is read again
            // on each pass.
            for (int pos = 0; pos < this.Count; pos++)
            {
                yield return this[pos];
            }
        }
    }
}
