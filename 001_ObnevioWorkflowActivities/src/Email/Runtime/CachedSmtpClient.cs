namespace Obnevio.Workflow.Activities.Email.Runtime
{
    using System;
    using System.Net;
    using System.Net.Mail;

    /// <summary>
    /// An SMTP client that keeps its creation and access times so it can be cached.
    /// </summary>
    internal class CachedSmtpClient : SmtpClient
    {
        private DateTime creationTime;
        private DateTime lastAccessTime;
        private string name;

        /// <summary>
        /// Managed cache mail client object.
        /// </summary>
        public CachedSmtpClient()
        {
            // Both times start equal, so a new client counts as accessed at creation.
            this.creationTime = DateTime.UtcNow;
            this.lastAccessTime = this.creationTime;
        }

        /// <summary>
        /// Managed cache mail client object.
        /// </summary>
        /// <param name="host">The host name of the SMTP server.</param>
        public CachedSmtpClient(string host)
            : base(host)
        {
            this.creationTime = DateTime.UtcNow;
            this.lastAccessTime = this.creationTime;
        }

        /// <summary>
        /// Managed cache mail client object.
        /// </summary>
        /// <param name="host">The host name of the SMTP server.</param>
        /// <param name="port">The port on the SMTP server.</param>
        public CachedSmtpClient(string host, int port)
            : base(host, port)
        {
            this.creationTime = DateTime.UtcNow;
            this.lastAccessTime = this.creationTime;
        }

        /// <summary>
        /// The name of the client.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets the creation time of the object.
        /// </summary>
        public DateTime CreationTimeUTC
        {
            get
            {
                return this.creationTime;
            }
        }

        /// <summary>
        /// Gets the last access time of the object.
        /// </summary>
        public DateTime LastAccessTimeUTC
        {
            get
            {
                return this.lastAccessTime;
            }
        }

        /// <summary>
        /// Mark the object as still in use.
        /// </summary>
        internal void Access()
        {
            // Called on each cache hit; maintenance removes a client idle for more than an hour
            // since this time.
            this.lastAccessTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Initializes the client.
        /// </summary>
        /// <param name="options">The server options.</param>
        internal void Initialize(EmailServerOptions options)
        {
            // Pickup settings win over network delivery: IIS pickup first, then a named directory,
            // otherwise SMTP over the network.
            this.EnableSsl = options.UseSSL;
            if (options.UseIISPickup)
            {
                this.DeliveryMethod = SmtpDeliveryMethod.PickupDirectoryFromIis;
            }
            else if (!string.IsNullOrEmpty(options.PickupDirectory))
            {
                this.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                this.PickupDirectoryLocation = options.PickupDirectory;
            }
            else
            {
                this.DeliveryMethod = SmtpDeliveryMethod.Network;
            }

            // Host and Port are overwritten only when set, so values from the constructor are kept
            // otherwise.
            if (!string.IsNullOrEmpty(options.Host))
            {
                this.Host = options.Host;
            }

            if (options.Port > 0)
            {
                this.Port = options.Port;
            }

            this.UseDefaultCredentials = options.UseDefaultAuthentication;
            if (!string.IsNullOrEmpty(options.UserName))
            {
                //// options.UserName contains the domain name, for example, "DOMAIN\\username"
                string username = options.UserName;
                string domain = string.Empty;

                // A name such as "CORP\alice" gives domain "CORP" and user "alice"; a name with
                // two or more backslashes is used whole with no domain.
                if (username != null && username.Contains("\\"))
                {
                    string[] splitFullUserName = username.Split(new char[] { '\\' });
                    if (splitFullUserName.Length == 2)
                    {
                        domain = splitFullUserName[0];
                        username = splitFullUserName[1];
                    }
                }

                // The password may be stored as cipher text and is decrypted here just before
                // building the credential.
                var p = new Obnevio.SecureString(options.Password, options.PasswordIsCipher, "<secure-string-key>");
                if (string.IsNullOrEmpty(domain))
                {
                    Credentials = new NetworkCredential(username, p.Decrypt());
                }
                else
                {
                    Credentials = new NetworkCredential(username, p.Decrypt(), domain);
                }
            }
        }
    }
}
