/*
 * Describes, read-only, what changed in one entry between the versions numbered Version1 and
 * Version2. It reports counts of added, changed and deleted fields and annotations, counts of
 * changed image and text pages, and pages added and deleted. It also has flags such as
 * EdocChanged, AlternateEdocsChanged and TemplateChanged. Subclasses supply every value; this base
 * only passes the backing object and connection to LFObject.
 */
using Obnevio.Connection.Lfso;


namespace Obnevio.Connection.Lfso
{
    public abstract class LFDocumentDifferenceReport : LFObject
    {
        protected LFDocumentDifferenceReport(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        public abstract bool AlternateEdocsChanged { get; }
        public abstract int AnnotationAddedCount { get; }
        public abstract int AnnotationChangedCount { get; }
        public abstract int AnnotationDeletedCount { get; }
        public abstract bool EdocChanged { get; }
        public abstract int EntryId { get; }
        public abstract int FieldAddedCount { get; }
        public abstract int FieldChangedCount { get; }
        public abstract int FieldDeletedCount { get; }
        public abstract int ImagePageChangedCount { get; }
        public abstract int PagesAdded { get; }
        public abstract int PagesDeleted { get; }
        public abstract bool TemplateChanged { get; }
        public abstract int TextPageChangedCount { get; }
        public abstract int Version1 { get; }
        public abstract int Version2 { get; }
    }
}
