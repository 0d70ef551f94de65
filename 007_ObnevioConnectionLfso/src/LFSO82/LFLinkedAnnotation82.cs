using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Obnevio repository linked annotation for LFSO82B SDK.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    internal class LFLinkedAnnotation82 : LFLinkedAnnotation
    {
        #region Private Properties

        /// <summary>
        /// Casts the stored backing object on every access; anything other than an 8.2 linked
        /// annotation throws InvalidCastException at first use.
        /// </summary>
        private LFSO82Lib.ILFLinkedAnnotation LFSO
        {
            get
            {
                return (LFSO82Lib.ILFLinkedAnnotation)this.BackingObject;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initialized a new instance of the <see cref="LFLinkedAnnotation82" /> class.
        /// </summary>
        /// <param name="annot">The back SDK object for the current instantizing object.</param>
        /// <param name="conn">The LFConnection object that we are using.</param>
        public LFLinkedAnnotation82(LFSO82Lib.ILFLinkedAnnotation annot, LFConnection conn) :
            base(annot, conn)
        { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets or gets the end of the linked text.
        /// </summary>
        public override int End
        {
            // Every getter and setter goes straight to the COM object, so values are never cached
            // and each read is a round trip to the SDK.
            get
            {
                return this.LFSO.End;
            }
            set
            {
                this.LFSO.End = value;
            }
        }

        /// <summary>
        /// Adds a rectangle to be highlighted when the linked annotation is selected.
        /// </summary>
        /// <returns>A new rectangle to be highlighted when the linked annotation is selected.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public override LFRectangle AddRectangle()
        {
            // The 8.2 AddRectangle result is wrapped without a cast, as in the 8.1 wrapper.
            return new LFRectangle82(this.LFSO.AddRectangle(), this.Connection);
        }

        /// <summary>
        /// Gets the count of highlight rectangles for the linked annotation.
        /// </summary>
        public override int RectangleCount
        {
            get { return LFSO.RectangleCount; }
        }

        /// <summary>
        /// Gets or sets the start of the linked text.
        /// </summary>
        public override int Start
        {
            get
            {
                return LFSO.Start;
            }
            set
            {
                this.LFSO.Start = value;
            }
        }

        /// <inheritdoc/>
        public override IEnumerator<LFRectangle> GetEnumerator()
        {
            // Enumerates the COM collection lazily; each rectangle is wrapped only when the caller
            // advances, and a new wrapper is made on every pass.
            foreach (LFSO82Lib.ILFRectangle obj in this.LFSO)
            {
                yield return new LFRectangle82(obj, this.Connection);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets or gets a comment on the annotation or redaction.
        /// </summary>
        public override string Comment
        {
            get
            {
                return this.LFSO.Comment;
            }
            set
            {
                this.LFSO.Comment = value;
            }
        }

        /// <summary>
        /// Gets the date on which the annotation was created.
        /// </summary>
        public override DateTime Created
        {
            get { return this.LFSO.Created; }
        }

        /// <summary>
        /// Gets the name of the user that created the annotation.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override string CreatorName
        {
            get
            {
                return this.LFSO.CreatorName;
            }
        }

        /// <summary>
        /// Gets the SID of the user that created the annotation.
        /// </summary>
        public override string CreatorSID
        {
            get
            {
                return this.LFSO.CreatorSID;
            }
        }

        /// <summary>
        /// Gets the ID number of the annotation.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        public override int ID
        {
            get
            {
                return this.LFSO.ID;
            }
        }

        /// <summary>
        /// Sets or gets if the annotation is private. 
        /// </summary>
        /// <remarks>
        /// If the annotation is private then only the annotation's creator 
        /// or users with the “Can Edit Private Annotations” Annotation 
        /// privilege can view or edit the annotation.
        /// </remarks>
        public override bool IsPrivate
        {
            get
            {
                return this.LFSO.IsPrivate;
            }
            set
            {
                this.LFSO.IsPrivate = value;
            }
        }

        /// <summary>
        ///  Gets the date the annotation was last modified. 
        /// </summary>
        public override DateTime LastModified
        {
            get { return this.LFSO.LastModified; }
        }

        /// <summary>
        /// Gets the page number on which the annotation exists. 
        /// </summary>
        public override int PageNum
        {
            get { return this.LFSO.PageNum; }
        }

        /// <summary>
        /// Sets or gets if the annotation is protected.
        /// </summary>
        /// <remarks>
        ///  If the annotation is protected from editing, only users with the “Can Edit Protected Annotations” Annotation privilege can edit it.
        /// </remarks>
        public override bool Protected
        {
            get
            {
                return this.LFSO.Protected;
            }
            set
            {
                this.LFSO.Protected = value;
            }
        }

        /// <summary>
        /// Gets the type of the annotation or redaction.
        /// </summary>
        public override LFAnnotationType Type
        {
            get
            {
                // Converts the 8.2 SDK type through Enum82, so an SDK type value with no mapping
                // there surfaces from this getter.
                return Enum82.ParseAnnotationType(this.LFSO.Type);
            }
        }

        /// <summary>
        /// Sets or gets the color of the annotation or redaction mark as a Win32 COLORREF. 
        /// </summary>
        /// <remarks>Redactions can only be black.</remarks>>
        public override uint Color
        {
            // The getter casts the SDK value to uint while the setter assigns directly, so the two
            // directions depend on the SDK color type for their conversions.
            get
            {
                return (uint)this.LFSO.Color;
            }
            set
            {
                this.LFSO.Color = value;
            }
        }
        #endregion
    }
}
