using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Class that wraps the EntryLinkInfo class from Obnevio.RepositoryAccess.
    /// </summary>
    internal class LFEntryLinkRA : LFEntryLink
    {
        /// <summary>
        /// This method initializes an instance of the LFEntryLink class with a new backing object.
        /// </summary>
        internal LFEntryLinkRA(LFConnection connection)
            : base(new EntryLinkInfo(), connection) { }

        /// <summary>
        /// This method initializes an instance of the LFEntryLink class.
        /// </summary>
        /// <param name="linkInfo">
        /// EntryLinkInfo object that has already been instantiated.
        /// </param>
        internal LFEntryLinkRA(EntryLinkInfo linkInfo, LFConnection connection)
            : base(linkInfo, connection) { }

        /// <summary>
        /// This property returns the source of the entry link.
        /// </summary>
        public override ILFEntry Source
        {
            get
            {
                // The entry is returned as ILFEntry, so a source entry of any kind is
                // accepted.
                return LFEntryRA.CreateLFEntry(Entry.GetEntryInfo(this.Info.SourceId, this.GetSession()), this.Connection);
            }
        }

        /// <summary>
        /// This property returns the target of the entry link.
        /// </summary>
        public override ILFEntry Target
        {
            get
            {
                // Same as Source: the target entry is returned as ILFEntry, whatever its
                // kind.
                return LFEntryRA.CreateLFEntry(Entry.GetEntryInfo(this.Info.TargetId, this.GetSession()), this.Connection);
            }
        }

        /// <summary>
        /// This property returns the type of entry link information.
        /// </summary>
        public override LFLinkType LinkType
        {
            get
            {
                return new LFLinkTypeRA(EntryLinkType.GetInfo(this.Info.EntryLinkTypeId, this.GetSession()), this.Connection);
            }
        }

        private EntryLinkInfo Info
        {
            get { return (EntryLinkInfo)this.BackingObject; }
        }

        /// <summary>
        /// This method adds an entry link between the two entry objects of a certain link type.
        /// </summary>
        /// <param name="source">The LFENtry source to create an entry link from.</param>
        /// <param name="target">The LFEntry target to create an entry link to.</param>
        /// <param name="type">The type of link to create between the source and the target.</param>
        public override void Delete()
        {
            EntryLink.Delete(this.Info, this.GetSession());
        }

        public override void Create(ILFEntry source, ILFEntry target, LFLinkType type)
        {
            // Replaces the empty backing object from the one-argument constructor with the newly
            // created link.
            this.BackingObject = EntryLink.Create(source.GetEntryInfo(), target.GetEntryInfo(), type.Id, type.Description, this.GetSession());
        }
    }
}
