using System;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Class for wrapping the 8.1 MoveEntryActivity. 
    /// </summary>
    internal class LFMoveEntryActivityRA : LFMoveEntryActivity
    {
        /// <summary>
        /// Constructor used when creating an instance of this class
        /// </summary>
        /// <param name="activity">An 8.1 MoveEntryActivity instance. </param>
        /// <param name="connection">LFConnection object that internally holds connection parameters</param>
        internal LFMoveEntryActivityRA(MoveEntryActivity activity, LFConnection connection)
            : base(activity, connection) { }

        private MoveEntryActivity Info
        {
            get
            {
                return (MoveEntryActivity)this.BackingObject;
            }
        }

        /// <summary>
        /// This property returns the destination path of the moved element.
        /// </summary>
        public override string DestEntryPath
        {
            get
            {
                return this.Info.DestinationParentPath;
            }
        }

        /// <summary>
        /// This property returns the parent ID of the destination entry.
        /// </summary>
        public override int DestParentID
        {
            get
            {
                return this.Info.DestinationParentId;
            }
        }
        
        /// <summary>
        /// This property returns the entry that was moved.
        /// </summary>
        public override ILFEntry Entry
        {
            get
            {
                // Fetches the entry again by ID, so it reflects the entry as it is now, not at the
                // time of the move.
                return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(this.Info.EntryId, this.GetSession()), this.Connection);   
            }
        }

        /// <summary>
        /// This property returns the unique id of the entry that was moved.
        /// </summary>
        public override string EntryGUID
        {
            get
            {
                // Formatted with the default Guid.ToString form.
                return this.Info.EntryUuid.ToString();
            }
        }

        /// <summary>
        /// This property returns the ID of the entry that was moved.
        /// </summary>
        public override int EntryID
        {
            get
            {
                return this.Info.EntryId;
            }
        }
        
        /// <summary>
        /// This property returns the type of the moved entry.
        /// </summary>
        public override LFEntryType EntryType
        {
            get
            {
                // Converted from the repository entry type to LFEntryType.
                return this.Info.EntryType.ParseEntryType();
            }
        }

        /// <summary>
        /// This property returns the source path of the moved element.
        /// </summary>
        public override string SourceEntryPath
        {
            get
            {
                return this.Info.SourceParentPath;
            }
        }

        /// <summary>
        /// This property returns the parent ID of the source entry.
        /// </summary>
        public override int SourceParentID
        {
            get
            {
                return this.Info.SourceParentId;
            }
        }

        /// <summary>
        /// This property returns a unique increasing integer for every audit record in the repository.
        /// </summary>
        public override long SequenceNumber
        {
            get
            {
                return this.Info.SequenceNumber;
            }
        }

        /// <summary>
        /// This property returns the SID of the user or group that performed this activity.
        /// </summary>
        public override string SID
        {
            get
            {
                // The raw SID string of whoever performed the move.
                return Info.UserSid.Value;
            }
        }

        /// <summary>
        /// This property returns the type of activity that this class represents. 
        /// </summary>
        public override LFActivityType Type
        {
            get
            {
                // Fixed, since this wrapper only represents move records.
                return LFActivityType.MoveEntry;
            }
        }

        /// <summary>
        /// This property returns the name of the user or group that performed this activity.
        /// </summary>
        public override string UserName
        {
            get
            {
                // Looked up by SID on every read; an account that has since been deleted may fail
                // to resolve.
                return Account.GetInfo(this.Info.UserSid, this.GetSession()).Name;
            }
        }
    }
}
