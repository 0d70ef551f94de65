/*
 * Exposes one annotation from the version 8.2 library through the shared LFAnnotation base. Every
 * property reads or writes the same-named member of the wrapped COM object on each access. Nothing
 * is cached, so a setter takes effect on that object at once and the next getter reads it back
 * from there. Only the annotation type is translated, through Enum82, into the library-neutral
 * enum.
 */
using System;
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFAnnotation82 : LFAnnotation
    {
        public LFAnnotation82(LFSO82Lib.ILFAnnotation annot, LFConnection conn) : base(annot, conn)
        {
        }

        /// <summary>
        /// Casts BackingObject back to the 8.2 annotation interface on every read. LFStickyNote82
        /// declares its own accessor over the same BackingObject with a narrower interface, so both
        /// layers act on one COM object.
        /// </summary>
        private LFSO82Lib.ILFAnnotation LFSO
        {
            get
            {
                return (LFSO82Lib.ILFAnnotation)this.BackingObject;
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
            get { return LFSO.Created; }
        }

        public override string CreatorName
        {
            get { return LFSO.CreatorName; }
        }

        public override string CreatorSID
        {
            get { return LFSO.CreatorSID; }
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

        /// <summary>
        /// The raw 8.2 type is converted on every read rather than stored, so it always reflects
        /// what the backing object reports at that moment.
        /// </summary>
        public override LFAnnotationType Type
        {
            get
            {
                return  Enum82.ParseAnnotationType(LFSO.Type);
            }
        }
    }
}
