using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;

namespace Obnevio.Connection.Lfso
{
    /// <summary>Annotation Object</summary>
    public abstract class LFAnnotation : LFObject, ILFAnnotation
    {
        #region Properties

        /// <summary>Exposes the Comment of the Annotation</summary>
        public abstract string Comment
        {
            get;
            // Comment, IsPrivate and Protected are the only settable members of a plain
            // annotation, and they are the three that Save covers.
            set;
        }

        /// <summary>Exposes the Created Date Time of the Annotation</summary>
        public abstract DateTime Created
        {
            // This and the remaining properties are read-only, so callers cannot change them
            // through this class.
            get;
        }

        /// <summary>Exposes the ID of the Annotation</summary>
        public abstract int ID
        {
            get;
        }

        /// <summary>Exposes the IsPrivate property of the Annotation</summary>
        public abstract bool IsPrivate
        {
            get;
            set;
        }

        /// <summary>Exposes the Last Modified Date Time of the Annotation</summary>
        public abstract DateTime LastModified
        {
            get;
        }

        /// <summary>Exposes the Page Number of the Annotation</summary>
        public abstract int PageNum
        {
            get;
        }

        /// <summary>Exposes the Protected property of the Annotation</summary>
        public abstract bool Protected
        {
            get;
            set;
        }

        /// <summary>Exposes the Type of the Annotation</summary>
        public abstract LFAnnotationType Type
        {
            get;
        }

        /// <summary>Exposes the Name of the Creator of the Annotation</summary>
        public abstract string CreatorName
        {
            get;
        }

        /// <summary>Exposes the SID of the Creator of the Annotation</summary>
        public abstract string CreatorSID
        {
            get;
        }
        #endregion

        /// <summary>
        /// Only subclasses construct annotations. Save below is virtual with an empty body, so this
        /// class persists nothing itself. A subclass must override Save for edits to Comment,
        /// IsPrivate and Protected to be kept.
        /// </summary>
        protected LFAnnotation(object backingObject, LFConnection connection) : base(backingObject, connection)
        { }

        #region Methods

        /// <summary>
        /// Saves changes made to Comment, IsPrivate, and Protected
        /// </summary>
        public virtual void Save()
        {
        }
        #endregion
    }

    /// <summary>Linked Annotation Object</summary>
    public abstract class LFLinkedAnnotation : LFAnnotation, IEnumerable<LFRectangle>
    {
        #region Properties

        /// <summary>Exposes the End property of the Annotation</summary>
        public abstract int End
        {
            get;
            set;
        }


        /// <summary>Exposes the Rectangle Count of the Annotation</summary>
        public abstract int RectangleCount
        {
            // Read-only. This class adds rectangles only through AddRectangle, which returns the
            // new rectangle.
            get;
        }

        /// <summary>Exposes the Start property of the Annotation</summary>
        public abstract int Start
        {
            get;
            set;
        }

        /// <summary>Exposes the Color property of the Annotation</summary>
        public abstract uint Color
        {
            // Color is a raw uint, and this class fixes no channel layout for it.
            get;
            set;
        }
        #endregion

        protected LFLinkedAnnotation(object backingObject, LFConnection connection) : base(backingObject, connection)
        { }

        #region Methods

        /// <summary>
        /// Adds Rectangle to the Annotation
        /// </summary>
        /// <returns>LFRectangle</returns>
        public abstract LFRectangle AddRectangle();

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both enumerate the same
        /// rectangles.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public abstract IEnumerator<LFRectangle> GetEnumerator();
        #endregion
    }
}
