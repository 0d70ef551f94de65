namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents an operation with delegated access.
    /// </summary>
    public class LFDelegatedAccessToken : LFObject
    {
        #region Constructor

        /// <summary>
        /// Initialized a new instance of the <see cref="LFDelegatedAccessToken" /> class. 
        /// </summary>
        /// <param name="userName">The user name of the delegated access token.</param>
        /// <param name="password">The password of the delegated access token.</param>
        /// <param name="connection">The LFConnection object that we are using.</param>
        public LFDelegatedAccessToken(string userName, string password, LFConnection connection) :
            base(null, connection)
        {
            // The token keeps the credentials as plain strings; the base gets a null backing
            // object, so nothing on the SDK side holds them.
            this.UserName = userName;
            this.Password = password;
        }

        #endregion

        /// <summary>
        /// Gets a string representing the user name of the delegated access verification key.
        /// </summary>
        public virtual string UserName { get; protected set; }

        /// <summary>
        /// Gets a string representing the password of the delegated access verification key.
        /// </summary>
        public virtual string Password { get; protected set; }
    }
}
