/*
 * Wraps an LFSO90Lib link type, forwarding reads and writes of its names, description and ID to
 * the backing object.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFLinkType90 : LFLinkType
    {
        public LFLinkType90(LFSO90Lib.ILFLinkType linkType, LFConnection conn) :
            base(linkType, conn)
        {
        }

        private LFSO90Lib.ILFLinkType LFSO
        {
            // Casts BackingObject on every access, so another type throws InvalidCastException.
            get { return (LFSO90Lib.ILFLinkType)BackingObject; }
        }

        public override string SourceName
        {
            get
            {
                return LFSO.SourceName;
            }
            set
            {
                // Setters change only the backing object. Update and Delete forward to the backing
                // methods of the same name.
                this.LFSO.SourceName = value;
            }
        }

        public override string TargetName
        {
            get
            {
                return LFSO.TargetName;
            }
            set
            {
                this.LFSO.TargetName = value;
            }
        }

        public override int Id
        {
            get { return this.LFSO.ID; }
        }

        public override string Description
        {
            get
            {
                return this.LFSO.Description;
            }
            set
            {
                this.LFSO.Description = value;
            }
        }

        public override void Delete()
        {
            this.LFSO.Delete();
        }

        public override void Update()
        {
            this.LFSO.Update();
        }
    }
}
