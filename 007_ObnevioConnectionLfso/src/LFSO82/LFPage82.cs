using System;
using System.Linq;
using LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    using ILFAnnotation = LFSO82Lib.ILFAnnotation;
    using ILFStickyNote = LFSO82Lib.ILFStickyNote;

    /// <summary>
    /// Wraps one page object of the COM interface; every member reads or acts on the live COM page
    /// held as the backing object, so values reflect that object's state until Update is called.
    /// </summary>
    internal sealed class LFPage82 : LFPage
    {
        public LFPage82(LFSO82Lib.ILFPage page, LFConnection conn)
            : base(page, conn)
        {
        }

        /// <summary>
        /// Casts the backing object on every access; the base class must have been given an
        /// ILFPage, or the cast throws InvalidCastException.
        /// </summary>
        internal LFSO82Lib.ILFPage LFSO
        {
            get { return (LFSO82Lib.ILFPage)this.BackingObject; }
        }

        /// <summary>
        /// Returns an <see cref="LFImage"/> representing the graphical contents of this page.
        /// </summary>
        public override LFImage Image
        {
            // A new wrapper is built on each read, so two reads give two distinct LFImage objects
            // over the page's image.
            get { return new LFImage82(this.LFSO.Image, this.Connection); }
        }

        /// <summary>
        /// Returns an <see cref="LFText"/> representing the text of this page.
        /// </summary>
        public override LFText Text
        {
            get { return new LFText82(this.LFSO.Text, this.Connection); }
        }

        /// <summary>
        /// The size of the backing file of this page's <see cref="Image"/>, in bytes.
        /// </summary>
        public override int ImageSize
        {
            get { return this.LFSO.ImageSize; }
        }

        /// <summary>
        /// True if the current page is locked; otherwise false.
        /// </summary>
        public override bool IsLocked
        {
            get { return this.LFSO.IsLocked; }
        }

        /// <summary>
        /// The globally-unique identifier of this page. Instances of the same page retrieved
        /// from different <see cref="LFConnection"/> objects may have different
        ///  <see cref="PageNum"/> and <see cref="PageID"/> values.
        /// </summary>
        public override string PageID
        {
            get { return this.LFSO.PageID; }
        }

        /// <summary>
        /// The position of this page in its parent document, starting with 1.
        /// </summary>
        public override int PageNum
        {
            get { return this.LFSO.PageNum; }
        }

        /// <summary>
        /// The size of the backing file of this page's <see cref="Text"/>, in bytes.
        /// </summary>
        public override int TextSize
        {
            get { return this.LFSO.TextSize; }
        }

        /// <summary>
        /// Creates a new annotation of the specified type in the page, and returns the
        /// newly-created annotation.
        /// </summary>
        /// <param name="type">The type of annotation to create.</param>
        /// <returns>The newly created <see cref="LFAnnotation"/> object.</returns>
        public override LFAnnotation AddAnnotation(LFAnnotationType type)
        {
            // Unmapped annotation types become Highlight in ToLFSO82, so an Unknown type creates a
            // highlight rather than failing.
            var annotType = type.ToLFSO82();
            // The COM call returns an untyped object; the cast assumes it always implements
            // ILFAnnotation.
            var annot = (ILFAnnotation)this.LFSO.AddAnnotation(annotType);
            return ConstructAnnotation(annot);
        }

        /// <summary>
        /// Returns an annotation with the specified ID from the page, which must already
        /// exist.
        /// </summary>
        /// <param name="id">The ID of the annotation to read.</param>
        /// <returns>An <see cref="LFAnnotation"/> object representing the annotation with
        /// the specified ID.</returns>
        public override LFAnnotation GetAnnotationByID(int id)
        {
            ILFAnnotation annot = (ILFAnnotation)this.LFSO.GetAnnotationByID(id);
            return ConstructAnnotation(annot);
        }

        /// <summary>
        /// Returns true if the page has annotations; otherwise returns false.
        /// </summary>
        /// <returns>Whether the page has annotations.</returns>
        public override bool HasAnnotations()
        {
            return LFSO.HasAnnotations();
        }

        /// <summary>
        /// Returns the number of annotations of the specified type in the page.
        /// </summary>
        /// <param name="type">The type of annotation to count.</param>
        /// <returns>The number of annotations of the specified type in the page.</returns>
        public override int GetAnnotationCount(LFAnnotationType type)
        {
            // The COM property takes the annotation type as an argument, so it is reached through
            // the generated get_ accessor.
            return this.LFSO.get_AnnotationCount(type.ToLFSO82());
        }

        /// <summary>
        /// Retrieves an annotation of the specified type from the page, using the given
        /// index number to specify which annotation if there are multiple annotations of
        /// the same type in the page.
        /// </summary>
        /// <param name="type">The type of annotation to retrieve.</param>
        /// <param name="index">The index of the annotation to retrieve; see the method
        /// summary for documentation on use of the index.</param>
        /// <returns>An annotation object from the page.</returns>
        public override LFAnnotation GetAnnotation(LFAnnotationType type, int index)
        {
            // The index selects among annotations of the given type only, not among all
            // annotations on the page.
            return ConstructAnnotation((ILFAnnotation)this.LFSO.get_Annotation(type.ToLFSO82(), index));
        }

        /// <summary>
        /// Locks the page for reading or writing.
        /// The type of lock specified dictates how the page can be accessed:<para/>
        /// <see cref="LFLockType.WriteWithCheck"/> provides exclusive write access and allows
        /// all other operations. Only one connection can write-lock a page at a time.
        /// </summary>
        /// <param name="type">The type of lock to place on the page.</param>
        public override void LockObject(LFLockType type)
        {
            // Lock types other than WriteWithCheck are mapped to a consistent-read lock.
            this.LFSO.LockObject(type.ToLFSO82());
        }

        /// <summary>
        /// Removes an annotation from the page.
        /// </summary>
        /// <param name="annot">The annotation to remove.</param>
        public override void RemoveAnnotation(LFAnnotation annot)
        {
            // An annotation whose backing object is not an ILFAnnotation, such as one from another
            // connection type, is ignored without error.
            ILFAnnotation lfAnnot = annot.BackingObject as ILFAnnotation;
            if (lfAnnot != null)
            {
                this.LFSO.RemoveAnnotation(lfAnnot);
            }
        }

        /// <summary>
        /// Unlocks the page on which this method is called.
        /// </summary>
        public override void UnlockObject()
        {
            this.LFSO.UnlockObject();
        }

        /// <summary>
        /// Updates the properties, including pages, of the object to the most recent
        /// information in the database. Any changes you have made to underlying data
        /// structures will be lost.
        /// </summary>
        public override void Update()
        {
            this.LFSO.Update();
        }

        /// <summary>
        /// Picks the wrapper class from the annotation's reported type; only sticky notes get a
        /// specialised wrapper, and every other type, including Unknown, gets the general one.
        /// </summary>
        private LFAnnotation ConstructAnnotation(ILFAnnotation annotation)
        {
            LFAnnotationType type = Enum82.ParseAnnotationType(annotation.Type);

            switch (type)
            {
                case LFAnnotationType.StickyNote:
                    // This cast relies on an annotation reporting the sticky-note type also
                    // implementing ILFStickyNote.
                    return new LFStickyNote82((ILFStickyNote)annotation, this.Connection);
                default:
                    return new LFAnnotation82(annotation, this.Connection);
            }
        }

        /// <summary>
        /// Writes the file into the page image through the image's write stream.
        /// </summary>
        public override void ImportFile(string file)
        {
            LFSO82Lib.LFImage img = this.LFSO.Image;
            LFSO82Lib.LFImageWriteStream stream = img.WriteStream;

            stream.Import(file);
        }

        public override LFWordLocations WordLocations
        {
            get { return new LFWordLocations82(this.LFSO.WordLocations, this.Connection); }
        }
    }
}
