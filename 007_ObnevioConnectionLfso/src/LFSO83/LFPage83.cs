/*
 * Adapts a page object from the LFSO83Lib COM library to the shared LFPage base, and reads every
 * property straight from the COM page held as the backing object. Child objects such as the image,
 * text and word locations get a new 83-specific wrapper on each access, so two reads give two
 * distinct wrappers. Annotation methods translate the shared annotation type through Enum83 before
 * calling the COM page. Every annotation handed back passes through ConstructAnnotation, which
 * picks a wrapper class from the type the annotation reports.
 */
using System;
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal sealed class LFPage83 : Obnevio.Connection.Lfso.LFPage
	{
		public LFPage83(global::LFSO83Lib.ILFPage page, Obnevio.Connection.Lfso.LFConnection conn)
			: base(page, conn)
		{
		}
		/// <summary>
		/// Casts the base class's backing object, which the constructor received as the COM page;
		/// the cast throws InvalidCastException if that object is not an ILFPage.
		/// </summary>
		internal global::LFSO83Lib.ILFPage LFSO
		{
			get
			{
				return (global::LFSO83Lib.ILFPage)this.BackingObject;
			}
		}
		public override Obnevio.Connection.Lfso.LFImage Image
		{
			get
			{
				return new Obnevio.Connection.Lfso.LFSO83.LFImage83(this.LFSO.Image, this.Connection);
			}
		}
		public override Obnevio.Connection.Lfso.LFText Text
		{
			get
			{
				return new Obnevio.Connection.Lfso.LFSO83.LFText83(this.LFSO.Text, this.Connection);
			}
		}
		public override int ImageSize
		{
			get
			{
				return this.LFSO.ImageSize;
			}
		}
		public override bool IsLocked
		{
			get
			{
				return this.LFSO.IsLocked;
			}
		}
		public override string PageID
		{
			get
			{
				return this.LFSO.PageID;
			}
		}
		public override int PageNum
		{
			get
			{
				return this.LFSO.PageNum;
			}
		}
		public override int TextSize
		{
			get
			{
				return this.LFSO.TextSize;
			}
		}
		/// <summary>
		/// Creates the annotation on the COM page and wraps it. The wrapper class returned depends
		/// on the type the new annotation reports, not directly on the requested type.
		/// </summary>
		public override Obnevio.Connection.Lfso.LFAnnotation AddAnnotation(Obnevio.Connection.Lfso.LFAnnotationType type)
		{
			global::LFSO83Lib.ILFAnnotation obj = (global::LFSO83Lib.ILFAnnotation)this.LFSO.AddAnnotation(Enum83.ToLFSO83(type));
			return this.ConstructAnnotation(obj);
		}
		public override Obnevio.Connection.Lfso.LFAnnotation GetAnnotationByID(int id)
		{
			global::LFSO83Lib.ILFAnnotation annotation = (global::LFSO83Lib.ILFAnnotation)this.LFSO.GetAnnotationByID(id);
			return this.ConstructAnnotation(annotation);
		}
		public override bool HasAnnotations()
		{
			return this.LFSO.HasAnnotations();
		}
		public override int GetAnnotationCount(Obnevio.Connection.Lfso.LFAnnotationType type)
		{
			return this.LFSO.get_AnnotationCount(Enum83.ToLFSO83(type));
		}
		public override Obnevio.Connection.Lfso.LFAnnotation GetAnnotation(Obnevio.Connection.Lfso.LFAnnotationType type, int index)
		{
			return this.ConstructAnnotation((global::LFSO83Lib.ILFAnnotation)this.LFSO.get_Annotation(Enum83.ToLFSO83(type), index));
		}
		public override void LockObject(Obnevio.Connection.Lfso.LFLockType type)
		{
			this.LFSO.LockObject(Enum83.ToLFSO83(type));
		}
		/// <summary>
		/// Only annotations backed by an LFSO83 ILFAnnotation are removed; one backed by anything
		/// else is ignored without error, while a null annot throws when its BackingObject is read.
		/// </summary>
		public override void RemoveAnnotation(Obnevio.Connection.Lfso.LFAnnotation annot)
		{
			global::LFSO83Lib.ILFAnnotation annotation = annot.BackingObject as global::LFSO83Lib.ILFAnnotation;
			if (null != annotation)
			{
				this.LFSO.RemoveAnnotation(annotation);
			}
		}
		public override void UnlockObject()
		{
			this.LFSO.UnlockObject();
		}
		public override void Update()
		{
			this.LFSO.Update();
		}
		/// <summary>
		/// Maps the annotation's reported type to the most specific wrapper. For example, a
		/// Highlight, Blackout, Strikeout or Underline becomes LFLinkedAnnotation83, and a Callout
		/// becomes LFStampAnnotation83. Types not listed fall back to the plain LFAnnotation83.
		/// Each cast throws InvalidCastException if the COM object does not implement the interface
		/// chosen for its type.
		/// </summary>
		private Obnevio.Connection.Lfso.LFAnnotation ConstructAnnotation(global::LFSO83Lib.ILFAnnotation annotation)
		{
			Obnevio.Connection.Lfso.LFAnnotationType parsedType = Enum83.ParseAnnotationType(annotation.Type);
			switch (parsedType)
			{
				case Obnevio.Connection.Lfso.LFAnnotationType.StickyNote:
					return new Obnevio.Connection.Lfso.LFSO83.LFStickyNote83((global::LFSO83Lib.ILFStickyNote)annotation, this.Connection);
				case Obnevio.Connection.Lfso.LFAnnotationType.Highlight:
				case Obnevio.Connection.Lfso.LFAnnotationType.Blackout:
				case Obnevio.Connection.Lfso.LFAnnotationType.Strikeout:
				case Obnevio.Connection.Lfso.LFAnnotationType.Underline:
					return new Obnevio.Connection.Lfso.LFSO83.LFLinkedAnnotation83((global::LFSO83Lib.ILFLinkedAnnotation)annotation, this.Connection);
				case Obnevio.Connection.Lfso.LFAnnotationType.Attachment:
				case Obnevio.Connection.Lfso.LFAnnotationType.Textbox:
					return new Obnevio.Connection.Lfso.LFSO83.LFTextboxAnnotation83((global::LFSO83Lib.ILFTextboxAnnotation)annotation, this.Connection);
				case Obnevio.Connection.Lfso.LFAnnotationType.Bitmap:
				case Obnevio.Connection.Lfso.LFAnnotationType.Line:
				case Obnevio.Connection.Lfso.LFAnnotationType.Rectangle:
				case Obnevio.Connection.Lfso.LFAnnotationType.Vector:
				case Obnevio.Connection.Lfso.LFAnnotationType.Callout:
				case Obnevio.Connection.Lfso.LFAnnotationType.Stamp:
					return new Obnevio.Connection.Lfso.LFSO83.LFStampAnnotation83((global::LFSO83Lib.ILFStampAnnotation)annotation, this.Connection);
				default:
					return new Obnevio.Connection.Lfso.LFSO83.LFAnnotation83(annotation, this.Connection);
			}
		}
		/// <summary>
		/// Imports the file into the page's image by way of that image's write stream; the
		/// intermediate image and stream objects are not released here.
		/// </summary>
		public override void ImportFile(string file)
		{
			global::LFSO83Lib.LFImage lfImage = this.LFSO.Image;
			global::LFSO83Lib.LFImageWriteStream imageWriteStream = ((global::LFSO83Lib.ILFImage)lfImage).WriteStream;
			((global::LFSO83Lib.ILFImageWriteStream)imageWriteStream).Import(file);
		}
		public override Obnevio.Connection.Lfso.LFWordLocations WordLocations
		{
			get
			{
				return new Obnevio.Connection.Lfso.LFSO83.LFWordLocations83(this.LFSO.WordLocations, this.Connection);
			}
		}
	}
}
