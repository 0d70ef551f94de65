/*
 * Presents a repository-access document difference report through the LFDocumentDifferenceReport
 * abstraction and hands the backing report and connection to the base constructor. Each overridden
 * property reads its value through Item on every access and returns it unchanged. The wrapper
 * keeps no values of its own and adds no logic.
 */
namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFDocumentDifferenceReportRA : LFDocumentDifferenceReport
    {
        public  LFDocumentDifferenceReportRA(Obnevio.RepositoryAccess.DocumentDifferenceReport backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        /// <summary>
        /// Gets the concrete report type back from the base BackingObject with an explicit cast. If
        /// BackingObject held another type, the cast would throw InvalidCastException, and each
        /// property below depends on this cast succeeding.
        /// </summary>
        private Obnevio.RepositoryAccess.DocumentDifferenceReport Item
        {
            get { return (Obnevio.RepositoryAccess.DocumentDifferenceReport)(BackingObject); } 
        }

        public override bool AlternateEdocsChanged
        {
            get { return Item.AlternateEdocsChanged; }
        }

        public override int AnnotationAddedCount
        {
            get { return Item.AnnotationAddedCount; }
        }

        public override int AnnotationChangedCount
        {
            get { return Item.AnnotationChangedCount; }
        }

        public override int AnnotationDeletedCount
        {
            get { return Item.AnnotationDeletedCount; }
        }

        public override bool EdocChanged
        {
            get { return Item.EdocChanged; }
        }

        public override int EntryId
        {
            get { return Item.EntryId; }
        }

        public override int FieldAddedCount
        {
            get { return Item.FieldAddedCount; }
        }

        public override int FieldChangedCount
        {
            get { return Item.FieldChangedCount; }
        }

        public override int FieldDeletedCount
        {
            get { return Item.FieldDeletedCount; }
        }

        public override int ImagePageChangedCount
        {
            get { return Item.ImagePageChangedCount; }
        }

        public override int PagesAdded
        {
            get { return Item.PagesAdded; }
        }

        public override int PagesDeleted
        {
            get { return Item.PagesDeleted; }
        }

        public override bool TemplateChanged
        {
            get { return Item.TemplateChanged; }
        }

        public override int TextPageChangedCount
        {
            get { return Item.TextPageChangedCount; }
        }

        /// <summary>
        /// Version1 and Version2 are passed through as the backing report stores them, and nothing
        /// here checks any ordering between them.
        /// </summary>
        public override int Version1
        {
            get { return Item.Version1; }
        }

        public override int Version2
        {
            get { return Item.Version2; }
        }
    }
}
