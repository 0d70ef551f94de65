/*
 * Wraps an 8.2 tag, exposing its ID as read-only and its name, description and secure flag for
 * reading and writing. Every access goes straight to the backing object and nothing is cached
 * here, so after a setter the next getter returns whatever the backing object then reports.
 */
using Obnevio.Connection.Lfso;
using LFSO82Lib;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFTag82 : LFTag
    {
        public LFTag82(LFSO82Lib.ILFTag tag, LFConnection conn) : base(tag, conn)
        {
        }

        private LFSO82Lib.ILFTag LFSO
        {
            get
            {
                return (LFSO82Lib.ILFTag)this.BackingObject;
            }
        }

        public override string Description
        {
            get
            {
                return LFSO.Description;
            }
            set
            {
                LFSO.Description = value;
            }
        }

        public override int ID
        {
            get
            {
                return LFSO.ID;
            }
        }

        public override bool IsSecure
        {
            get
            {
                return LFSO.IsSecure;
            }
            set
            {
                LFSO.IsSecure = value;
            }
        }

        public override string Name
        {
            get
            {
                return LFSO.Name;
            }
            set
            {
                LFSO.Name = value;
            }
        }
    }
}
