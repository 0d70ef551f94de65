/*
 * Gives a read-only view of one step in a briefcase import, as returned by LFBriefcaseImporter80.
 * It reports how much data the importer wants, its progress, where to seek and what kind of
 * request this is, with the seek origin and request type translated through Enum80.
 */
using System;
using Obnevio.Connection.Lfso;
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFBriefcaseRequest80 : LFBriefcaseRequest
    {
        private ILFBriefcaseRequest Request
        {
            get { return (ILFBriefcaseRequest)BackingObject; }
        }

        internal LFBriefcaseRequest80(ILFBriefcaseRequest request, LFConnection connection) : base(request, connection){}

        public override Int32 DataAmount
        {
            get { return Request.DataAmount; }
        }

        public override Int32 ProcessingProgress
        {
            get { return Request.ProcessingProgress; }
        }

        public override Int64 SeekOffset
        {
            get { return Request.SeekOffset; }
        }

        public override LFSeekOrigin SeekOrigin
        {
            get { return Enum80.ParseSeekOrigin(Request.SeekOrigin); }
        }

        public override LFBriefcaseRequestType Type
        {
            get { return Enum80.ParseLFBriefcaseRequestType(Request.Type); }
        }
    }
}
