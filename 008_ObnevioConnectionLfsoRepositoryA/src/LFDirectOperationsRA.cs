using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Operations that address repository objects by their ids, without loading the entry first.
    /// </summary>
    internal sealed class LFDirectOperationsRA : LFDirectOperations
    {
        internal LFDirectOperationsRA(LFConnection connection)
            : base(connection)
        {
        }

        public override void DeleteAnnotation(int entryId, int pageNumber, int annotationId)
        {
            DocumentInfo document = (DocumentInfo)Entry.GetEntryInfo(entryId, this.GetSession());
            document.GetPageInfo(pageNumber).DeleteAnnotation(annotationId);
        }
    }
}
