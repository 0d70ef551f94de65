/*
 * Looks up a repository entry by ID or GUID and reports where it is now, or who deleted it, as an
 * EntryResolverResults object. Every ResolveEntry overload leads to the one taking a
 * ConnectionInfo. The loose-argument overloads build a ConnectionProfile; the profile overloads
 * convert it with ToConnectionInfo and choose the LfsoVersion, RepositoryAccess102 unless given.
 * The final overload opens an LFConnection and searches by entry ID, then by GUID, then through
 * the audit trail for a delete activity with that GUID. Exceptions raised while connecting or
 * searching are caught and returned as an ErrorResolverResult.
 */
namespace Obnevio.Connection.Utilities
{
    using System;
    using System.Runtime.CompilerServices;
    using Obnevio.Connection;
    using Obnevio.Connection.Lfso;
    using Obnevio.RepositoryAccess;

    /// <summary>
    /// Provides methods for resolving a <see cref="EntryResolverItem" />
    /// </summary>
    public static class EntryResolver
    {
        /// <summary>
        /// Resolves the entry using the username and password provided.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <param name="entryInfo">The entry to resolve.</param>
        /// <returns>A <see cref="EntryResolverResults"/> object representing the results of the resolution.</returns>
        public static EntryResolverResults ResolveEntry(string user, string password, EntryResolverItem entryInfo)
        {
            // A default ConnectionProfile has Windows authentication off, so the given user and
            // password are what the connection uses; ApplicationName stays null.
            ConnectionProfile profile = new ConnectionProfile();
            profile.Server = entryInfo.Server;
            profile.Repository = entryInfo.Repository;
            profile.User = user;
            profile.Password = password;
            return EntryResolver.ResolveEntry(profile, entryInfo);
        }

        /// <summary>
        /// Resolves the entry using the username and password provided.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <param name="entryInfo">The entry to resolve.</param>
        /// <returns>A <see cref="EntryResolverResults"/> object representing the results of the resolution.</returns>
        public static EntryResolverResults ResolveEntry(string user, SecureString password, EntryResolverItem entryInfo)
        {
            ConnectionProfile profile = new ConnectionProfile();
            profile.Server = entryInfo.Server;
            profile.Repository = entryInfo.Repository;
            profile.User = user;
            // The secure password is decrypted to plain text and stored through the Password
            // setter.
            profile.Password = password.Decrypt();
            return EntryResolver.ResolveEntry(profile, entryInfo);
        }

        /// <summary>
        /// Resolves the entry.
        /// </summary>
        /// <param name="server">The server containing the entry.</param>
        /// <param name="repository">The repository containing the entry.</param>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <param name="entryId">The ID of the entry.</param>
        /// <param name="entryGuid">The unique ID of the entry.</param>
        /// <param name="applicationName">Name of the application.</param>
        /// <returns>A <see cref="EntryResolverResults"/> object representing the results of the resolution.</returns>
        public static EntryResolverResults ResolveEntry(string server, string repository, string user, string password, int entryId, string entryGuid, string applicationName)
        {
            ConnectionProfile profile = new ConnectionProfile();
            profile.Server = server;
            profile.Repository = repository;
            profile.User = user;
            profile.Password = password;
            profile.ApplicationName = applicationName;
            // The GUID is passed to the constructor and assigned again through the property; both
            // set the same field.
            EntryResolverItem entryInfo = new EntryResolverItem(entryId, entryGuid, repository, server);
            entryInfo.Guid = entryGuid;
            return EntryResolver.ResolveEntry(profile, entryInfo);
        }

        /// <summary>
        /// Resolves the entry.
        /// </summary>
        /// <param name="profile">The profile which should be used to connect to the repository.</param>
        /// <param name="entryInfo">The <see cref="EntryResolverItem"/> which will be resolved.</param>
        /// <returns>A <see cref="EntryResolverResults"/> object representing the results of the resolution.</returns>
        public static EntryResolverResults ResolveEntry(ConnectionProfile profile, EntryResolverItem entryInfo)
        {
            // Entry-resolution calls that give no version use the RepositoryAccess102 object
            // model, with the application name taken from the profile.
            LfsoVersion version = LfsoVersion.RepositoryAccess102;
            return EntryResolver.ResolveEntry(profile, entryInfo, version, profile.ApplicationName);
        }

        /// <summary>
        /// Resolves the entry.
        /// </summary>
        /// <param name="profile">The profile which should be used to connect to the repository.</param>
        /// <param name="entryInfo">The <see cref="EntryResolverItem"/> which will be resolved.</param>
        /// <param name="version">The version of the LFSO object model to use.</param>
        /// <param name="applicationName">Name of the application to show in audit trail.</param>
        /// <returns>A <see cref="EntryResolverResults"/> object representing the results of the resolution.</returns>
        public static EntryResolverResults ResolveEntry(ConnectionProfile profile, EntryResolverItem entryInfo, LfsoVersion version, string applicationName)
        {
            // Uses the explicit applicationName overload, so a null name is set on the
            // ConnectionInfo rather than skipped.
            ConnectionInfo ci = profile.ToConnectionInfo(applicationName);
            ci.Version = version;
            return EntryResolver.ResolveEntry(ci, entryInfo);
        }

        /// <summary>
        /// Resolves the entry.
        /// </summary>
        /// <param name="info">Information detailing how and where to connect</param>
        /// <param name="entryInfo">The entry to resolve.</param>
        /// <returns>A <see cref="EntryResolverResults"/> object representing the results of the resolution.</returns>
        public static EntryResolverResults ResolveEntry(ConnectionInfo info, EntryResolverItem entryInfo)
        {
            // Replaced by the server's own name once the connection opens, so results after a
            // successful connection report conn.ServerName instead of the requested name.
            string resultServer = info.Server; // In case error occurs, use this server name in the result

            // Stays true until OpenConnection returns, so only exceptions thrown while opening the
            // connection are flagged as connection errors.
            bool connectionFailure = true;

            try
            {
                // Set CheckForTermination = true so that the connection is disposed with repository access is unloaded when the application shuts down    
                info.CheckForTermination = true;
                using (LFConnection conn = LFConnection.OpenConnection(info))
                {
                    // From here on any exception is reported as a non-connection error, including
                    // ones raised when the connection is disposed.
                    connectionFailure = false;
                    resultServer = conn.ServerName;
                    LFDatabase db = conn.Repository;
                    ILFEntry entry = null;
                    try
                    {
                        // Search the repository
                        bool foundEntry = db.TryGetEntryById(entryInfo.EntryId, out entry);

                        // If the entry was not found, but the entry information contains a GUID, try to resolve by GUID
                        if (!foundEntry && !string.IsNullOrEmpty(entryInfo.Guid) && !string.Equals(entryInfo.Guid, Guid.Empty.ToString()))
                        {
                            // The GUID fallback runs only when the ID lookup failed and the GUID
                            // is neither empty nor the all-zero Guid.Empty string.
                            foundEntry = db.TryGetEntryByGuid(entryInfo.Guid, out entry);
                        }

                        if (foundEntry)
                        {
                            // Non-shortcut entries report LFEntryType.Shortcut as the referenced
                            // type; only shortcuts replace it with the type they point to.
                            LFEntryType referencesType = LFEntryType.Shortcut;
                            if (entry.EntryType == LFEntryType.Shortcut)
                            {
                                referencesType = ((ILFShortcut)entry).EntryReferencedType;
                            }

                            // The result's fields are read before the finally block disposes the
                            // entry, so the returned object does not depend on the disposed entry.
                            return new EntryFoundResolverResult(entry.FullPath, entry.ID, entry.EntryType, referencesType, resultServer);
                        }
                    }
                    finally
                    {
                        if (entry != null)
                        {
                            entry.Dispose();
                            entry = null;
                        }
                    }

                    // If we did not find the entry and there is no GUID, then entry not found
                    if (string.IsNullOrEmpty(entryInfo.Guid) || string.Equals(entryInfo.Guid, Guid.Empty.ToString()))
                    {
                        // Without a usable GUID there is nothing to look up in the audit trail, so
                        // the entry is reported as not found.
                        return new EntryResolverResults(EntryResolverResult.EntryNotFound, resultServer);
                    }
                    
                    // Search the audit trail
                    LFActivityStream activityStream = db.GetActivitiesByGUID(entryInfo.Guid, false);
                    try
                    {
                        // Activities are read in stream order and the first DeleteEntry activity
                        // decides the result; each activity is disposed in its finally block, even
                        // the one being returned.
                        while (!activityStream.Eof)
                        {
                            LFActivity activity = activityStream.Next;
                            try
                            {
                                if (activity.Type == LFActivityType.DeleteEntry)
                                {
                                    LFDeleteEntryActivity deleteActivity = (LFDeleteEntryActivity)activity;
                                    LFEntryType entryType = deleteActivity.EntryType;
                                    
                                    // Reports who deleted the entry and the path and type it had,
                                    // taken from the delete activity.
                                    return new EntryDeletedResolverResult(activity.UserName, deleteActivity.EntryPath, entryType, resultServer);
                                }
                            }
                            finally
                            {
                                if (activity != null)
                                {
                                    (activity as IDisposable).Dispose();
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (activityStream != null)
                        {
                            (activityStream as IDisposable).Dispose();
                        }
                    }

                    // The GUID was valid but neither the repository nor its audit trail had a
                    // matching delete, so the entry is not found.
                    return new EntryResolverResults(EntryResolverResult.EntryNotFound, resultServer);
                }
            }
            catch (Exception e)
            {
                // Exceptions recognized by LFSOException.IsLFSOException are wrapped in
                // Connection.LFSOException before being returned; all others are returned
                // unchanged.
                if (LFSOException.IsLFSOException(e))
                {
                    return new ErrorResolverResult(new Connection.LFSOException(e), resultServer, connectionFailure);
                }
                else
                {
                    return new ErrorResolverResult(e, resultServer, connectionFailure);
                }
            }
        }
    }

    /// <summary>
    /// Represents an entry which should be resolved.
    /// </summary>
    public class EntryResolverItem
    {
        /// <summary>
        /// Identifies the entry by server and repository plus the numeric ID and the GUID;
        /// ResolveEntry tries the ID first and falls back to the GUID.
        /// </summary>
        string server, repository;
        int entryId;
        /// <summary>
        /// An empty value or the Guid.Empty string both count as having no GUID, which disables the
        /// GUID and audit-trail lookups.
        /// </summary>
        string guid;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntryResolverItem"/> class.
        /// </summary>
        /// <param name="entryId">The entry ID.</param>
        /// <param name="entryGuid">The entry GUID.</param>
        /// <param name="repository">The repository.</param>
        /// <param name="server">The server.</param>
        public EntryResolverItem(int entryId, string entryGuid, string repository, string server)
        {
            this.entryId = entryId;
            this.guid = entryGuid;
            this.server = server;
            this.repository = repository;
        }

        /// <summary>
        /// Gets or sets the associated server.
        /// </summary>
        /// <value>The server.</value>
        public string Server
        {
            get { return this.server; }
            set { this.server = value; }
        }

        /// <summary>
        /// Gets or sets the name of the associated repository.
        /// </summary>
        /// <value>The name of the repository.</value>
        public string Repository
        {
            get { return this.repository; }
            set { this.repository = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the entry.
        /// </summary>
        /// <value>The ID of the entry.</value>
        public int EntryId
        {
            get { return this.entryId; }
            set { this.entryId = value; }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the entry.
        /// </summary>
        /// <value>The unique identifier of the entry..</value>
        public string Guid
        {
            get { return this.guid; }
            set { this.guid = value; }
        }
    }

    /// <summary>
    /// Represents an error which occurred while resolving an entry.
    /// </summary>
    public class ErrorResolverResult : EntryResolverResults
    {
        private Exception error;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorResolverResult"/> class.
        /// </summary>
        /// <param name="error">The error which occurred.</param>
        /// <param name="server">The server which was used.</param>
        /// <param name="isConnectionError">Indicates whether the failure was caused because the connection failed.</param>
        public ErrorResolverResult(Exception error, string server, bool isConnectionError)
            : base(EntryResolverResult.ResolverError, server)
        {
            // The result status is always ResolverError; Error holds the caught exception, or its
            // LFSOException wrapper.
            this.error = error;
            // Set from ResolveEntry's connectionFailure flag: true only when the exception came
            // before OpenConnection returned.
            IsConnectionError = isConnectionError;
        }

        /// <summary>
        /// Gets the error which was encountered.
        /// </summary>
        /// <value>The error.</value>
        public Exception Error
        {
            get { return this.error; }
        }

        /// <summary>
        /// Returns a value indicating whether the entry resolution failed because the connection could not be made.
        /// </summary>
        /// <value>true if the connection could not be made; false otherwise.</value>
        public bool IsConnectionError { get; private set; }
    }
}
