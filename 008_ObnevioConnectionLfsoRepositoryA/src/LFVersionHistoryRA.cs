/*
 * Presents a document's version history as a collection of LFDocumentVersion wrappers over the
 * VersionHistory held as the backing object. Count and the indexer read the history directly.
 * Enumeration is handed to an LFCollectionRA built over the same history.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFVersionHistoryRA : LFVersionHistory
    {
        public LFVersionHistoryRA(VersionHistory backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #region Properties

        private VersionHistory VersionHistory
        {
            get { return (VersionHistory)this.BackingObject; }
        }

        #endregion Properties

        #region LFVersionHistory

        public override int Count
        {
            get { return this.VersionHistory.Count; }
        }
        
        public override LFDocumentVersion this[int index]
        {
            // The index is passed through unchanged, and a new wrapper is created on each access.
            get { return new LFDocumentVersionRA(VersionHistory[index], this.Connection); }
        }

        public override IEnumerator<LFDocumentVersion> GetEnumerator()
        {
            // A new collection wrapper is built for every enumeration.
            LFCollectionRA<LFDocumentVersion, DocumentVersion> collection = new LFCollectionRA<LFDocumentVersion, DocumentVersion>(VersionHistory, this.Connection);
            return collection.GetEnumerator();
        }

        #endregion LFVersionHistory

    }
}
