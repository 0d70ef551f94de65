/*
 * Adapts an LFSO80Lib page to LFPage. It reads page properties, hands out image, text and
 * word-location wrappers, forwards locking and Update, and manages annotations. Every annotation
 * that leaves the page passes through ConstructAnnotation, which reads the annotation's type and
 * wraps sticky notes as LFStickyNote80 and every other type as LFAnnotation80. ImportFile writes a
 * file into the page image through that image's write stream.
 */
using System;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFPage80 : LFPage
    {
        public LFPage80( LFSO80Lib.ILFPage page, LFConnection conn ) : base( page, conn )
		{
		}
		/// <summary>
		/// This property is internal rather than private, so other classes in the assembly can
		/// reach the raw page object.
		/// </summary>
		internal LFSO80Lib.ILFPage LFSO
		{
			get
			{
				return (LFSO80Lib.ILFPage)BackingObject;
			}
		}
		public override LFImage Image
		{
			get
			{
				return new LFImage80((LFSO80Lib.ILFImage)LFSO.Image, Connection);
			}
		}
		public override LFText Text
		{
			get
			{
				return new LFText80((LFSO80Lib.ILFText)LFSO.Text, Connection);
			}
		}
		public override int ImageSize
		{
			get
			{
				return LFSO.ImageSize;
			}
		}
		public override bool IsLocked
		{
			get
			{
				return LFSO.IsLocked;
			}
		}
		public override string PageID
		{
			get
			{
				return LFSO.PageID;
			}
		}
		public override int PageNum
		{
			get
			{
				return LFSO.PageNum;
			}
		}
		public override int TextSize
		{
			get
			{
				return LFSO.TextSize;
			}
		}
		public override LFAnnotation AddAnnotation(LFAnnotationType type)
		{
			// The shared annotation type is converted with ToLFSO80 before the call, and the new
			// annotation is wrapped by ConstructAnnotation.
			LFSO80Lib.Annotation_Type t = type.ToLFSO80();
			LFSO80Lib.ILFAnnotation annot = (LFSO80Lib.ILFAnnotation)LFSO.AddAnnotation(t);
			return ConstructAnnotation(annot);
		}

		public override LFAnnotation GetAnnotationByID(int id)
		{
			LFSO80Lib.ILFAnnotation annot = (LFSO80Lib.ILFAnnotation)LFSO.GetAnnotationByID(id);
			return ConstructAnnotation(annot);
		}

		public override bool HasAnnotations()
		{
			return LFSO.HasAnnotations();
		}

		public override int GetAnnotationCount(LFAnnotationType type)
		{
			// The same ToLFSO80 conversion is applied here and in GetAnnotation, so a count and an
			// index refer to the same library type.
			return LFSO.get_AnnotationCount(type.ToLFSO80());
		}

		public override LFAnnotation GetAnnotation(LFAnnotationType type, int index)
		{
			return ConstructAnnotation((LFSO80Lib.ILFAnnotation)LFSO.get_Annotation(type.ToLFSO80(), index));
		}

		public override void LockObject(LFLockType type)
		{
			LFSO.LockObject(type.ToLFSO80());
		}

		public override void RemoveAnnotation(LFAnnotation annot)
		{
			// An annotation whose backing object is not an ILFAnnotation, or is null, is ignored
			// without any call or error.
			LFSO80Lib.ILFAnnotation annotation80 = annot.BackingObject as LFSO80Lib.ILFAnnotation;
			if (annotation80 != null)
			{
				LFSO.RemoveAnnotation(annotation80);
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

		private LFAnnotation ConstructAnnotation(LFSO80Lib.ILFAnnotation annotation)
		{
			// The wrapper class is chosen from the type the library reports, not from the type
			// that was requested.
			LFAnnotationType type = Enum80.ParseAnnotationType(annotation.Type);
			switch (type)
			{
				case LFAnnotationType.Attachment:
				case LFAnnotationType.Bitmap:
				case LFAnnotationType.Callout:
				case LFAnnotationType.Freehand:
				case LFAnnotationType.Highlight:
				case LFAnnotationType.Line:
				case LFAnnotationType.Polygon:
				case LFAnnotationType.Rectangle:
				case LFAnnotationType.Stamp:
				case LFAnnotationType.Strikeout:
				case LFAnnotationType.Unknown:
				case LFAnnotationType.Underline:
				case LFAnnotationType.Vector:
					return new LFAnnotation80(annotation, Connection);
				// Only StickyNote gets the derived wrapper. The listed cases and the fallback
				// after the switch both yield LFAnnotation80, so any unlisted value also becomes
				// LFAnnotation80.
				case LFAnnotationType.StickyNote:
					return new LFStickyNote80((LFSO80Lib.ILFStickyNote)annotation, Connection);
			}
			return new LFAnnotation80(annotation, Connection);
		}

		public override void ImportFile(string file)
		{
			// The image is fetched from the page on each call, and its WriteStream is cast to
			// ILFImageWriteStream. Import receives the file path exactly as passed.
			LFSO80Lib.ILFImage img = (LFSO80Lib.ILFImage)LFSO.Image;
			LFSO80Lib.ILFImageWriteStream writeStream = (LFSO80Lib.ILFImageWriteStream)img.WriteStream;
			writeStream.Import(file);
		}

		public override LFWordLocations WordLocations
		{
			get
			{
				// A new word-locations wrapper is built on each read.
				return new LFWordLocations80((LFSO80Lib.ILFWordLocations)LFSO.WordLocations, Connection);
			}
		}
	}
}
