/*
 * Adapts an LFSO90Lib COM database object to the LFDatabase abstraction. Nearly every member reads
 * the COM object through the private LFSO property and wraps whatever it returns in a matching
 * 90-suffixed wrapper bound to the same connection. Lookups, collections and factory methods are
 * thin pass-throughs. The two search methods work differently: they configure an ILFSearch from
 * LFSearchOptions, start it, and poll its status with a sleep between checks until it completes,
 * fails or the caller's progress object is cancelled, and only then read results. Both search
 * methods release the COM search in a finally block, and RunSearch also releases each hit and the
 * hit collection as it goes. ServerName is the only member that keeps state of its own, caching
 * its computed value in a field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

using LFSO90Lib;

using Obnevio.Connection.Lfso;
using Obnevio.Connection.Lfso.LFSO90;

using Obnevio.Workflow;


namespace Obnevio.Connection.Lfso.LFSO90
{
    #region LFDatabase90 Class

    /// <summary>
    /// Sealed wrapper whose backing object must be an LFSO90Lib.ILFDatabase, because the LFSO
    /// property casts it to that interface on every access.
    /// </summary>
    internal sealed class LFDatabase90 : LFDatabase
    {
        #region Members

        /// <summary>
        /// Holds the formatted server name once it has been computed. Empty means not yet computed,
        /// so an empty result is never cached and the server is queried again on the next read.
        /// </summary>
        private string cachedServerName = string.Empty;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Hands the COM database and the connection to the base class; no state of its own is set
        /// up here.
        /// </summary>
        internal LFDatabase90(LFSO90Lib.ILFDatabase database, LFConnection conn) : base(database, conn)
        {
        }

        #endregion

        #region LFSO Methods

        /// <summary>
        /// Builds host or host:port from the COM server object. For example, name srv with
        /// listening port 8080 gives srv:8080, while port 80 or 5050 gives just srv. After the
        /// first non-empty result the value comes from cachedServerName, so a later change on the
        /// server is not seen by this instance.
        /// </summary>
        public override string ServerName
        {
            get
            {
                if (!string.IsNullOrEmpty(cachedServerName))
                {
                    return cachedServerName;
                }

                // Each read of Server yields a COM reference, which is released below once the
                // name and ports have been copied out.
                var server = LFSO.Server;

                if (server != null)
                {
                    string serverName = server.Name;
                    int sslPort = server.SSLPort;
                    int normalPort = server.ListeningPort;

                    // Ports 80 and 5050 are left off the name; any other listening port is
                    // appended after a colon.
                    switch (normalPort)
                    {
                        case 80:
                        case 5050:
                            break;
                        default:
                            serverName = string.Format("{0}:{1}", serverName, normalPort);
                            break;
                    }

                    // The server reference is released before caching, so later reads return the
                    // cached string without touching the server object at all.
                    if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
                    server = null;

                    cachedServerName = serverName;
                    return serverName;
                }
                // A null server yields an empty name that is not cached, so the next read tries
                // the server again.
                return string.Empty;
            }
        }

        public override string DatabaseName
        {
            get
            {
                return LFSO.Name;
            }
        }

        public override string GUID
        {
            get
            {
                return LFSO.GUID;
            }
        }

        public override ILFFolder RootFolder
        {
            get
            {
                return new LFFolder90(LFSO.RootFolder, this.Connection);
            }
        }

        public override LFDatabaseOptions Options
        {
            get
            {
                return new LFDatabaseOptions90(LFSO.DatabaseOptions, this.Connection);
            }
        }

        /// <summary>
        /// Starts the query with BeginSearch(true) and checks its status exactly once, with no
        /// polling loop. Only a completed query produces a result, and in that case the query
        /// object is handed to LFQueryResult90 along with its result instead of being disposed
        /// here. Otherwise the query is disposed and null is returned, so callers must handle null.
        /// </summary>
        public override LFQueryResult RunQuery(string queryCommand)
        {
            var query = LFSO.CreateQuery();
            query.Command = queryCommand;
            query.BeginSearch(true);
            query.UpdateSearchStatus();

            if (query.SearchStatus == Search_Status.SrchStatusCompleted)
            {
                return new LFQueryResult90(query.GetResult(), Connection, query);
            }

            // Release query
            query.Dispose();
            return null;
        }

        /// <summary>
        /// Each trustee lookup casts the COM result to the LFSO90Lib trustee interface and builds
        /// the wrapper through LFSecurableTrustee90.CreateTrustee rather than a fixed wrapper type.
        /// </summary>
        public override ILFSecurableTrustee LookupDomainAccount(string accountName)
        {
            var trustee = (LFSO90Lib.ILFSecurableTrustee)LFSO.LookupDomainAccount(accountName);
            return LFSecurableTrustee90.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrustee(int trusteeId)
        {
            var trustee = (LFSO90Lib.ILFSecurableTrustee)LFSO.GetTrusteeByID(trusteeId);
            return LFSecurableTrustee90.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrustee(string name)
        {
            var trustee = (LFSO90Lib.ILFSecurableTrustee)LFSO.GetTrusteeByName(name);
            return LFSecurableTrustee90.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrusteeBySID(string sid)
        {
            var trustee = (LFSO90Lib.ILFSecurableTrustee)LFSO.GetTrusteeBySID(sid);
            return LFSecurableTrustee90.CreateTrustee(trustee, Connection);
        }

        /// <summary>
        /// Delegates to GetTrustee(string), so both names behave identically.
        /// </summary>
        public override ILFSecurableTrustee GetTrusteeByName(string name)
        {
            return GetTrustee(name);
        }

        public override LFVolume GetVolumeByID(int id)
        {
            return new LFVolume90(LFSO.GetVolumeByID(id), Connection);
        }

        public override LFVolume GetVolumeByName(string name)
        {
            return new LFVolume90(LFSO.GetVolumeByName(name), Connection);
        }

        /// <summary>
        /// Each GetAll method wraps the COM collection as a whole in LFCollection90 of the matching
        /// wrapper type; no items are read here.
        /// </summary>
        public override LFCollection<LFTemplateField> GetAllTemplateFields()
        {
            return new LFCollection90<LFTemplateField>(LFSO.GetAllTemplateFields(), this.Connection);
        }

        public override LFCollection<LFTemplate> GetAllTemplates()
        {
            return new LFCollection90<LFTemplate>(LFSO.GetAllTemplates(), this.Connection);
        }

        public override LFCollection<object> GetAllExtensions()
        {
            return new LFCollection90<object>(LFSO.GetAllExtensions(), this.Connection);
        }

        public override LFCollection<LFTag> GetAllTags()
        {
            return new LFCollection90<LFTag>(LFSO.GetAllTags(), this.Connection);
        }

        public override LFCollection<ILFSecurableTrustee> GetAllGroups()
        {
            return new LFCollection90<ILFSecurableTrustee>(LFSO.GetAllGroups(), this.Connection);
        }

        public override LFCollection<LFVolume> GetAllVolumes()
        {
            return new LFCollection90<LFVolume>(LFSO.GetAllVolumes(), this.Connection);
        }

        public override LFTemplate GetTemplateByID(int id)
        {
            return new LFTemplate90(LFSO.GetTemplateByID(id), this.Connection);
        }

        public override LFTemplate GetTemplateByName(string name)
        {
            return new LFTemplate90(LFSO.GetTemplateByName(name), this.Connection);
        }

        public override LFTemplateField GetTemplateFieldByName(string name)
        {
            return new LFTemplateField90(LFSO.GetTemplateFieldByName(name), this.Connection);
        }

        public override LFTag GetTagByID(int id)
        {
            return new LFTag90(LFSO.GetTagByID(id), this.Connection);
        }

        public override LFTag GetTagByName(string name)
        {
            return new LFTag90(LFSO.GetTagByName(name), this.Connection);
        }

        /// <summary>
        /// Unlike the template and tag lookups, entry lookups cast the COM result to ILFEntry and
        /// build the wrapper through LFEntry90.CreateLFEntry instead of a fixed wrapper class.
        /// </summary>
        public override ILFEntry GetEntryByGuid(string guid)
        {
            var entry = (LFSO90Lib.ILFEntry)LFSO.GetEntryByGUID(guid);
            return LFEntry90.CreateLFEntry(entry, this.Connection);
        }

        public override ILFEntry GetEntryById(int id)
        {
            var entry = (LFSO90Lib.ILFEntry)LFSO.GetEntryByID(id);
            return LFEntry90.CreateLFEntry(entry, this.Connection);
        }

        public override ILFEntry GetEntryByPath(string path)
        {
            var entry = (LFSO90Lib.ILFEntry)LFSO.GetEntryByPath(path);
            return LFEntry90.CreateLFEntry(entry, this.Connection);
        }

        public override LFCollection<ILFSecurableTrustee> GetAllUsers()
        {
            return new LFCollection90<ILFSecurableTrustee>(LFSO.GetAllUsers(), this.Connection);
        }

        public override LFCollection<LFVolume> GetWritableVolumes()
        {
            return new LFCollection90<LFVolume>(LFSO.GetWritableVolumes(), this.Connection);
        }

        /// <summary>
        /// Creates a new wrapper around the connection only, with no COM entry fetched from the
        /// database. Series and Folder both produce an LFFolder90, and any other entry type throws
        /// through WER with UnsupportedEntryType.
        /// </summary>
        public override ILFEntry CreateNewEntry(LFEntryType entryType)
        {
            switch (entryType)
            {
                case LFEntryType.Document:
                    return new LFDocument90(this.Connection);
                case LFEntryType.Shortcut:
                    return new LFShortcut90(this.Connection);
                case LFEntryType.Series:
                case LFEntryType.Folder:
                    return new LFFolder90(this.Connection);
                default:
                    throw WER.NewInvalidOperationException(WFErr.UnsupportedEntryType, entryType);
            }
        }

        /// <summary>
        /// Wraps a newly constructed COM entry link object rather than one loaded from the
        /// database.
        /// </summary>
        public override LFEntryLink CreateEntryLink()
        {
            return new LFEntryLink90(new LFEntryLinkClass(), this.Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPublicStamps()
        {
            return new LFCollection90<LFCommonStamp>(LFSO.GetAllPublicStamps(), this.Connection);
        }

        public override LFCommonStamp GetPublicStampByName(string name)
        {
            return new LFCommonStamp90(LFSO.GetPublicStampByName(name), this.Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
        {
            return new LFCollection90<LFCommonStamp>(LFSO.GetAllPersonalStamps(), this.Connection);
        }

        public override LFCollection<LFLinkType> GetAllLinkTypes()
        {
            return new LFCollection90<LFLinkType>(LFSO.GetAllLinkTypes(), this.Connection);
        }

        public override LFLinkType GetLinkTypeById(int id)
        {
            return new LFLinkType90(LFSO.GetLinkTypeByID(id), this.Connection);
        }

        public override LFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber)
        {
            return new LFActivityStream90(LFSO.GetActivities(startSequenceNumber, endSequenceNumber), this.Connection);
        }

        /// <summary>
        /// Maps the ascending flag onto the COM sort direction: true gives ascending order of the
        /// entry's activities, and false gives descending order.
        /// </summary>
        public override LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending)
        {
            var dir = ascending ? Sort_Direction.SortDirectionAscending : Sort_Direction.SortDirectionDescending;
            return new LFActivityStream90(LFSO.GetActivitiesByGUID(entryGuid, dir), this.Connection);
        }

        public override LFNotificationManager GetNotificationManager()
        {
            return new LFNotificationManager90(LFSO.GetNotificationManager(), this.Connection);
        }

        /// <summary>
        /// Configures and runs a search, then returns a listing of the results built from
        /// listingOptions and options.ResultCount. It returns null when the caller cancels through
        /// progress before the search completes, and a failure status raises the COM error through
        /// ThrowLastError. The search object is released in the finally block on every path,
        /// including exceptions.
        /// </summary>
        public override LFSearchResultListing RunSearchListing(LFSearchOptions options, LFSearchProgress progress, LFSearchListingParams listingOptions)
        {
            LFSO90Lib.ILFSearch search = LFSO.CreateSearch();

            try
            {
                search.Command = options.Command;

                if (!string.IsNullOrEmpty(options.DateFormat))
                {
                    search.DateFormat = options.DateFormat;
                }

                if (!string.IsNullOrEmpty(options.ComparisonCollation))
                {
                    search.ComparisonCollation = options.ComparisonCollation;
                }

                // Zero or negative limits and timeouts are skipped, as are empty date formats and
                // collations above, so those search settings stay as the COM object already has
                // them.
                if (options.FullTextSearchLimit > 0)
                {
                    search.FullTextSearchLimit = options.FullTextSearchLimit;
                }

                if (options.Timeout > 0)
                {
                    search.Timeout = options.Timeout;
                }

                // Stemming, shortcut inclusion and the fuzzy mode are always assigned, whatever
                // their values.
                search.EnableStemming = options.EnableStemming;
                search.IncludeShortcut = options.IncludeShortcuts;
                search.Fuzzy = Enum90.ParseFuzzyType(options.FuzzyLevel);

                // Only the Percentage and LetterNumber levels pass FuzzyValue to the search; None
                // and Maximum rely on the mode set just above.
                switch (options.FuzzyLevel)
                {
                    case LFFuzzyType.None:
                        break;
                    case LFFuzzyType.Percentage:
                        search.FuzzyPercent = options.FuzzyValue;
                        break;
                    case LFFuzzyType.LetterNumber:
                        search.FuzzyLetterNum = options.FuzzyValue;
                        break;
                    case LFFuzzyType.Maximum:
                        break;
                    default:
                        break;
                }

                var status = Search_Status.SrchStatusNoSearch;

                if (progress != null)
                {
                    // StartTime is recorded in UTC before the search begins, so any time measured
                    // from it covers the whole polling loop.
                    progress.StartTime = DateTime.UtcNow;
                }

                // Make search wait for X millisecond until it gets search results
                TimeSpan sleepCycle = options.SleepCycle;

                var completed = false;

                // The search is started here and then polled below until its status reports
                // completion.
                search.BeginSearch(false);

                // Wait till search is complete
                do
                {
                    // Each pass reads a fresh status. Completed ends the loop, InProgress sleeps
                    // for options.SleepCycle, and Failure raises the COM error. Cancellation
                    // through progress is checked in the loop condition after each pass.
                    status = search.UpdateSearchStatus();

                    switch (status)
                    {
                        case Search_Status.SrchStatusCompleted:
                            completed = true;
                            break;
                        case Search_Status.SrchStatusInProgress:
                            // wait for X milliseconds until next status update
                            Thread.Sleep(sleepCycle);
                            break;
                        case Search_Status.SrchStatusFailure:
                            search.ThrowLastError();
                            break;
                        default:
                            break;
                    }
                } while (!completed && (progress == null || !progress.IsCancelled));

                if (completed)
                {
                    // The cast throws InvalidCastException if listingOptions wraps anything other
                    // than an LFSO90Lib.LFSearchListingParams.
                    var listParams = (LFSO90Lib.LFSearchListingParams)listingOptions.BackingObject;

                    return new LFSearchResultListing90(search.GetSearchResultListing(listParams, options.ResultCount), Connection);
                }

                // The loop exits normally only when completed is set or progress is cancelled, so
                // this path is the cancelled case.
                return null;
            }
            finally
            {
                // Runs on every exit, including the null return and exceptions raised by
                // ThrowLastError.
                ReleaseCOMObject(search);
            }
        }

        /// <summary>
        /// Iterator: nothing, not even the search, runs until enumeration starts. The search is
        /// released only when enumeration finishes or the enumerator is disposed, so callers that
        /// stop early must dispose it. As in RunSearchListing, EnableStemming is applied here.
        /// </summary>
        public override IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
        {
            // The options are applied exactly as in RunSearchListing; the differences lie in how
            // status and results are handled below.
            LFSO90Lib.ILFSearch search = LFSO.CreateSearch();

            try
            {
                search.Command = options.Command;

                if (!string.IsNullOrEmpty(options.DateFormat))
                {
                    search.DateFormat = options.DateFormat;
                }

                if (!string.IsNullOrEmpty(options.ComparisonCollation))
                {
                    search.ComparisonCollation = options.ComparisonCollation;
                }

                if (options.FullTextSearchLimit > 0)
                {
                    search.FullTextSearchLimit = options.FullTextSearchLimit;
                }

                if (options.Timeout > 0)
                {
                    search.Timeout = options.Timeout;
                }

                search.EnableStemming = options.EnableStemming;
                search.IncludeShortcut = options.IncludeShortcuts;
                search.Fuzzy = Enum90.ParseFuzzyType(options.FuzzyLevel);

                switch (options.FuzzyLevel)
                {
                    case LFFuzzyType.None:
                        break;
                    case LFFuzzyType.Percentage:
                        search.FuzzyPercent = options.FuzzyValue;
                        break;
                    case LFFuzzyType.LetterNumber:
                        search.FuzzyLetterNum = options.FuzzyValue;
                        break;
                    case LFFuzzyType.Maximum:
                        break;
                    default:
                        break;
                }

                var status = Search_Status.SrchStatusNoSearch;

                if (progress != null)
                {
                    progress.StartTime = DateTime.UtcNow;
                }

                // Make search wait for X millisecond until it gets search results
                TimeSpan sleepCycle = options.SleepCycle;

                var completed = false;

                search.BeginSearch(false);

                // Wait till search is complete
                do
                {
                    status = search.UpdateSearchStatus();

                    switch (status)
                    {
                        case Search_Status.SrchStatusCompleted:
                            completed = true;
                            break;
                        case Search_Status.SrchStatusInProgress:
                            // wait for X milliseconds until next status update
                            Thread.Sleep(sleepCycle);
                            break;
                        case Search_Status.SrchStatusFailure:
                            search.ThrowLastError();
                            break;
                        default:
                            // Unlike RunSearchListing, any status other than the three handled
                            // ends the enumeration with no entries, and the finally blocks still
                            // release the search.
                            yield break;
                    }
                } while (!completed && (progress == null || !progress.IsCancelled));

                if (completed)
                {
                    // Get hits
                    int hitCurrentCount = 0;
                    // Hits are fetched only after completion, so a cancelled search yields
                    // nothing. The collection is released in its own finally, so leaving the
                    // foreach early, whether by cancellation, by ResultCount or by the consumer
                    // disposing the enumerator, still frees it before the search itself is
                    // released.
                    LFSO90Lib.ILFCollection searchHits = search.GetSearchHits();
                    try
                    {
                        foreach (LFSO90Lib.ILFSearchHit hit in searchHits)
                        {
                            try
                            {
                                // Cancellation is checked before each hit, so entries already
                                // yielded stay with the caller and no further ones are produced.
                                if (progress != null && progress.IsCancelled)
                                {
                                    break;
                                }

                                hitCurrentCount++;

                                yield return LFEntry90.CreateLFEntry((LFSO90Lib.ILFEntry)hit.Entry, Connection);

                                // ResultCount bounds the entries yielded, and zero or less means
                                // no limit. For example, with ResultCount 3 the count reaches 3 on
                                // the third hit, and this check breaks out when the consumer
                                // resumes after receiving it.
                                if (options.ResultCount > 0 && options.ResultCount <= hitCurrentCount)
                                {
                                    break;
                                }
                            }
                            finally
                            {
                                // Each hit is released after its entry has been yielded and the
                                // consumer resumes, or when the enumerator is disposed while
                                // paused at the yield.
                                ReleaseCOMObject(hit);
                            }
                        }
                    }
                    finally
                    {
                        ReleaseCOMObject(searchHits);
                    }
                }
            }
            finally
            {
                // Outermost release, reached after the hit collection has been released or
                // directly when no hits were read.
                ReleaseCOMObject(search);
            }
        }

        public override LFBriefcaseExporter CreateBriefcaseExporter()
        {
            return new LFBriefcaseExporter90(LFSO.GetBriefcaseExporter(), this.Connection);
        }

        public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
        {
            return new LFSecuredLDAPAccountCollection90(LFSO.GetAllSecuredLDAPAccounts(), this.Connection);
        }

        public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
        {
            return new LFSecuredDomainAccountCollection90(LFSO.SecuredDomainAccounts, this.Connection);
        }

        public override LFEntryListingParams CreateEntryListingParams()
        {
            return new LFEntryListingParams90(this.Connection);
        }

        public override LFSearchListingParams CreateSearchListingParams()
        {
            return new LFSearchListingParams90(this.Connection);
        }

        public override LFCertificateStore GetCertificateStore()
        {
            return new LFCertificateStore90(LFSO.CertificateStore, this.Connection);
        }

        /// <summary>
        /// Passes an empty signature collection, so the manifest is requested without naming any
        /// target signatures.
        /// </summary>
        public override byte[] GetDocumentManifestById(int documentId)
        {
            LFSO90Lib.LFDocumentSignatureCollection signColl = new LFSO90Lib.LFDocumentSignatureCollectionClass();
            return (byte[])LFSO.GetDocumentManifestByID(documentId, signColl);
        }

        /// <summary>
        /// Each signature's BackingObject must be an LFSO90Lib.LFDocumentSignature. A null list
        /// sends an empty collection, giving the same request as GetDocumentManifestById.
        /// </summary>
        public override byte[] GetDocumentManifestByIdAndSignatureList(int documentId, IEnumerable<LFDocumentSignature> targetSignatures)
        {
            LFSO90Lib.LFDocumentSignatureCollection signColl = new LFSO90Lib.LFDocumentSignatureCollectionClass();
            if (targetSignatures != null)
            {
                foreach (var signature in targetSignatures)
                {
                    signColl.AddSignature((LFSO90Lib.LFDocumentSignature)signature.BackingObject);
                }
            }

            return (byte[])LFSO.GetDocumentManifestByID(documentId, signColl);
        }

        /// <summary>
        /// Builds a typed activity from cached data for the eight activity types listed. Null data
        /// and any other type are passed to the base implementation.
        /// </summary>
        public override LFActivity GetActivityFromData(LFActivityData activityData)
        {
            if (activityData != null)
            {
                switch (activityData.ActivityType)
                {
                    case LFActivityType.ReleaseEntry:
                        return new LFReleaseEntryActivity90(activityData, this.Connection);
                    case LFActivityType.DeleteEntry:
                        return new LFDeleteEntryActivity90(activityData, this.Connection);
                    case LFActivityType.CreateEntry:
                        return new LFCreateEntryActivity90(activityData, this.Connection);
                    case LFActivityType.RestoreEntry:
                        return new LFRestoreEntryActivity90(activityData, this.Connection);
                    case LFActivityType.CopyEntry:
                        return new LFCopyEntryActivity90(activityData, this.Connection);
                    case LFActivityType.MoveEntry:
                        return new LFMoveEntryActivity90(activityData, this.Connection);
                    case LFActivityType.CreateDocumentSignature:
                        return new LFCreateDocumentSignatureActivity90(activityData, this.Connection);
                    case LFActivityType.Versioning:
                        return new LFVersioningActivity90(activityData, this.Connection);
                    default:
                        break;
                }
            }
            return base.GetActivityFromData(activityData);
        }

        public override LFCommonStamp GetPublicStampById(int id)
        {
            return new LFCommonStamp90(LFSO.GetPublicStampByID(id), this.Connection);
        }

        /// <summary>
        /// Each of these factories wraps a newly constructed COM class instance rather than one
        /// fetched from the database.
        /// </summary>
        public override LFTemplateField CreateNewTemplateField()
        {
            return new LFTemplateField90(new LFTemplateFieldClass(), this.Connection);
        }

        public override LFCommonStamp CreateNewCommonStamp()
        {
            return new LFCommonStamp90(new LFCommonStampClass(), this.Connection);
        }

        public override LFJournal CreateJournal()
        {
            return new LFJournal90(new LFJournalClass(), this.Connection);
        }

        /// <summary>
        /// Requires a server version of at least 8.4, read from the connection's cached server
        /// information. For example, 8.3 or any 7.x throws, while 8.4 or 9.0 passes and the COM
        /// business process database is wrapped.
        /// </summary>
        public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
        {
            LFServerInformation info = this.Connection.CachedServerInformation;
            if ((info.Version.Major < 8) || (info.Version.Major == 8 && info.Version.Minor < 4))
            {
                throw WER.NewInvalidOperationException(678);
            }

            return new LFBusinessProcessDatabase90(LFSO.GetBusinessProcessDatabase(), this.Connection);
        }

        /// <summary>
        /// Reads the port from the COM server object obtained through the database's Server
        /// property, cast to the LFSO90Lib server interface.
        /// </summary>
        public override int GetNotificationPort()
        {
            return ((LFSO90Lib.ILFServer)this.LFSO.Server).NotificationPort;
        }

        #endregion

        /// <summary>
        /// The single place where the base BackingObject is cast to the COM database interface; the
        /// cast throws if the backing object is of another type.
        /// </summary>
        private LFSO90Lib.ILFDatabase LFSO
        {
            get
            {
                return (LFSO90Lib.ILFDatabase)this.BackingObject;
            }
        }
    }

    #endregion
}
