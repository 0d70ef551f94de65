/*
 * Adapts a repository session to the LFDatabase contract. Nearly every member calls the repository
 * API with the session from GetSession() and wraps the returned info, listing, reader or manager
 * in a matching RA wrapper bound to the same Connection. ServerName is the exception: it is worked
 * out once and cached in a field. RunQuery and RunSearch hand back live readers, so their
 * resources stay open while the caller consumes results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.RepositoryAccess.Activity;
using Obnevio.RepositoryAccess.Data;
using ML = Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    class LFDatabaseRA:LFDatabase
    {
        /// <summary>
        /// Cache for ServerName. It stays null until the first read, and that getter fills it.
        /// </summary>
        private string serverName = null;
        /// <summary>
        /// The body adds nothing beyond the base call. Data later casts BackingObject back to a
        /// Repository.
        /// </summary>
        internal LFDatabaseRA(Obnevio.RepositoryAccess.Repository repository, LFConnection connection)
            : base(repository, connection)
        {

        }

        public override string GUID
        {
            // Reads the Uuid from the repository object behind Data, so it needs no session call.
            get { return Data.Uuid.ToString(); }
        }

        public override string ServerName
        {
            get {
                // Both null and empty count as not yet computed. Once set, the value is never
                // refreshed, so later changes to the registration's server or port are not
                // reflected.
                if (string.IsNullOrEmpty(serverName))
                {
                    RepositoryRegistration reg = this.GetSession().Repository;
                    var server = new Server(this.GetSession());
                    server.Refresh();
                    string name = reg.ServerName;
                    //add port only if it is needed
                    int port = reg.Port;
                    // Ports 80 and 5050 leave the bare server name. Any other port is appended: a
                    // registration with server "srv" and port 8080 yields "srv:8080", while port
                    // 5050 yields "srv".
                    switch (port)
                    {
                        case 80:
                        case 5050:
                            break;
                        default:
                            name = String.Format("{0}:{1}", name, port);
                            break;
                    }
                    serverName = name;
                }
                return serverName;
            }
        }

        public override string DatabaseName
        {
            // Unlike ServerName, this is read from the session's registration on every access.
            get { return this.GetSession().Repository.Name; }
        }

        public override ILFFolder RootFolder
        {
            // Each read builds a new folder wrapper around a fresh root-folder lookup, so two
            // reads never return the same instance.
            get { return new LFFolderRA(ML.Folder.GetRootFolder(this.GetSession()), Connection); }
        }

        public override LFDatabaseOptions Options
        {
            get { return null; }
        }

        /// <summary>
        /// The cast throws InvalidCastException if BackingObject holds anything other than a
        /// Repository.
        /// </summary>
        private Obnevio.RepositoryAccess.Repository Data
        {
            get { return (Obnevio.RepositoryAccess.Repository)BackingObject; }
        }

        /// <summary>
        /// The reader is wrapped and returned together with its connection, which stays open
        /// until the result is disposed.
        /// </summary>
        public override LFQueryResult RunQuery(string queryCommand)
        {
            // The connection is deliberately outside any using block, because LFQueryResultRA
            // receives it and keeps it open for the reader. Only the command is disposed when the
            // block ends, after the reader has been created.
            LfConnection conn = new LfConnection(this.GetSession());
            using(LfCommand comm = conn.CreateCommand())
            {
                comm.CommandText = queryCommand;
                LfDataReader reader = comm.ExecuteReader();
                return new LFQueryResultRA(reader, Connection, conn);
            }
        }

        public override ILFSecurableTrustee LookupDomainAccount(string accountName)
        {
            // The name goes straight to Trustee.GetInfo. GetTrustee(string) and GetTrusteeByName
            // make the identical call.
            var info = ML.Trustee.GetInfo(accountName, this.GetSession());
            return LFSecurableTrusteeRA.CreateTrustee(info, Connection);
        }

        public override ILFSecurableTrustee GetTrustee(int trusteeId)
        {
            var info = ML.Trustee.GetInfo(trusteeId, this.GetSession());
            return LFSecurableTrusteeRA.CreateTrustee(info, Connection);
        }

        public override LFEntryListing GetSingleEntryListing(int entryId, LFEntryListingParams options)
        {
            // options.BackingObject must be an EntryListingSettings or the cast throws. A null
            // options throws before any repository call.
            return new LFEntryListingRA(ML.Entry.OpenEntryListing(entryId, (EntryListingSettings)options.BackingObject, this.GetSession()), Connection);
        }

        public override ILFSecurableTrustee GetTrustee(string name)
        {
            var info = ML.Trustee.GetInfo(name, this.GetSession());
            return LFSecurableTrusteeRA.CreateTrustee(info, Connection);
        }

        public override ILFSecurableTrustee GetTrusteeBySID(string sid)
        {
            // The SecurityIdentifier constructor parses the string form that begins with "S-1-"
            // and throws ArgumentException for malformed input, before the session is touched.
            var info = ML.Trustee.GetInfo(new SecurityIdentifier(sid), this.GetSession());
            return LFSecurableTrusteeRA.CreateTrustee(info, Connection);
        }

        public override ILFSecurableTrustee GetTrusteeByName(string name)
        {
            var info = ML.Trustee.GetInfo(name, this.GetSession());
            return LFSecurableTrusteeRA.CreateTrustee(info, Connection);
        }

        public override LFVolume GetVolumeByID(int id)
        {
            return new LFVolumeRA(ML.Volume.GetInfo(id, this.GetSession()), Connection);
        }

        public override LFVolume GetVolumeByName(string name)
        {
            return new LFVolumeRA(ML.Volume.GetInfo(name, this.GetSession()), Connection);
        }

        public override LFCollection<LFTemplateField> GetAllTemplateFields()
        {
            // Every GetAll* method follows this pattern: the repository enumeration result goes
            // into an LFCollectionRA whose second type argument is the element type that
            // enumeration yields.
            return new LFCollectionRA<LFTemplateField, FieldInfo>(ML.Field.EnumAll(this.GetSession()), Connection);
        }

        public override LFCollection<LFTemplate> GetAllTemplates()
        {
            return new LFCollectionRA<LFTemplate, TemplateInfo>(ML.Template.EnumAll(this.GetSession()), Connection);
        }

        public override LFCollection<object> GetAllExtensions()
        {
            return new LFCollectionRA<object, string>(ML.Repository.GetAllExtensions(this.GetSession()), Connection);
        }

        public override LFCollection<ILFSecurableTrustee> GetAllGroups()
        {
            return new LFCollectionRA<ILFSecurableTrustee, AccountInfo>(Account.EnumGroups(this.GetSession()), Connection);
        }

        public override LFCollection<LFTag> GetAllTags()
        {
            return new LFCollectionRA<LFTag, TagInfo>(Tag.EnumAll(this.GetSession()), Connection);
        }

        public override LFCollection<LFVolume> GetAllVolumes()
        {
            return new LFCollectionRA<LFVolume, VolumeInfo>(Volume.EnumAll(this.GetSession()), Connection);
        }

        public override LFCollection<LFVolume> GetWritableVolumes()
        {
            // Differs from GetAllVolumes only in passing VolumeReaderOptions.ObnevioVolumesOnly to
            // the enumeration.
            return new LFCollectionRA<LFVolume, VolumeInfo>(Volume.EnumAll(VolumeReaderOptions.ObnevioVolumesOnly,this.GetSession()), Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPublicStamps()
        {
            return new LFCollectionRA<LFCommonStamp, StampInfo>(Stamp.EnumPublicStamps(this.GetSession()), Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
        {
            return new LFCollectionRA<LFCommonStamp, StampInfo>(Stamp.EnumPersonalStamps(this.GetSession()), Connection);
        }

        public override LFCollection<LFLinkType> GetAllLinkTypes()
        {
            return new LFCollectionRA<LFLinkType, EntryLinkTypeInfo>(ML.EntryLinkType.EnumAll(this.GetSession()), Connection);
        }

        public override LFLinkType GetLinkTypeById(int id)
        {
            return new LFLinkTypeRA(ML.EntryLinkType.GetInfo(id, this.GetSession()), Connection);
        }

        public override LFTemplate GetTemplateByID(int id)
        {
            return new LFTemplateRA(Template.GetInfo(id, this.GetSession()), Connection);
        }

        public override LFTemplate GetTemplateByName(string name)
        {
            return new LFTemplateRA(Template.GetInfo(name, this.GetSession()), Connection);
        }

        public override LFTemplateField GetTemplateFieldByName(string name)
        {
            return new LFTemplateFieldRA(Field.GetInfo(name, this.GetSession()), Connection);
        }

        public override LFTag GetTagByID(int id)
        {
            return new LFTagRA(Tag.GetInfo(id, this.GetSession()), Connection);
        }

        public override LFTag GetTagByName(string name)
        {
            return new LFTagRA(Tag.GetInfo(name, this.GetSession()), Connection);
        }

        public override ILFEntry GetEntryByGuid(string guid)
        {
            throw WER.NewNotSupportedException();
        }

        public override ILFEntry GetEntryById(int id)
        {
            // Entries go through the LFEntryRA.CreateLFEntry factory rather than a constructor,
            // because the same method must return various ILFEntry implementations. The path
            // overload below works the same way.
            return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(id, this.GetSession()), Connection);
        }

        public override ILFEntry GetEntryByPath(string path)
        {
            return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(path, this.GetSession()), Connection);
        }

        public override LFCollection<ILFSecurableTrustee> GetAllUsers()
        {
            return new LFCollectionRA<ILFSecurableTrustee, AccountInfo>(Account.EnumUsers(this.GetSession()), Connection);
        }

        public override ILFEntry CreateNewEntry(LFEntryType entryType)
        {
            // Each new wrapper is built from the Connection alone, with no repository info behind
            // it.
            switch (entryType)
            {
                case LFEntryType.Document:
                    return new LFDocumentRA(Connection);
                case LFEntryType.Shortcut:
                    return new LFShortcutRA(Connection);
                case LFEntryType.Folder:
                // Series falls through to the folder case, so both Folder and Series produce an
                // LFFolderRA.
                case LFEntryType.Series:
                    return new LFFolderRA(Connection);
                default:
                    throw WER.NewNotSupportedException();
            }
        }

        public override LFEntryLink CreateEntryLink()
        {
            return new LFEntryLinkRA(Connection);
        }

        public override LFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber)
        {
            // Both sequence numbers are passed through as given; the reader receives the range
            // as-is.
            return new LFActivityStreamRA(new ActivityLogReader(startSequenceNumber, endSequenceNumber,this.GetSession()), Connection);
        }

        public override LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending)
        {
            // new Guid throws FormatException for a string that is not a valid GUID. ascending
            // true maps to SortDirection.Ascending, and false to Descending.
            return new LFActivityStreamRA(new ActivityLogReader(
                new Guid(entryGuid),
                ascending ? ML.SortDirection.Ascending : ML.SortDirection.Descending,
                this.GetSession()), Connection);
        }

        public override LFNotificationManager GetNotificationManager()
        {
            return new LFNotificationManagerRA(new ML.Activity.NotificationManager(this.GetSession()), Connection);
        }

        /// <summary>
        /// This is an iterator, so nothing here runs until the caller starts enumerating. The
        /// search, the long operation and the listing stay undisposed across each yield. They are
        /// released when enumeration finishes or the enumerator is disposed, for example by a
        /// foreach that exits early.
        /// </summary>
        public override IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
        {
            using (var search = new ML.Search(this.GetSession(), options.Command))
            {
                // Each of these three settings is applied only when the caller supplied a value,
                // so the search keeps its own default otherwise. A FullTextSearchLimit of 0 or
                // less counts as unset.
                if (!string.IsNullOrEmpty(options.ComparisonCollation))
                {
                    search.ComparisonCollationRule = options.ComparisonCollation;
                }

                if (!string.IsNullOrEmpty(options.DateFormat))
                {
                    search.DateFormat = options.DateFormat;
                }

                if (options.FullTextSearchLimit > 0)
                {
                    search.FullTextSearchResultLimit = options.FullTextSearchLimit;
                }

                // The fuzzy factor and fuzzy type are always assigned, unlike the conditional
                // settings above. The type is converted by EnumRA.ParseFuzzyType.
                search.FuzzyFactor = options.FuzzyValue;
                search.FuzzyType = EnumRA.ParseFuzzyType(options.FuzzyLevel);

                using (var longOperation = search.BeginRun(true))
                {
                    // If the operation reports it is not completed, the iterator ends without
                    // yielding anything, and the caller sees an empty sequence.
                    if (longOperation.IsCompleted)
                    {
                        var searchOptions = new SearchListingSettings();

                        using (var resultListing = search.GetResultListing(searchOptions))
                        {
                            // Rows are yielded in index order. With RowsCount 3, entries for rows
                            // 0, 1 and 2 are produced one per MoveNext.
                            for (int i = 0; i < resultListing.RowsCount; ++i)
                            {
                                yield return LFEntryRA.CreateLFEntry(resultListing.GetEntryInfo(i), Connection);
                            }
                        }
                    }
                }
            }
        }

        public override LFBriefcaseExporter CreateBriefcaseExporter()
        {
            return new LFBriefcaseExporterRA(new BriefcaseExporter(this.GetSession()), Connection);
        }
        
        public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
        {
            throw new System.NotImplementedException();
        }

        public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
        {
            throw new System.NotImplementedException();
        }

        public override LFEntryListingParams CreateEntryListingParams()
        {
            return new LFEntryListingParamsRA(Connection);
        }

        public override LFCertificateStore GetCertificateStore()
        {
            throw WER.NewNotSupportedException();
        }

        public override byte[] GetDocumentManifestById(int documentId)
        {
            throw new System.NotImplementedException();
        }

        public override byte[] GetDocumentManifestByIdAndSignatureList(int documentId, IEnumerable<LFDocumentSignature> targetSignatures)
        {
            throw new System.NotImplementedException();
        }

        public override LFSearchResultListing RunSearchListing(LFSearchOptions searchOptions, LFSearchProgress lFSearchProgress, LFSearchListingParams parameters)
        {
            throw new System.NotImplementedException();
        }

        public override LFSearchListingParams CreateSearchListingParams()
        {
            throw new System.NotImplementedException();
        }

        public override LFCommonStamp GetPublicStampByName(string name)
        {
            throw new System.NotImplementedException();
        }

        public override LFCommonStamp GetPublicStampById(int id)
        {
            throw new System.NotImplementedException();
        }

        public override LFTemplateField CreateNewTemplateField()
        {
            // The FieldInfo is constructed empty; nothing here writes it to the repository.
            FieldInfo newFieldInfo = new FieldInfo();            
            return new LFTemplateFieldRA(newFieldInfo, Connection);
        }

        public override LFCommonStamp CreateNewCommonStamp()
        {
            throw new System.NotImplementedException();
        }

        public override LFJournal CreateJournal()
        {
            throw new System.NotImplementedException();
        }
        
        public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
        {
            // Built from the Connection only, without a session call, unlike most members here.
            return new LFBusinessProcessDatabaseRA(this.Connection);
        }

        public override int GetNotificationPort()
        {
            // Read from the registration on every call; nothing is cached, unlike ServerName.
            RepositoryRegistration reg = this.GetSession().Repository;
            return reg.NotificationsPort;
        }

        public override LFAccountReference CreateAccountReference(string trustee)
        {
            // The trustee string and the current session are both handed to AccountReference, and
            // the result is wrapped for the caller.
            return new LFAccountReferenceRA(new AccountReference(trustee, this.GetSession()), Connection);
        }

        public override LFEntryAccessRule CreateEntryAccessRule(LFAccountReference account, LFAccessRight entryRights, LFEntryAceScope scope, AccessControlType type)
        {
            // account must be backed by an AccountReference, such as one from
            // CreateAccountReference, or the cast throws. Rights and scope go through ToRA, and
            // the original account wrapper is passed along too.
            return new LFEntryAccessRuleRA(new EntryAccessRule((AccountReference)account.BackingObject, entryRights.ToRA(), scope.ToRA(), type), account, Connection);
        }

        public override LFEntryAccessRule CreateEntryAccessRule(NTAccount ntAccount, LFAccessRight entryRights, LFEntryAceScope scope, AccessControlType type)
        {
            // Same as the overload above, but the NTAccount goes directly to EntryAccessRule with
            // no cast, and that NTAccount is also passed to the wrapper.
            return new LFEntryAccessRuleRA(new EntryAccessRule(ntAccount, entryRights.ToRA(), scope.ToRA(), type), ntAccount, Connection);
        } 
    }
}
