using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Wraps an 8.1 tag; setters write to the native tag.
    /// </summary>
    internal sealed class LFTag81 : LFTag
    {
        public LFTag81(LFSO81Lib.ILFTag tag, LFConnection conn) : base(tag, conn)
        {}

        private LFSO81Lib.ILFTag LFSO
        {
            get{return (LFSO81Lib.ILFTag)BackingObject;}
        }
        /// <summary>
        /// Represents a detailed description of the tag.
        /// </summary>
        public override string Description
        {
            get { return LFSO.Description; }
            set { LFSO.Description = value; }
        }
        /// <summary>
        /// Represents the unique identifier for the tag.
        /// </summary>
        public override int ID
        {
            get { return LFSO.ID; }
        }
        /// <summary>
        /// Passes straight through to the native security flag.
        /// </summary>
        public override bool IsSecure
        {
            get { return LFSO.IsSecure; }
            set { LFSO.IsSecure = value; }
        }
        /// <summary>
        /// Represents the name of the tag.
        /// </summary>
        public override string Name
        {
            get { return LFSO.Name; }
            set { LFSO.Name = value; }
        }
    }    
}
