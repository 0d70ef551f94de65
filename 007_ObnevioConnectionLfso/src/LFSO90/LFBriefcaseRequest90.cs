/*
 * Gives a read-only view of one request from the LFSO90 briefcase importer: data amount, progress
 * and seek offset come straight from the COM object, while seek origin and request type are
 * converted to this library's enums through Enum90. Each read goes back to the COM object, so
 * nothing is cached.
 */
using System;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFBriefcaseRequest90 : LFBriefcaseRequest
    {
        internal LFBriefcaseRequest90(ILFBriefcaseRequest request, LFConnection connection)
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
            get { return Request.SeekOffset; }
        }

        public override LFSeekOrigin SeekOrigin
        {
            get { return Enum90.ParseSeekOrigin(Request.SeekOrigin); }
        }

        public override LFBriefcaseRequestType Type
        {
            get { return Enum90.ParseLFBriefcaseRequestType(Request.Type); }
        }

        private ILFBriefcaseRequest Request
        {
            get { return (ILFBriefcaseRequest)BackingObject; }
        }
    }
}
