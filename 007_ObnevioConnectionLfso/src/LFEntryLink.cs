namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Exposes an entry link to a Obnevio repository.
    /// </summary>
    public abstract class LFEntryLink : LFObject
    {
        /// <summary>
        /// Source, Target and LinkType are read-only here. A new link is made through Create, which
        /// is given its source, target and link type as explicit arguments.
        /// </summary>
        protected LFEntryLink(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        /// <summary>
        /// Gets the source entry of this link.
        /// </summary>
        public abstract ILFEntry Source
        {
            get;
        }

        /// <summary>
        /// Gets the target entry of this link.
        /// </summary>
        public abstract ILFEntry Target
        {
            get;
        }

        /// <summary>
        /// Gets the link type of this entry link.
        /// </summary>
        public abstract LFLinkType LinkType
        {
            get;
        }

        /// <summary>
        /// Delete this entry link.
        /// </summary>
        public abstract void Delete();

        /// <summary>
        /// Creates an entry link between the source and target entries.
        /// </summary>
        /// <param name="source">Entry that is the source of the link.</param>
        /// <param name="target">Entry that is the target of the link.</param>
        /// <param name="type">The link type.</param>
        public abstract void Create(ILFEntry source, ILFEntry target, LFLinkType type);
    }
}
