/*
 * Wraps an LFSO90Lib linked annotation behind the version-neutral LFLinkedAnnotation base, so
 * callers use one annotation model whatever library the connection uses. Each property reads or
 * writes straight through to the backing object held by the base class. Nothing is cached here, so
 * each get reflects that object's current state. Rectangles are handed out as LFRectangle90
 * wrappers that carry the same connection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFLinkedAnnotation90 : LFLinkedAnnotation
    {
        public LFLinkedAnnotation90(ILFLinkedAnnotation annot, LFConnection conn)
            : base(annot, conn)
        { 
        }
        /// <summary>
        /// Typed view of the object given to the constructor; the direct cast throws
        /// InvalidCastException if the base holds anything other than an LFSO90Lib
        /// ILFLinkedAnnotation.
        /// </summary>
        private ILFLinkedAnnotation LFSO
        {
            get { return (ILFLinkedAnnotation)this.BackingObject; }
        }
        public override int End
        {
            get
            {
                return LFSO.End;
            }
            set
            {
                LFSO.End = value;
            }
        }

        public override int RectangleCount
        {
            get { return LFSO.RectangleCount; }
        }

        public override int Start
        {
            get
            {
                return LFSO.Start;
            }
            set
            {
                LFSO.Start = value;
            }
        }

        /// <summary>
        /// The rectangle is created on the backing annotation first, then wrapped so it shares this
        /// annotation's connection.
        /// </summary>
        public override LFRectangle AddRectangle()
        {
            return new LFRectangle90(LFSO.AddRectangle(), this.Connection);
        }

        /// <summary>
        /// Yields a fresh LFRectangle90 per rectangle on every enumeration, so two passes give
        /// distinct wrapper objects over the same underlying rectangles.
        /// </summary>
        public override IEnumerator<LFRectangle> GetEnumerator()
        {
            foreach (ILFRectangle rect in LFSO)
            {
                yield return new LFRectangle90(rect, this.Connection);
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
            get { return LFSO.ID; }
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
        /// The library's own type value is mapped to the shared LFAnnotationType on every read.
        /// </summary>
        public override LFAnnotationType Type
        {
            get { return Enum90.ParseAnnotationType(LFSO.Type); }
        }

        public override uint Color
        {
            get
            {
                return LFSO.Color;
            }
            set
            {
                LFSO.Color = value;
            }
        }
    }
}
