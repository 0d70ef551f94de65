/*
 * Wraps a tag from the 90 library as an LFTag, forwarding every property straight to the backing
 * object, so reads and writes act on the library tag itself.
 */
using Obnevio.Connection.Properties;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFTag90 : LFTag
    {
        public LFTag90(LFSO90Lib.ILFTag tag, LFConnection conn)
            : base(tag, conn)
        {
        }

        /// <summary>
        /// Typed view of the backing object; the cast holds because the constructor takes an
        /// ILFTag.
        /// </summary>
        LFSO90Lib.ILFTag LFSO
        {
            get { return (LFSO90Lib.ILFTag)this.BackingObject; }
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

        /// <summary>
        /// ID has no setter, so the tag's identifier can only be read through this wrapper.
        /// </summary>
        public override int ID
        {
            get { return this.LFSO.ID; }
        }

        public override bool IsSecure
        {
            get
            {
                return this.LFSO.IsSecure;
            }
            set
            {
                this.LFSO.IsSecure = value;
            }
        }

        public override string Name
        {
            get
            {
                return this.LFSO.Name;
            }
            set
            {
                this.LFSO.Name = value;
            }
        }
    }
}
