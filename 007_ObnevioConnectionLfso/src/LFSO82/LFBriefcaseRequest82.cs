/*
 * Read-only view of one LFSO82Lib briefcase request returned by the importer. Data amount,
 * progress and seek offset are passed straight through, while seek origin and request type are
 * translated into this library's enums by Enum82.
 */
using System;
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFBriefcaseRequest82 : LFBriefcaseRequest
    {
        internal LFBriefcaseRequest82(LFSO82Lib.ILFBriefcaseRequest request, LFConnection connection)
            : base(request, connection)
        {
        }

        private LFSO82Lib.ILFBriefcaseRequest Request
        {
            get { return (LFSO82Lib.ILFBriefcaseRequest)BackingObject; }
        }

        public override int DataAmount
        {
            get { return Request.DataAmount; }
        }

        public override int ProcessingProgress
        {
            get { return Request.ProcessingProgress; }
        }

        public override LFSeekOrigin SeekOrigin
        {
            get
            {
                return Enum82.ParseSeekOrigin(Request.SeekOrigin);
            }
        }

        /// <summary>
        /// SeekOffset is a long while DataAmount is an int, so offsets beyond the 32-bit range pass
        /// through unchanged.
        /// </summary>
        public override long SeekOffset
        { 
            get { return Request.SeekOffset; }
        }

        public override LFBriefcaseRequestType Type
        {
            get { return Enum82.ParseLFBriefcaseRequestType(Request.Type); }
        }
    }
}
