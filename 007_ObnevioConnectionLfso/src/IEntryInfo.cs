namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of an entry info.
    /// </summary>
    public interface IEntryInfo
    {
        /// <summary>
        /// Returns a copy of the access control list (ACL) for this object. This ACL includes all of the explicit Access Control Entries (ACEs) for the object.
        /// </summary>
        LFEntrySecurity GetAccessControl();

        /// <summary>
        /// Saves the entry info.
        /// </summary>
        void Save();

        /// <summary>
        /// Updates the ACL for the object with the explicitly defined ACL.
        /// </summary>
        /// <param name="entryRights">An object that contains the ACL.</param>
        void SetAccessControl(LFEntrySecurity entryRights);

        /// <summary>
        /// Undoes all local changes to the entryInfo object.
        /// </summary>
        void Reset();
    }
}
