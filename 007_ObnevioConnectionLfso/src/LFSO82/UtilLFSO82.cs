/*
 * Converts annotation and lock types between the library's LFAnnotationType and LFLockType enums
 * and the LFSO82Lib COM enums, in both directions for annotations. LFPage82 calls ToLFSO82 before
 * it adds, counts or fetches annotations and before it locks a page. It calls
 * Enum82.ParseAnnotationType on each annotation the server hands back, and the result decides
 * whether the annotation is wrapped as LFStickyNote82 or LFAnnotation82. Both annotation switches
 * pair the same fourteen types, but their fallbacks differ, so not every value survives a round
 * trip.
 */
using LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    #region Enumerations

    internal static class LFAnnotationTypeExtensions
    {
        /// <summary>
        /// Most names match one to one, but Bitmap maps to ANNO_IMAGE, Blackout to ANNO_BLACK_BOX
        /// and Textbox to ANNO_TEXT_BOX. Enum82.ParseAnnotationType undoes each of these pairs.
        /// </summary>
        internal static LFSO82Lib.Annotation_Type ToLFSO82(this LFAnnotationType annotationType)
        {
            switch (annotationType)
            {
                case LFAnnotationType.Attachment:
                    return Annotation_Type.ANNO_ATTACHMENT;
                case LFAnnotationType.Bitmap:
                    return Annotation_Type.ANNO_IMAGE;
                case LFAnnotationType.Callout:
                    return Annotation_Type.ANNO_CALLOUT;
                case LFAnnotationType.Freehand:
                    return Annotation_Type.ANNO_FREEHAND;
                case LFAnnotationType.Highlight:
                    return Annotation_Type.ANNO_HIGHLIGHT;
                case LFAnnotationType.Line:
                    return Annotation_Type.ANNO_LINE;
                case LFAnnotationType.Polygon:
                    return Annotation_Type.ANNO_POLYGON;
                case LFAnnotationType.Rectangle:
                    return Annotation_Type.ANNO_RECTANGLE;
                case LFAnnotationType.Blackout:
                    return Annotation_Type.ANNO_BLACK_BOX;
                case LFAnnotationType.StickyNote:
                    return Annotation_Type.ANNO_STICKY_NOTE;
                case LFAnnotationType.Stamp:
                    return Annotation_Type.ANNO_STAMP;
                case LFAnnotationType.Strikeout:
                    return Annotation_Type.ANNO_STRIKEOUT;
                case LFAnnotationType.Textbox:
                    return Annotation_Type.ANNO_TEXT_BOX;
                case LFAnnotationType.Underline:
                    return Annotation_Type.ANNO_UNDERLINE;

                // Any value not listed, including LFAnnotationType.Unknown, becomes
                // ANNO_HIGHLIGHT. Traced back through ParseAnnotationType, Unknown therefore comes
                // out as Highlight.
                default:
                    return Annotation_Type.ANNO_HIGHLIGHT;
            }
        }
    }

    internal static class LFLockTypeExtensions
    {
        /// <summary>
        /// Only two server lock kinds are reachable, because every LFLockType value ends up as
        /// either a consistent-read lock or a write-check lock.
        /// </summary>
        internal static LFSO82Lib.Server_Lock_Type ToLFSO82(this LFLockType lockType)
        {
            switch (lockType)
            {
                case LFLockType.ConsistentRead:
                    return Server_Lock_Type.LFSO_LOCK_CONSISTENTREAD;
                case LFLockType.WriteWithCheck:
                    return Server_Lock_Type.LFSO_LOCK_WRITECHECK;

                // Any other lock value falls back to a consistent read, so LFPage82.LockObject
                // asks for a write lock only when WriteWithCheck is passed.
                default:
                    return Server_Lock_Type.LFSO_LOCK_CONSISTENTREAD;
            }
        }
    }

    internal class Enum82
    {
        /// <summary>
        /// Reads the Type reported by a server annotation. ANNO_STICKY_NOTE is the one result that
        /// makes LFPage82 cast the object to ILFStickyNote.
        /// </summary>
        internal static LFAnnotationType ParseAnnotationType(Annotation_Type annotationType)
        {
            switch (annotationType)
            {
                case Annotation_Type.ANNO_ATTACHMENT:
                    return LFAnnotationType.Attachment;
                case Annotation_Type.ANNO_IMAGE:
                    return LFAnnotationType.Bitmap;
                case Annotation_Type.ANNO_CALLOUT:
                    return LFAnnotationType.Callout;
                case Annotation_Type.ANNO_FREEHAND:
                    return LFAnnotationType.Freehand;
                case Annotation_Type.ANNO_HIGHLIGHT:
                    return LFAnnotationType.Highlight;
                case Annotation_Type.ANNO_LINE:
                    return LFAnnotationType.Line;
                case Annotation_Type.ANNO_STICKY_NOTE:
                    return LFAnnotationType.StickyNote;
                case Annotation_Type.ANNO_POLYGON:
                    return LFAnnotationType.Polygon;
                case Annotation_Type.ANNO_RECTANGLE:
                    return LFAnnotationType.Rectangle;
                case Annotation_Type.ANNO_BLACK_BOX:
                    return LFAnnotationType.Blackout;
                case Annotation_Type.ANNO_STAMP:
                    return LFAnnotationType.Stamp;
                case Annotation_Type.ANNO_STRIKEOUT:
                    return LFAnnotationType.Strikeout;
                case Annotation_Type.ANNO_TEXT_BOX:
                    return LFAnnotationType.Textbox;
                case Annotation_Type.ANNO_UNDERLINE:
                    return LFAnnotationType.Underline;

                // Server types outside the fourteen listed pairs come back as Unknown, and
                // ConstructAnnotation then wraps them as a plain LFAnnotation82.
                default:
                    return LFAnnotationType.Unknown;
            }
        }
    }
    #endregion
}
