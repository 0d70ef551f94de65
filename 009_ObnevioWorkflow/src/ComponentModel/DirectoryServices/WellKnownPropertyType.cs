namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    /// <summary>
    /// This enumeration defines the different well known properties recognized by the directory services.
    /// </summary>
    public enum WellKnownPropertyType
    {
        /// <summary>
        /// The user's display name.
        /// </summary>
        DisplayName = 0,

        /// <summary>
        /// The manager associated with a user.
        /// </summary>
        Manager = 1,

        /// <summary>
        /// The user account.
        /// </summary>
        Account = 2,

        /// <summary>
        /// The user identification number.
        /// </summary>
        Id = 3,

        /// <summary>
        /// The user's email address.
        /// </summary>
        Email = 4,

        /// <summary>
        /// The user's home folder.
        /// </summary>
        Folder = 5,

        /// <summary>
        /// A custom field.
        /// </summary>
        Custom = 6
    }
}
