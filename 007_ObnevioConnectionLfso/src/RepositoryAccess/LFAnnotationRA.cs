/*
 * Adapts a repository annotation to LFAnnotation by forwarding each property to the wrapped
 * AnnotationBase. Comment, IsPrivate and Protected are writable, and Save passes the changes on
 * through the annotation's own Save. The type is converted to the connection-level enum through
 * EnumRA.
 */
using System;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
	internal class LFAnnotationRA : LFAnnotation
	{
        #region Constructors (1)

		internal LFAnnotationRA(AnnotationBase annotation, LFConnection connection)
			:base(annotation, connection)
		{
		}

        #endregion Constructors

        #region Properties (11)

        public override String Comment
        {
            get { return Info.Comment; }
            set { Info.Comment = value; }
        }

        public override DateTime Created
        {
            get { return Info.Created; }
        }

        public override String CreatorName
        {
            // Always null; the creator is available only as a SID through CreatorSID.
            get { return null; }
        }

        public override String CreatorSID
        {
            // Returns the string form of the creator's security identifier.
            get { return Info.Creator.Value; }
        }

        public override int ID
        {
            get { return Info.ItemId; }
        }

        public override Boolean IsPrivate
        {
            get { return Info.IsPrivate; }
            set { Info.IsPrivate = value; }
        }

        public override DateTime LastModified
        {
            get { return Info.LastModified; }
        }

        public override int PageNum
        {
            get { return Info.PageNumber; }
        }

        public override Boolean Protected
        {
            get { return Info.IsProtected; }
            set { Info.IsProtected = value; }
        }

        public override LFAnnotationType Type
        {
            get { return EnumRA.ParseAnnotationType(Info.AnnotationType); }
        }

        private AnnotationBase Info
        {
            get { return (AnnotationBase)BackingObject; }
        }
        #endregion Properties

        #region Methods (1)

        public override void Save()
        {
            // Setters above write only to the wrapped object; call Save to pass the edits to its
            // Save method.
            Info.Save();
        }
        #endregion Methods
	}
}
