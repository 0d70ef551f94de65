/*
 * Wraps an LFSO80Lib annotation. Creation details, page number and type are read straight from the
 * backing annotation, and each setter writes comment, privacy or protection straight to it, so
 * this class makes no separate save call.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO80
{
	internal class LFAnnotation80 : LFAnnotation
	{
		public LFAnnotation80( LFSO80Lib.ILFAnnotation annot, LFConnection conn ) : base( annot, conn ) { }

		private LFSO80Lib.ILFAnnotation LFSO
		{
			get
			{
				return ( LFSO80Lib.ILFAnnotation ) this.BackingObject;
			}
		}

		public override string Comment
		{
			get
			{
				return LFSO.Comment;
			}
			set
			{
				LFSO.Comment = value;
			}
		}

		public override DateTime Created
		{
			get
			{
				return LFSO.Created;
			}
		}

		public override string CreatorName
		{
			get
			{
				return LFSO.CreatorName;
			}
		}

		public override string CreatorSID
		{
			get
			{
				return LFSO.CreatorSID;
			}
		}

		public override int ID
		{
			get
			{
				return LFSO.ID;
			}
		}

		public override bool IsPrivate
		{
			get
			{
				return LFSO.IsPrivate;
			}
			set
			{
				LFSO.IsPrivate = value;
			}
		}

		public override DateTime LastModified
		{
			get
			{
				return LFSO.LastModified;
			}
		}

		public override int PageNum
		{
			get
			{
				return LFSO.PageNum;
			}
		}

		public override bool Protected
		{
			get
			{
				return LFSO.Protected;
			}
			set
			{
				LFSO.Protected = value;
			}
		}

		public override LFAnnotationType Type
		{
			get
			{
				// Mapped by Enum80.ParseAnnotationType, which returns Unknown for the library's
				// Unknown but throws ArgumentException for any value it has no case for.
				return Enum80.ParseAnnotationType( LFSO.Type );
			}
		}

		public override void Save()
		{
			return;
		}
	}
}
