/*
 * Wraps an LFSO90Lib entry link and exposes its source, target and link type as wrapper objects
 * bound to the same connection.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFEntryLink90 : LFEntryLink
    {
        /// <summary>
        /// Holds the LFLinkType90 built on the first LinkType read, so later reads return the same
        /// wrapper.
        /// </summary>
        LFLinkType linkType;

        public LFEntryLink90(LFSO90Lib.ILFEntryLink entryLink, LFConnection conn) : base(entryLink, conn)
        {
        }

        private LFSO90Lib.ILFEntryLink LFSO
        {
            get { return (LFSO90Lib.ILFEntryLink)BackingObject; }
        }

        public override Obnevio.Connection.Lfso.ILFEntry Source
        {
            // A new LFDocument90 is built on every read, so callers get distinct wrappers for the
            // same backing entry.
            get { return new LFDocument90(LFSO.Source, this.Connection); }
        }

        public override Obnevio.Connection.Lfso.ILFEntry Target
        {
            get { return new LFDocument90(LFSO.Target, this.Connection); }
        }

        public override LFLinkType LinkType
        {
            get 
            {
                if (this.linkType == null)
                {
                    this.linkType = new LFLinkType90(LFSO.LinkType, this.Connection);
                }
                return this.linkType;                
            }
        }

        public override void Create(Obnevio.Connection.Lfso.ILFEntry source, Obnevio.Connection.Lfso.ILFEntry target, LFLinkType type)
        {
            // Source and target must be LFEntry90 instances or the casts throw. The as conversions
            // give null when a backing object is not of the expected LFSO90Lib type.
            LFSO.Create(((LFEntry90)source).BackingObject as LFSO90Lib.ILFEntry, ((LFEntry90)target).BackingObject as LFSO90Lib.ILFEntry, type.BackingObject as LFSO90Lib.LFLinkType);
        }

        public override void Delete()
        {
            LFSO.Delete();
        }
    }
}
