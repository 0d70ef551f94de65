using System;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Class that wraps the EntryLinkTypeInfo class from Obnevio.RepositoryAccess.
    /// </summary>
    internal class LFLinkTypeRA : LFLinkType
    {
        /// <summary>
        /// This method initializes an instance of the LFLinkType class.
        /// <param name="info">
        /// EntryLinkTypeInfo object that has already been instantiated.
        /// </param>
        /// </summary>
        internal LFLinkTypeRA(EntryLinkTypeInfo info, LFConnection connection)
            : base(info, connection) { }

        /// <summary>
        /// This property gets or sets the text that describes the relationship between the source entry and the target entry.
        /// </summary>
        public override string SourceName
        {
            get { return Info.SourceLabel; }
            // Label changes stay local until Update saves them.
            set { Info.SourceLabel = value; }
        }

        /// <summary>
        /// This property gets or sets the text that describes the relationship between the target entry and the source entry.
        /// </summary>
        public override string TargetName
        {
            get { return Info.TargetLabel; }
            set { Info.TargetLabel = value; }
        }

        /// <summary>
        /// This property returns the ID of the entry link type.
        /// </summary>
        public override int Id
        {
            get { return Info.Id; }
        }

        /// <summary>
        /// This property gets or sets the description of this Entry Link Type.  
        /// </summary>
        public override string Description
        {
            get { return Info.Description; }
            set { Info.Description = value; }
        }

        private EntryLinkTypeInfo Info
        {
            get { return (EntryLinkTypeInfo)this.BackingObject; }
        }

        /// <summary>
        /// This method deletes the current LFLinkType element.  The current LFLinkType element cannot be used once it is deleted.
        /// </summary>
        public override void Delete()
        {
            // The wrapper must not be used after this call.
            Info.Delete();
        }

        /// <summary>
        /// This method updates the backing object to the repository.
        /// </summary>
        public override void Update()
        {
            // Saves the label and description changes.
            Info.Save();
        }
    }
}
