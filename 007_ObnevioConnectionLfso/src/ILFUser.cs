namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of a user.
    /// </summary>
    public interface ILFUser : Obnevio.Connection.Lfso.ILFSecurableTrustee, System.IDisposable
    {
        /// <summary>
        /// Gets or sets a value indicating whether the user is disabled
        /// </summary>
        bool Disabled { get; set; }

        /// <summary>
        /// Sets the user password to a new value.
        /// </summary>
        /// <param name="oldPassword">Current user password.</param>
        /// <param name="newPassword">New password to be set.</param>
        void SetAccountPassword(string oldPassword, string newPassword);
    }
}
