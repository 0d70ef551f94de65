/*
 * Wraps a native LFSO81Lib page behind the shared LFPage abstraction, forwarding each member to
 * the COM interface and converting enums and child objects along the way. Child objects such as
 * image, text, word locations and annotations come back as new LFSO81 wrappers that share this
 * page's connection. Annotation calls convert the shared LFAnnotationType to the native
 * Annotation_Type with ToLFSO81. Every returned native annotation goes through
 * ConstructAnnotation, so the concrete wrapper type follows the annotation's reported type.
 */
using System;
using System.Windows.Forms;
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFPage81 : LFPage
    {
        public LFPage81(LFSO81Lib.ILFPage page, LFConnection conn)
            : base(page, conn)
        { }

        internal LFSO81Lib.ILFPage LFSO
        {
            // Casts the stored backing object on every read; the constructor receives an ILFPage,
            // so the cast holds for objects built here.
            get { return (LFSO81Lib.ILFPage)BackingObject; }
        }

        public override LFImage Image
        {
            // Each read builds a new wrapper, so two reads give two distinct LFImage instances.
            get { return new LFImage81(LFSO.Image, this.Connection); }
        }

        public override LFText Text
        {
            get { return new LFText81(LFSO.Text, this.Connection); }
        }

        public override int ImageSize
        {
            get { return LFSO.ImageSize; }
        }

        public override bool IsLocked
        {
            get { return LFSO.IsLocked; }
        }

        public override string PageID
        {
            get { return LFSO.PageID; }
        }

        public override int PageNum
        {
            get { return LFSO.PageNum; }
        }

        public override int TextSize
        {
            get { return LFSO.TextSize; }
        }

        public override LFAnnotation AddAnnotation(LFAnnotationType type)
        {
            LFSO81Lib.Annotation_Type nativetype = type.ToLFSO81();
            LFSO81Lib.ILFAnnotation nativeAnnotation = (LFSO81Lib.ILFAnnotation)LFSO.AddAnnotation(nativetype);

            return ConstructAnnotation(nativeAnnotation);
        }

        public override LFAnnotation GetAnnotationByID(int id)
        {
            LFSO81Lib.ILFAnnotation nativeAnnotation = (LFSO81Lib.ILFAnnotation)LFSO.GetAnnotationByID(id);

            return ConstructAnnotation(nativeAnnotation);
        }

        public override bool HasAnnotations()
        {
            return LFSO.HasAnnotations();
        }

        public override int GetAnnotationCount(LFAnnotationType type)
        {
            return LFSO.get_AnnotationCount(type.ToLFSO81());
        }

        public override LFAnnotation GetAnnotation(LFAnnotationType type, int index)
        {
            LFSO81Lib.Annotation_Type nativetype = type.ToLFSO81();
            return ConstructAnnotation((LFSO81Lib.ILFAnnotation)LFSO.get_Annotation(nativetype, index));
        }

        public override void LockObject(LFLockType type)
        {
            LFSO.LockObject(type.ToLFSO81());
        }

        public override void RemoveAnnotation(LFAnnotation annot)
        {
            // An annotation whose backing object is not an LFSO81Lib annotation, including one
            // with a null backing object, is skipped without error and nothing is removed.
            LFSO81Lib.ILFAnnotation nativeAnnot = annot.BackingObject as LFSO81Lib.ILFAnnotation;
            if (nativeAnnot != null)
            {
                LFSO.RemoveAnnotation(nativeAnnot);
            }
        }

        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public override void Update()
        {
            LFSO.Update();
        }

        private LFAnnotation ConstructAnnotation(LFSO81Lib.ILFAnnotation annotation)
        {
            // Example: a native annotation whose Type parses to StickyNote becomes an
            // LFStickyNote81, which callers can use as ILFStickyNote; every other type becomes a
            // plain LFAnnotation81.
            LFAnnotationType type = Enum81.ParseAnnotationType(annotation.Type);
            switch (type)
            {
                case LFAnnotationType.StickyNote:
                    return new LFStickyNote81((LFSO81Lib.ILFStickyNote)annotation, this.Connection);

                default:
                    return new LFAnnotation81(annotation, this.Connection);
            }
        }

        public override void ImportFile(string file)
        {
            // The write stream is reached through two interface casts because the library returns
            // coclass types and the needed members sit on the ILF interfaces.
            LFSO81Lib.LFImage image = LFSO.Image;
            LFSO81Lib.LFImageWriteStream imageWriteStream = ((LFSO81Lib.ILFImage)image).WriteStream;
            ((LFSO81Lib.ILFImageWriteStream)imageWriteStream).Import(file);
        }

        public override LFWordLocations WordLocations
        {
            get { return new LFWordLocations81(LFSO.WordLocations, this.Connection); }
        }
    }
}
