/*
 * Exposes the fields of one briefcase import request from LFSO83Lib as read-only properties. The
 * seek origin and request type are converted to the shared enums through Enum83 on each read, and
 * the numeric fields are returned unchanged.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    internal class LFBriefcaseRequest83 : LFBriefcaseRequest
    {
        internal LFBriefcaseRequest83(LFSO83Lib.ILFBriefcaseRequest request, LFConnection connection)
            : base(request, connection)
        { }

        public override int DataAmount
        {
            get { return Request.DataAmount; }
        }

        public override int ProcessingProgress
        {
            get { return Request.ProcessingProgress; }
        }

        public override long SeekOffset
        {
            // A long offset, read together with SeekOrigin.
            get { return Request.SeekOffset; }
        }

        public override LFSeekOrigin SeekOrigin
        {
            get { return Enum83.ParseSeekOrigin(Request.SeekOrigin); }
        }

        public override LFBriefcaseRequestType Type
        {
            get { return Enum83.ParseLFBriefcaseRequestType(Request.Type); }
        }
        private LFSO83Lib.ILFBriefcaseRequest Request
        {
            get { return (LFSO83Lib.ILFBriefcaseRequest)this.BackingObject; }
        }
    }
}
