namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Describes which activities are available on an entry that is being versioned.
    /// </summary>
    public enum LFVersioningActivityType
    {
        /// <summary>
        /// A document is put under Obnevio versioning. A new major version is created with the health status of the entry as the version comment.  The user
        /// who did the action is recorded, as well as the time of creation.  The entry is also set to read-only. 
        /// </summary>
        PutUnderVersionControl = 0,
        /// <summary>
        /// An entry that is being versioned is checked-in.  A new major version of the document is created with the health status used as the version comment.  The 
        /// user that performed the activity and the time of creation are recorded.  The electronic document for the previously checked-in version is replaced with the 
        /// data of the entry when it is checked out.
        /// </summary>
        CheckIn = 1,
        /// <summary>
        /// An entry that is being versioned is checked-out.  A lock is placed on the entry and all its version history while it is checked out.  The electronic document 
        /// of the entry is downloaded for editing, the name of the user that performed the activity is recorded, and the current state of the entry will be preserved in
        /// the next next checked-in revision.  
        /// </summary>
        CheckOut = 2,
        LabelVersion = 3
    }
}
