/*
 * Maps a library annotation onto LFAnnotation, reading and writing properties straight through to
 * the backing AnnotationBase. The Comment, IsPrivate and Protected setters change the backing
 * object. Save passes those changes to the library only while that object reports IsConnected.
 */
using Obnevio.RepositoryAccess;
using System;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFAnnotationRA : LFAnnotation
    {
        internal LFAnnotationRA(AnnotationBase annotation, LFConnection connection) : base(annotation, connection) { }

        public override string Comment
        {
            get
            {
                return Info.Comment;
            }

            set
            {
                Info.Comment = value;
            }
        }

        public override DateTime Created
        {
            get
            {
                return Info.Created;
            }
        }

        public override string CreatorName
        {
            get
            {
                // Resolved on every read through the session; CreatorSID gives the raw SID string
                // for the same creator.
                return Info.Creator.GetTrusteeDisplayName(Extensions.GetSession(this));
            }
        }

        public override string CreatorSID
        {
            get
            {
                return Info.Creator.Value;
            }
        }

        public override int ID
        {
            get
            {
                return Info.ItemId;
            }
        }

        public override bool IsPrivate
        {
            get
            {
                return Info.IsPrivate;
            }
            set
            {
                Info.IsPrivate = value;
            }
        }

        public override DateTime LastModified
        {
            get
            {
                return Info.LastModified;
            }
        }

        public override int PageNum
        {
            get
            {
                return Info.PageNumber;
            }
        }

        public override bool Protected
        {
            get
            {
                return Info.IsProtected;
            }
            set
            {
                Info.IsProtected = value;
            }
        }

        public override LFAnnotationType Type
        {
            get
            {
                // The library's annotation type is translated by EnumRA.ParseAnnotationType, which
                // decides how each value maps.
                return EnumRA.ParseAnnotationType(Info.AnnotationType);
            }
        }

        private AnnotationBase Info
        {
            get
            {
                return (AnnotationBase)BackingObject;
            }
        }

        /// <summary>
        /// For an annotation that is not connected, Save does nothing and raises no error, so
        /// property changes remain only on the backing object.
        /// </summary>
        public override void Save()
        {
            if (Info.IsConnected)
            {
                Info.Save();
            }
        }
    }
}
