/*
 * Finds repositories on a server before a full database connection exists. GetAllDatabases lists
 * registrations through the library Server. The GetDatabaseByName overloads open a temporary
 * Server, search its registrations by name and return a LimitedDatabase wrapper. CreateServer
 * holds the SSL and port rules both lookups share. LimitedDatabase reports the server and
 * repository names, can create a journal and read the notification port, and throws
 * NotSupportedException for every other member.
 */
using Obnevio.RepositoryAccess;
using System;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal sealed class LFApplicationRA : LFApplication
    {
        internal LFApplicationRA(object backingObject) : base(backingObject) { }

        /// <summary>
        /// Server.GetAllRepositories is called statically with no server name; LFCollectionRA wraps
        /// the registrations it returns using this application's connection.
        /// </summary>
        public override LFCollection<LFDatabase> GetAllDatabases()
        {
            return new LFCollectionRA<LFDatabase, RepositoryRegistration>(Server.GetAllRepositories(), Connection);
        }

        /// <summary>
        /// Behaves like the useSSL overload with useSSL false, though CreateServer can still turn
        /// SSL on from ConnectionManager.CreateWithSSL. Names are compared ordinally and
        /// case-insensitively, so "Repo" matches "REPO". The using block disposes the temporary
        /// Server whether a match returns or the search ends.
        /// </summary>
        public override LFDatabase GetDatabaseByName(string server, string database)
        {
            using (Obnevio.RepositoryAccess.Server backingObject = CreateServer(server, false))
            {
                foreach (RepositoryRegistration repository in backingObject.GetRepositories())
                {
                    if (string.Equals(repository.Name, database, StringComparison.OrdinalIgnoreCase))
                    {
                        return new LimitedDatabase(repository, Connection);
                    }
                }
            }

            // Reached only after every registration has been checked without a name match.
            throw new RepositoryAccessException(CrErrorEnum.LFCR_E_REPOSITORY_NOT_FOUND);
        }


        /// <summary>
        /// The returned LimitedDatabase keeps the registration after the Server that listed it has
        /// been disposed at the end of the using block.
        /// </summary>
        public override LFDatabase GetDatabaseByName(string server, string database, bool useSSL)
        {
            using (Obnevio.RepositoryAccess.Server backingObject = CreateServer(server, useSSL))
            {
                foreach (RepositoryRegistration repository in backingObject.GetRepositories())
                {
                    if (string.Equals(repository.Name, database, StringComparison.OrdinalIgnoreCase))
                    {
                        return new LimitedDatabase(repository, Connection);
                    }
                }
            }

            throw new RepositoryAccessException(CrErrorEnum.LFCR_E_REPOSITORY_NOT_FOUND);
        }

        /// <summary>
        /// Builds a library Server for the name, choosing the constructor by whether a port was
        /// parsed.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Server CreateServer(string serverName, bool useSSL = false)
        {
            // The connection is secure when useSSL is set or the global CreateWithSSL flag is
            // true; a null flag counts as false.
            bool isConnectionSecure = useSSL || (ConnectionManager.CreateWithSSL ?? false);

            int port = -1;
            if (ConnectionManager.CreateWithSSL ?? false)
            {
                // The host name is parsed for a port only when CreateWithSSL is true, so a call
                // secured by useSSL alone keeps serverName exactly as given.
                serverName = LFConnection.ParseHostName(serverName, out port);
            }

			// A negative port selects the name-only constructor, with IsConnectionSecure set
			// afterwards. For example, with CreateWithSSL true and a parsed port of 443, the
			// three-argument constructor is used. With CreateWithSSL false or null, port stays -1
			// and the name-only form is used.
			if (port < 0)
            {
                return new Obnevio.RepositoryAccess.Server(serverName) { IsConnectionSecure = isConnectionSecure };
            }

            return new Obnevio.RepositoryAccess.Server(serverName, port, isConnectionSecure);
        }

        /// <summary>
        /// A database handle built from a registration alone. Its name properties read the
        /// registration, CreateJournal builds a journal on the connection, and GetNotificationPort
        /// asks a server opened from the connection's session. Every other member throws
        /// NotSupportedException.
        /// </summary>
        internal class LimitedDatabase : LFDatabase
        {
            internal LimitedDatabase(RepositoryRegistration registration, LFConnection connection) : base(registration, connection) { }

            /// <summary>
            /// GUID, RootFolder and Options throw, so no repository identity, content root or
            /// options are available from this class.
            /// </summary>
            public override string GUID
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public override string ServerName
            {
                get
                {
                    // ServerName and DatabaseName read straight from the registration held as the
                    // backing object.
                    return Registration.ServerName;
                }
            }

            public override string DatabaseName
            {
                get
                {
                    return Registration.Name;
                }
            }

            public override ILFFolder RootFolder
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public override LFDatabaseOptions Options
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// The constructor passes a RepositoryRegistration to the base, and this property casts
            /// the backing object back to that type.
            /// </summary>
            private RepositoryRegistration Registration
            {
                get
                {
                    return (RepositoryRegistration)BackingObject;
                }
            }

            public override LFQueryResult RunQuery(string queryCommand)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Trustee lookups by account, id, name or SID all throw, so this class cannot resolve
            /// security principals.
            /// </summary>
            public override ILFSecurableTrustee LookupDomainAccount(string accountName)
            {
                throw new NotSupportedException();
            }

            public override ILFSecurableTrustee GetTrustee(int trusteeId)
            {
                throw new NotSupportedException();
            }

            public override ILFSecurableTrustee GetTrustee(string name)
            {
                throw new NotSupportedException();
            }

            public override ILFSecurableTrustee GetTrusteeBySID(string sid)
            {
                throw new NotSupportedException();
            }

            public override ILFSecurableTrustee GetTrusteeByName(string name)
            {
                throw new NotSupportedException();
            }

            public override LFVolume GetVolumeByID(int id)
            {
                throw new NotSupportedException();
            }

            public override LFVolume GetVolumeByName(string name)
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFTemplateField> GetAllTemplateFields()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFTemplate> GetAllTemplates()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<object> GetAllExtensions()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<ILFSecurableTrustee> GetAllGroups()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFTag> GetAllTags()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFVolume> GetAllVolumes()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFVolume> GetWritableVolumes()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFCommonStamp> GetAllPublicStamps()
            {
                throw new NotSupportedException();
            }

            public override LFCommonStamp GetPublicStampByName(string name)
            {
                throw new NotSupportedException();
            }

            public override LFCommonStamp GetPublicStampById(int id)
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
            {
                throw new NotSupportedException();
            }

            public override LFCollection<LFLinkType> GetAllLinkTypes()
            {
                throw new NotSupportedException();
            }

            public override LFLinkType GetLinkTypeById(int id)
            {
                throw new NotSupportedException();
            }

            public override LFTemplate GetTemplateByID(int id)
            {
                throw new NotSupportedException();
            }

            public override LFTemplate GetTemplateByName(string name)
            {
                throw new NotSupportedException();
            }

            public override LFTemplateField GetTemplateFieldByName(string name)
            {
                throw new NotSupportedException();
            }

            public override LFTag GetTagByID(int id)
            {
                throw new NotSupportedException();
            }

            public override LFTag GetTagByName(string name)
            {
                throw new NotSupportedException();
            }

            public override ILFEntry GetEntryByGuid(string guid)
            {
                throw new NotSupportedException();
            }

            public override ILFEntry GetEntryById(int id)
            {
                throw new NotSupportedException();
            }

            public override ILFEntry GetEntryByPath(string path)
            {
                throw new NotSupportedException();
            }

            public override LFCollection<ILFSecurableTrustee> GetAllUsers()
            {
                throw new NotSupportedException();
            }

            public override ILFEntry CreateNewEntry(LFEntryType entryType)
            {
                throw new NotSupportedException();
            }

            public override LFEntryLink CreateEntryLink()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Both activity-stream methods throw, so activity logs cannot be read through this
            /// class.
            /// </summary>
            public override LFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber)
            {
                throw new NotSupportedException();
            }

            public override LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending)
            {
                throw new NotSupportedException();
            }

            public override LFNotificationManager GetNotificationManager()
            {
                throw new NotSupportedException();
            }

            public override System.Collections.Generic.IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
            {
                throw new NotSupportedException();
            }

            public override LFSearchResultListing RunSearchListing(LFSearchOptions searchOptions, LFSearchProgress progress, LFSearchListingParams parameters)
            {
                throw new NotSupportedException();
            }

            public override LFBriefcaseExporter CreateBriefcaseExporter()
            {
                throw new NotSupportedException();
            }

            public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
            {
                throw new NotSupportedException();
            }

            public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
            {
                throw new NotSupportedException();
            }

            public override LFEntryListingParams CreateEntryListingParams()
            {
                throw new NotSupportedException();
            }

            public override LFSearchListingParams CreateSearchListingParams()
            {
                throw new NotSupportedException();
            }

            public override LFCertificateStore GetCertificateStore()
            {
                throw new NotSupportedException();
            }

            public override byte[] GetDocumentManifestById(int documentId)
            {
                throw new NotSupportedException();
            }

            public override byte[] GetDocumentManifestByIdAndSignatureList(int documentId, System.Collections.Generic.IEnumerable<LFDocumentSignature> targetSignatures)
            {
                throw new NotSupportedException();
            }

            public override LFTemplateField CreateNewTemplateField()
            {
                throw new NotSupportedException();
            }

            public override LFCommonStamp CreateNewCommonStamp()
            {
                throw new NotSupportedException();
            }

            public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Passes null as the backing object, so the journal is tied only to the connection and
            /// not to a library object.
            /// </summary>
            public override LFJournal CreateJournal()
            {
                return new LFJournalRA(null, Connection);
            }

            /// <summary>
            /// Opens a short-lived Server from the connection's session and calls Refresh before
            /// NotificationsPort is read. The using block disposes the Server once the value has
            /// been returned.
            /// </summary>
            public override int GetNotificationPort()
            {
                using (Obnevio.RepositoryAccess.Server server = new Obnevio.RepositoryAccess.Server(Extensions.GetSession(this)))
                {
                    server.Refresh();
                    return server.NotificationsPort;
                }
            }
        }
    }
}
