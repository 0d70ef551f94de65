/*
 * Declares the page operations that every connection-specific page wrapper must implement. These
 * cover sizes, image, text and word locations, locking, Update, importing a file, and reading,
 * adding and removing annotations by type, index or ID.
 */
namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// A page of a document: its image, text, word locations and annotations.
    /// </summary>
    public abstract class LFPage : LFObject
    {
        /// <summary>
        /// Protected, so only derived wrappers construct pages; the backing object and connection
        /// go straight to LFObject.
        /// </summary>
        protected LFPage(object backingObject, LFConnection connection) : base(backingObject, connection) { }

        public abstract string PageID { get; }

        public abstract int PageNum { get; }

        public abstract bool IsLocked { get; }

        public abstract int ImageSize { get; }

        public abstract int TextSize { get; }

        public abstract LFImage Image { get; }

        public abstract LFText Text { get; }

        public abstract LFWordLocations WordLocations { get; }

        public abstract void LockObject(LFLockType type);

        public abstract void UnlockObject();

        public abstract void Update();

        public abstract void ImportFile(string file);

        public abstract bool HasAnnotations();

        public abstract int GetAnnotationCount(LFAnnotationType type);

        public abstract LFAnnotation GetAnnotation(LFAnnotationType type, int index);

        public abstract LFAnnotation GetAnnotationByID(int id);

        public abstract LFAnnotation AddAnnotation(LFAnnotationType type);

        public abstract void RemoveAnnotation(LFAnnotation annot);
    }
}
