/*
 * Exposes an LFSO81 annotation through LFAnnotation, forwarding comment, creator, timestamps, ID,
 * page number, privacy and protection straight to the wrapped COM object. Setters write directly
 * to that object. Type is converted with Enum81.ParseAnnotationType, which throws
 * ArgumentException on an unmapped annotation type. Unlike the other wrapper classes shown here,
 * this class is not sealed.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    using LFSO81 = LFSO81Lib;

    internal class LFAnnotation81 : LFAnnotation
    {
        public LFAnnotation81(LFSO81.ILFAnnotation annot, LFConnection conn) : base(annot, conn) { }

        private LFSO81.ILFAnnotation LFSO
        {
            get
            {
                // Recovers the typed interface from BackingObject on every access; any other
                // backing type makes the cast throw InvalidCastException.
                return (LFSO81.ILFAnnotation)BackingObject;
            }
        }

        public override void Save()
        {

        }

        public override string Comment
        {
            get
            {
                return LFSO.Comment;
            }
            set
            {
                // Assigns through to the COM object at once; nothing is buffered in the wrapper.
                LFSO.Comment = value;
            }
        }

        public override System.DateTime Created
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

        public override System.DateTime LastModified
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

        public override LFAnnotationType Type
        {
            // Converted on every read with no cached value, so an annotation type outside Enum81's
            // fifteen mapped members throws here.
            get { return Enum81.ParseAnnotationType(LFSO.Type); }
        }
    }

}
