/*
 * Adapts a repository PageInfo, held as the base class's backing object, to the LFPage API used by
 * the rest of the connection. Size, number and ID properties read straight from the PageInfo,
 * while Image and Text hand the same PageInfo to new image and text wrappers. Annotation calls go
 * through the PageInfo's annotation list. Every annotation returned to callers passes through
 * ConstructAnnotation, which picks the wrapper class from the parsed annotation type. Update is
 * the only method here that calls Save on the PageInfo.
 */
using System;


using System.Collections.Generic;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Data;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>Represents a single page of a Obnevio electronic document.</summary>
    /// <seealso cref="Obnevio.Connection.Lfso.LFPage" />
    internal class LFPageRA : LFPage
    {
        internal LFPageRA(PageInfo page, LFConnection connection)
            : base(page, connection)
        {

        }

        /// <summary>
        /// Each read builds a new LFImageRA over the same PageInfo, so two reads never return the
        /// same object.
        /// </summary>
        public override LFImage Image
        {
            get
            {
                return new LFImageRA(this.Info, this.Connection);
            }
        }

        /// <summary>
        /// As with Image, every read returns a new LFTextRA wrapper around this page's PageInfo.
        /// </summary>
        public override LFText Text
        {
            get
            {
                return new LFTextRA(Info, this.Connection);
            }
        }

        public override int ImageSize
        {
            get
            {
                return Info.ImageDataSize;
            }
        }

        /// <summary>
        /// Locking is not tracked here: the page always reports unlocked, and LockObject and
        /// UnlockObject return without doing anything.
        /// </summary>
        public override bool IsLocked
        {
            get { return false; }
        }

        public override string PageID
        {
            get
            {
                // The page ID is exposed as the string form of PageInfo.PageId.
                return Info.PageId.ToString();
            }
        }

        public override int PageNum
        {
            get
            {
                return Info.PageNumber;
            }
        }

        public override int TextSize
        {
            get
            {
                return Info.TextDataSize;
            }
        }

        /// <summary>
        /// Typed view of the backing object; the constructor passes a PageInfo to the base, so the
        /// cast holds as long as BackingObject is not replaced with another type.
        /// </summary>
        private PageInfo Info
        {
            get
            {
                return (PageInfo)this.BackingObject;
            }
        }

        public override int GetAnnotationCount(LFAnnotationType type)
        {
            // Counts only annotations whose type, as parsed by EnumRA, equals the requested one,
            // so a page with none of that type gives 0.
            List<AnnotationBase> annotations = new List<AnnotationBase>();
            foreach (var annotation in Info.GetAnnotations())
            {
                LFAnnotationType annotationType = EnumRA.ParseAnnotationType(annotation.AnnotationType);
                if (annotationType == type)
                {
                    annotations.Add(annotation);
                }
            }
            return annotations.Count;
        }

        public override LFAnnotation GetAnnotation(LFAnnotationType type, int index)
        {
            // Matches are kept in the order GetAnnotations returns them, so the index counts
            // positions among annotations of this type only.
            List<AnnotationBase> annotations = new List<AnnotationBase>();
            foreach (var annotation in Info.GetAnnotations())
            {
                LFAnnotationType annotationType = EnumRA.ParseAnnotationType(annotation.AnnotationType);
                if (annotationType == type)
                {
                    annotations.Add(annotation);
                }
            }
            // The index is 1-based: index 1 returns the first matching annotation, and 0 or a
            // value above the match count makes the list indexer throw
            // ArgumentOutOfRangeException.
            return this.ConstructAnnotation(annotations[index - 1]);
        }

        public override LFAnnotation AddAnnotation(LFAnnotationType type)
        {
            // Maps each supported type to a new annotation object; any type not listed, such as
            // Unknown, falls to default and returns null without touching the page.
            AnnotationBase annot = null;
            switch (type)
            {
                case LFAnnotationType.Highlight:
                    annot = new HighlightAnnotation();
                    break;
                case LFAnnotationType.Blackout:
                    annot = new RedactionAnnotation();
                    break;
                case LFAnnotationType.Strikeout:
                    annot = new StrikeoutAnnotation();
                    break;
                case LFAnnotationType.Underline:
                    annot = new UnderlineAnnotation();
                    break;
                case LFAnnotationType.StickyNote:
                    annot = new NoteAnnotation();
                    break;
                case LFAnnotationType.Attachment:
                    annot = new AttachmentAnnotation();
                    break;
                case LFAnnotationType.Textbox:
                    annot = new TextBoxAnnotation();
                    break;
                case LFAnnotationType.Bitmap:
                    annot = new BitmapAnnotation();
                    break;
                case LFAnnotationType.Line:
                    annot = new LineAnnotation();
                    break;
                case LFAnnotationType.Rectangle:
                    annot = new RectangleAnnotation();
                    break;
                // Vector and Polygon both create a PolylineAnnotation.
                case LFAnnotationType.Vector:
                    annot = new PolylineAnnotation();
                    break;
                case LFAnnotationType.Callout:
                    annot = new CalloutAnnotation();
                    break;
                case LFAnnotationType.Stamp:
                    annot = new StampAnnotation();
                    break;
                case LFAnnotationType.Freehand:
                    annot = new FreeHandAnnotation();
                    break;
                case LFAnnotationType.Polygon:
                    annot = new PolylineAnnotation();
                    break;
                default:
                    return null;
            }
            // The annotation is added to the PageInfo first and then wrapped through
            // ConstructAnnotation, the same path the lookup methods use.
            this.Info.AddAnnotation(annot);
            return this.ConstructAnnotation(annot);
        }

        public override LFAnnotation GetAnnotationByID(int id)
        {
            // Looks the annotation up by its repository ID rather than by its position among
            // annotations of one type.
            return this.ConstructAnnotation(Info.GetAnnotation(id));
        }

        public override bool HasAnnotations()
        {
            return true;
        }


        public override void LockObject(LFLockType type)
        {
            return;
        }

        public override void RemoveAnnotation(LFAnnotation annot)
        {
            // Deletes by the wrapper's ID on this page's PageInfo.
            Info.DeleteAnnotation(annot.ID);
        }

        public override void UnlockObject()
        {
            return;
        }

        public override void Update()
        {
            Info.Save();
        }
        /// <summary>
        /// Chooses the wrapper from the parsed annotation type: only StickyNote gets
        /// LFStickyNoteRA, and every other value, listed or not, gets the general LFAnnotationRA.
        /// </summary>
        private LFAnnotation ConstructAnnotation(AnnotationBase annotation)
        {
            LFAnnotationType type = EnumRA.ParseAnnotationType(annotation.AnnotationType);
            switch (type)
            {
                case LFAnnotationType.StickyNote:
                    // The cast expects an annotation parsed as StickyNote to be a NoteAnnotation,
                    // which is the class AddAnnotation creates for StickyNote.
                    return new LFStickyNoteRA((NoteAnnotation)annotation, this.Connection);
                case LFAnnotationType.Highlight:
                case LFAnnotationType.Blackout:
                case LFAnnotationType.Strikeout:
                case LFAnnotationType.Underline:
                case LFAnnotationType.Textbox:
                case LFAnnotationType.Attachment:
                case LFAnnotationType.Bitmap:
                case LFAnnotationType.Line:
                case LFAnnotationType.Rectangle:
                case LFAnnotationType.Vector:
                case LFAnnotationType.Callout:
                case LFAnnotationType.Stamp:
                case LFAnnotationType.Unknown:
                case LFAnnotationType.Freehand:
                case LFAnnotationType.Polygon:
                default:
                    return new LFAnnotationRA(annotation, this.Connection);
            }

        }

        #region NotImplemented

        public override void ImportFile(string file)
        {

        }

        public override LFWordLocations WordLocations
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
