/*
 * Wraps an LFSO90 annotation, forwarding each property to the COM object held as BackingObject
 * with no local copy. Writable properties such as Comment, IsPrivate and Protected change the COM
 * object as soon as they are set, and Type is converted to this library's enum through Enum90.
 */
using System;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    using ILFAnnotation = LFSO90Lib.ILFAnnotation;

    internal class LFAnnotation90 : LFAnnotation
    {
        public LFAnnotation90(ILFAnnotation annot, LFConnection conn)
            : base(annot, conn)
        { }

        private ILFAnnotation LFSO
        {
            get { return (ILFAnnotation)BackingObject; }
        }

        #region ILFAnnotation Members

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

        /// <summary>
        /// Created and LastModified return the COM DateTime values unchanged, with no time zone
        /// conversion here.
        /// </summary>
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
            get { return LFSO.LastModified; }
        }

        public override int PageNum
        {
            get { return LFSO.PageNum; }
        }

        /// <summary>
        /// An empty override: callers may call Save, but any change has already been written to the
        /// COM object's properties by the setters, and this call sends nothing more.
        /// </summary>
        public override void Save()
        {
            // Save is no longer a function in Optimize SDK!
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
            get { return Enum90.ParseAnnotationType(LFSO.Type); }
        }

        #endregion
    }
}
