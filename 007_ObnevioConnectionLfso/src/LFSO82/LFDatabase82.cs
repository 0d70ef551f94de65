/*
 * Adapts an LFSO82Lib database COM object to the LFDatabase contract. Most overrides call the
 * backing object through the private LFSO property and wrap the result in an 82-suffixed wrapper
 * that shares the same connection. Lookups, collections and factory methods are thin
 * pass-throughs. ServerName, RunQuery, RunSearch and RunSearchListing carry logic of their own.
 * Both search methods follow one sequence: copy the search options onto a new search object, start
 * it, poll its status with a sleep while it runs, and read results only after completion,
 * releasing the search object in a finally block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LFSO82Lib;
using Obnevio.Workflow;
using System.Threading;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFDatabase82 : LFDatabase
    {
        internal LFDatabase82(LFSO82Lib.ILFDatabase database, LFConnection conn) : base(database, conn) { }

        /// <summary>
        /// Builds the server name and appends ":port" unless the listening port is 80 or 5050. For
        /// example, name srv on port 8080 gives srv:8080, while srv on port 80 gives just srv.
        /// Returns an empty string when the database exposes no server object.
        /// </summary>
        public override string ServerName
        {
            get
            {
                ILFServer server = LFSO.Server;
                if (server != null)
                {
                    string serverName = server.Name;
                    int post = server.ListeningPort;
                    if (post != 80 && post != 5050)
                        serverName = String.Format("{0}:{1}", serverName, post);
                    // The server COM reference is released once its name and port have been read,
                    // so only a plain string leaves this getter.
                    if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
                    server = null;
                    return serverName;
                }
                return string.Empty;
            }
        }
        public override string DatabaseName { get { return LFSO.Name; } }
        public override string GUID { get { return LFSO.GUID; } }
        public override ILFFolder RootFolder { get { return new LFFolder82(LFSO.RootFolder, Connection); } }
        public override LFDatabaseOptions Options { get { return new LFDatabaseOptions82(LFSO.DatabaseOptions, Connection); } }

        /// <summary>
        /// Every override reaches the COM object through this cast; if BackingObject is not an
        /// LFSO82Lib.ILFDatabase, the cast throws InvalidCastException.
        /// </summary>
        private LFSO82Lib.ILFDatabase LFSO { get { return (LFSO82Lib.ILFDatabase)this.BackingObject; } }

        /// <summary>
        /// Starts the query with BeginSearch(true) and reads its status once. Only Search_Complete
        /// produces a result, and that result is also handed the query object. Any other status
        /// disposes the query and returns null, so callers must be ready for null.
        /// </summary>
        public override LFQueryResult RunQuery(string queryCommand)
        {
            ILFQuery query = this.LFSO.CreateQuery();
            query.Command = queryCommand;
            query.BeginSearch(true);
            query.UpdateSearchStatus();
            if (query.SearchStatus == Search_Status.Search_Complete)
                return new LFQueryResult82(query.GetResult(), this.Connection, query);
            query.Dispose();
            return null;
        }

        public override ILFSecurableTrustee LookupDomainAccount(string accountName)
        {
            // The COM result is cast to the trustee interface and handed to the CreateTrustee
            // factory rather than a constructor; the other trustee lookups below follow the same
            // pattern.
            LFSO82Lib.ILFSecurableTrustee trustee = (LFSO82Lib.ILFSecurableTrustee)LFSO.LookupDomainAccount(accountName);
            return LFSecurableTrustee82.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrustee(int trusteeId)
        {
            LFSO82Lib.ILFSecurableTrustee trustee = (LFSO82Lib.ILFSecurableTrustee)LFSO.GetTrusteeByID(trusteeId);
            return LFSecurableTrustee82.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrustee(string name)
        {
            LFSO82Lib.ILFSecurableTrustee trustee = (LFSO82Lib.ILFSecurableTrustee)LFSO.GetTrusteeByName(name);
            return LFSecurableTrustee82.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrusteeBySID(string sid)
        {
            LFSO82Lib.ILFSecurableTrustee trustee = (LFSO82Lib.ILFSecurableTrustee)LFSO.GetTrusteeBySID(sid);
            return LFSecurableTrustee82.CreateTrustee(trustee, Connection);
        }

        /// <summary>
        /// Identical to GetTrustee(string); both end up in the COM GetTrusteeByName call.
        /// </summary>
        public override ILFSecurableTrustee GetTrusteeByName(string name) { return GetTrustee(name); }

        public override LFVolume GetVolumeByID(int id) { return new LFVolume82(this.LFSO.GetVolumeByID(id), this.Connection); }

        public override LFVolume GetVolumeByName(string name) { return new LFVolume82(this.LFSO.GetVolumeByName(name), this.Connection); }

        public override LFCollection<LFTemplateField> GetAllTemplateFields() { return new LFCollection82<LFTemplateField>(this.LFSO.GetAllTemplateFields(), this.Connection); }

        public override LFCollection<LFTemplate> GetAllTemplates() { return new LFCollection82<LFTemplate>(this.LFSO.GetAllTemplates(), this.Connection); }

        public override LFCollection<object> GetAllExtensions() { return new LFCollection82<object>(this.LFSO.GetAllExtensions(), this.Connection); }

        public override LFCollection<LFTag> GetAllTags() { return new LFCollection82<LFTag>(this.LFSO.GetAllTags(), this.Connection); }

        public override LFCollection<ILFSecurableTrustee> GetAllGroups() { return new LFCollection82<ILFSecurableTrustee>(this.LFSO.GetAllGroups(), this.Connection); }

        public override LFCollection<LFVolume> GetAllVolumes() { return new LFCollection82<LFVolume>(this.LFSO.GetAllVolumes(), this.Connection); }

        public override LFTemplate GetTemplateByID(int id) { return new LFTemplate82(this.LFSO.GetTemplateByID(id), this.Connection); }

        public override LFTemplate GetTemplateByName(string name) { return new LFTemplate82(this.LFSO.GetTemplateByName(name), this.Connection); }

        public override LFTemplateField GetTemplateFieldByName(string name) { return new LFTemplateField82(this.LFSO.GetTemplateFieldByName(name), this.Connection); }

        public override LFTag GetTagByID(int id) { return new LFTag82(this.LFSO.GetTagByID(id), this.Connection); }

        public override LFTag GetTagByName(string name) { return new LFTag82(this.LFSO.GetTagByName(name), this.Connection); }

        /// <summary>
        /// Entry lookups go through the CreateLFEntry factory instead of a constructor, unlike the
        /// template, tag and volume lookups above.
        /// </summary>
        public override ILFEntry GetEntryByGuid(string guid) { return LFEntry82.CreateLFEntry(LFSO.GetEntryByGUID(guid), this.Connection); }
        public override ILFEntry GetEntryById(int id) { return LFEntry82.CreateLFEntry(this.LFSO.GetEntryByID(id), this.Connection); }
        public override ILFEntry GetEntryByPath(string path) { return LFEntry82.CreateLFEntry(this.LFSO.GetEntryByPath(path), this.Connection); }

        public override LFCollection<ILFSecurableTrustee> GetAllUsers() { return new LFCollection82<ILFSecurableTrustee>(this.LFSO.GetAllUsers(), this.Connection); }

        public override LFCollection<LFVolume> GetWritableVolumes() { return new LFCollection82<LFVolume>(this.LFSO.GetWritableVolumes(), this.Connection); }

        /// <summary>
        /// Returns a new wrapper built from the connection alone, with no COM object passed in. A
        /// Series request gets the same folder wrapper as a Folder request. Any other entry type
        /// throws an invalid-operation error that carries the requested type.
        /// </summary>
        public override ILFEntry CreateNewEntry(LFEntryType entryType)
        {
            switch (entryType)
            {
                case LFEntryType.Document:
                    return new LFDocument82(this.Connection);
                case LFEntryType.Folder:
                case LFEntryType.Series:
                    return new LFFolder82(this.Connection);
                case LFEntryType.Shortcut:
                    return new LFShortcut82(this.Connection);
                default:
                    throw WER.NewInvalidOperationException(WFErr.UnsupportedEntryType, entryType);
            }
        }

        /// <summary>
        /// Creates a fresh COM link object locally rather than fetching one from the database;
        /// CreateNewTemplateField and CreateNewCommonStamp do the same.
        /// </summary>
        public override LFEntryLink CreateEntryLink() { return new LFEntryLink82(new LFSO82Lib.LFEntryLinkClass(), this.Connection); }

        public override LFCollection<LFCommonStamp> GetAllPublicStamps()
        {
            return new LFCollection82<LFCommonStamp>(LFSO.GetAllPublicStamps(), this.Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
        {
            return new LFCollection82<LFCommonStamp>(LFSO.GetAllPersonalStamps(), this.Connection);
        }

        public override LFCollection<LFLinkType> GetAllLinkTypes() { return new LFCollection82<LFLinkType>(LFSO.GetAllLinkTypes(), Connection); }

        public override LFLinkType GetLinkTypeById(int id) { return new LFLinkType82(LFSO.GetLinkTypeByID(id), Connection); }

        public override LFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber)
        {
            return new LFActivityStream82(LFSO.GetActivities(startSequenceNumber, endSequenceNumber), this.Connection);
        }
        public override LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending)
        {
            // ascending true maps to SD_Ascending and false to SD_Descending before the COM call.
            Sort_Direction direction = ascending ? Sort_Direction.SD_Ascending : Sort_Direction.SD_Descending;
            return new LFActivityStream82(LFSO.GetActivitiesByGUID(entryGuid, direction), this.Connection);
        }

        public override LFNotificationManager GetNotificationManager()
        {
            return new LFNotificationManager82(LFSO.GetNotificationManager(), Connection);
        }

        /// <summary>
        /// Because this is an iterator, nothing runs until the caller starts enumerating: the
        /// search is created and polled on the first MoveNext. The finally blocks that release COM
        /// objects run when enumeration ends or the enumerator is disposed, such as when a foreach
        /// loop exits early. Canceled, not-found and failed searches end the sequence with no items
        /// rather than throwing.
        /// </summary>
        public override IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
        {
            ILFSearch searchBriefcase = LFSO.CreateSearch();
            try
            {
                searchBriefcase.Command = options.Command;
                // An empty date format or collation, and a zero or negative limit or timeout,
                // leave the search object's own values untouched.
                if (!String.IsNullOrEmpty(options.DateFormat))
                    searchBriefcase.DateFormat = options.DateFormat;
                if (!String.IsNullOrEmpty(options.ComparisonCollation))
                    searchBriefcase.ComparisonCollation = options.ComparisonCollation;
                if (options.FullTextSearchLimit > 0)
                    searchBriefcase.FullTextSearchLimit = options.FullTextSearchLimit;
                if (options.Timeout > 0)
                    searchBriefcase.Timeout = options.Timeout;
                searchBriefcase.EnableStemming = options.EnableStemming;
                searchBriefcase.IncludeShortcut = options.IncludeShortcuts;
                searchBriefcase.Fuzzy = Enum82.ParseFuzzyType(options.FuzzyLevel);
                // The fuzzy value goes only to the property matching the level; any other level
                // sets just the Fuzzy type above.
                switch (options.FuzzyLevel)
                {
                    case LFFuzzyType.Percentage:
                        searchBriefcase.FuzzyPercent = options.FuzzyValue;
                        break;
                    case LFFuzzyType.LetterNumber:
                        searchBriefcase.FuzzyLetterNum = options.FuzzyValue;
                        break;
                }

                Search_Status status = Search_Status.Search_Failure;
                if (progress != null)
                    progress.StartTime = DateTime.UtcNow;

                // How long to sleep between each monitor cycle.
                TimeSpan sleepCycle = options.SleepCycle;
                bool finished = false;

                searchBriefcase.BeginSearch(false);

                // Loop until the search is complete, the whole thing times out, or the search is canceled.
                do
                {
                    // Only Search_InProgress sleeps between polls; a status not listed in the
                    // switch is polled again at once.
                    status = searchBriefcase.UpdateSearchStatus();

                    switch (status)
                    {
                        case Search_Status.Search_Canceled:
                        case Search_Status.Search_NotFound:
                        case Search_Status.Search_Failure:
                            yield break;
                        case Search_Status.Search_Error:
                            // If ThrowLastError returns instead of throwing, the loop simply polls
                            // again.
                            searchBriefcase.ThrowLastError();
                            break;
                        case Search_Status.Search_Complete:
                            finished = true;
                            break;
                        case Search_Status.Search_InProgress:
                            // Sleep for a while before we check the status again
                            Thread.Sleep(sleepCycle);
                            break;
                    }
                }
                while (!finished && (progress == null || !progress.IsCancelled));

                // finished stays false when the loop ended through progress.IsCancelled, so a
                // cancelled search yields nothing.
                if (finished)
                {
                    int resultCount = 0;
                    ILFCollection results = searchBriefcase.GetSearchHits();
                    try
                    {
                        // Each hit's COM object is released in the inner finally once the caller
                        // resumes after its entry, and the hit collection itself is released after
                        // the loop.
                        foreach (ILFSearchHit result in results)
                        {
                            try
                            {
                                // Cancellation is checked before each hit, so setting IsCancelled
                                // during enumeration stops the sequence at the next item.
                                if (progress != null && progress.IsCancelled)
                                    yield break;

                                ++resultCount;
                                ILFEntry searchResult = LFEntry82.CreateLFEntry(result.Entry, this.Connection);
                                yield return searchResult;
                                // The limit is checked after yielding. With ResultCount 3, the
                                // third entry is returned, and the loop breaks when the caller
                                // asks for a fourth. Zero or a negative value means no limit.
                                if (options.ResultCount > 0 && options.ResultCount <= resultCount)
                                    break;
                            }
                            finally
                            {
                                ReleaseCOMObject(result);
                            }
                        }
                    }
                    finally
                    {
                        ReleaseCOMObject(results);
                    }
                }
            }
            finally
            {
                ReleaseCOMObject(searchBriefcase);
            }
        }

        public override LFBriefcaseExporter CreateBriefcaseExporter()
        {
            return new LFBriefcaseExporter82(LFSO.GetBriefcaseExporter(), this.Connection);
        }

        public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
        {
            return new LFSecuredLDAPAccountCollection82(LFSO.GetAllSecuredLDAPAccounts(), this.Connection);
        }

        /// <summary>
        /// Reads SecuredDomainAccounts as a property, not through a Get call like its neighbours.
        /// </summary>
        public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
        {
            return new LFSecuredDomainAccountCollection82(LFSO.SecuredDomainAccounts, this.Connection);
        }

        public override LFEntryListingParams CreateEntryListingParams()
        {
            return new LFEntryListingParams82(this.Connection);
        }

        /// <summary>
        /// Certificate stores are not supported by this implementation; the call always throws.
        /// </summary>
        public override LFCertificateStore GetCertificateStore() { throw WER.NewNotSupportedException(); }

        public override LFTemplateField CreateNewTemplateField()
        {
            return new LFTemplateField82(new LFSO82Lib.LFTemplateFieldClass(), this.Connection);
        }

        /// <summary>
        /// Reads the notification port from the server object behind the database, cast to
        /// ILFServer.
        /// </summary>
        public override int GetNotificationPort() { return ((ILFServer)this.LFSO.Server).NotificationPort; }

        /// <summary>
        /// Uses the same option setup and polling as RunSearch, but runs eagerly and returns a
        /// single listing instead of a lazy sequence. Returns null when the search is terminated,
        /// times out or is cancelled through progress. Only a completed search builds a listing,
        /// and options.ResultCount is passed along with the listing parameters.
        /// </summary>
        public override LFSearchResultListing RunSearchListing(LFSearchOptions options, LFSearchProgress progress, LFSearchListingParams listingOptions)
        {
            LFSO82Lib.ILFSearch search = this.LFSO.CreateSearch();
            try
            {
                search.Command = options.Command;
                if (!(string.IsNullOrEmpty(options.DateFormat)))
                {
                    search.DateFormat = options.DateFormat;
                }
                if (!(string.IsNullOrEmpty(options.ComparisonCollation)))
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
                search.Fuzzy = Enum82.ParseFuzzyType(options.FuzzyLevel);
                switch (options.FuzzyLevel)
                {
                    case LFFuzzyType.Percentage:
                        search.FuzzyPercent = options.FuzzyValue;
                        break;
                    case LFFuzzyType.LetterNumber:
                        search.FuzzyLetterNum = options.FuzzyValue;
                        break;
                    default:
                        break;
                }

                // The status starts as SEARCH_INITIALIZING, a state the loop re-polls with no
                // sleep.
                LFSO82Lib.Search_Status status = LFSO82Lib.Search_Status.SEARCH_INITIALIZING;
                if (progress != null)
                {
                    progress.StartTime = DateTime.UtcNow;
                }
                System.TimeSpan cycle = options.SleepCycle;
                bool success = false;
                bool stopped = false;

                search.BeginSearch(false);

                // Repeatedly update the status of the search.
                do
                {
                    // Get the current status of the search.
                    status = search.UpdateSearchStatus();

                    switch (status)
                    {
                        case LFSO82Lib.Search_Status.SEARCH_ERROR:
                            // An error occurred, so call ThrowLastError to get the
                            // HRESULT of the failed operation.
                            search.ThrowLastError();
                            // If ThrowLastError does not throw, polling continues.
                            break;
                        case LFSO82Lib.Search_Status.SEARCH_COMPLETED:
                            // The search is complete.
                            success = true;
                            break;
                        case  LFSO82Lib.Search_Status.SEARCH_SEARCHING:
                            // The search is still running, so sleep for some time before calling search.UpdateSearchStatus() again.
                            Thread.Sleep(cycle);
                            break;
                        case LFSO82Lib.Search_Status.SEARCH_TERMINATED:
                        case  LFSO82Lib.Search_Status.SEARCH_TIMEOUT:
                            // The search has timed out or been terminated, so stop polling.
                            stopped = true;
                            break;
                        case LFSO82Lib.Search_Status.SEARCH_INITIALIZING:
                            break;
                    }
                }
                while (!success && !stopped && (progress == null || !progress.IsCancelled));

                if (success)
                {
                    // The search is complete and successful. 
                    var opts = (LFSO82Lib.LFSearchListingParams)listingOptions.BackingObject;
                    // listingOptions must be backed by an LFSO82Lib.LFSearchListingParams, or the
                    // cast above throws. It is read only on success, so a null listingOptions
                    // fails only for a completed search.
                    return new LFSearchResultListing82(search.GetSearchResultListing(opts, options.ResultCount), this.Connection);
                }

                return null;
            }

            finally
            {
                // Runs on every exit path, including after the listing is built and when a search
                // error is thrown.
                ReleaseCOMObject(search);     
            }
        }

        public override LFSearchListingParams CreateSearchListingParams()
        {
            return new LFSearchListingParams82(this.Connection);
        }

        /// <summary>
        /// Passes an empty signature collection to the manifest call and casts the returned value
        /// to a byte array.
        /// </summary>
        public override Byte[] GetDocumentManifestById(int documentId)
        {
            LFSO82Lib.LFDocumentSignatureCollection collection = new LFSO82Lib.LFDocumentSignatureCollectionClass();
            return (Byte[])this.LFSO.GetDocumentManifestByID(documentId, collection);
        }

        /// <summary>
        /// A null targetSignatures produces the same empty collection, and so the same call, as
        /// GetDocumentManifestById.
        /// </summary>
        public override Byte[] GetDocumentManifestByIdAndSignatureList(int documentId, IEnumerable<LFDocumentSignature> targetSignatures)
        {
            LFSO82Lib.LFDocumentSignatureCollection collection = new LFSO82Lib.LFDocumentSignatureCollectionClass();
            if (targetSignatures != null)
            {
                foreach (LFDocumentSignature sig in targetSignatures)
                {
                    // Each signature must be backed by a LFSO82Lib.LFDocumentSignature, or the
                    // cast throws.
                    collection.AddSignature((LFSO82Lib.LFDocumentSignature)sig.BackingObject);
                }
            }
            return (Byte[])this.LFSO.GetDocumentManifestByID(documentId, collection);
        }

        public override LFCommonStamp GetPublicStampById(int id)
        {
            return new LFCommonStamp82(LFSO.GetPublicStampByID(id), this.Connection);
        }

        public override LFCommonStamp GetPublicStampByName(string name)
        {
            return new LFCommonStamp82(LFSO.GetPublicStampByName(name), this.Connection);
        }

        public override LFCommonStamp CreateNewCommonStamp()
        {
            return new LFCommonStamp82(new LFSO82Lib.LFCommonStampClass(), this.Connection);
        }

        public override LFJournal CreateJournal()
        {
            //LFSO82 doesn't have the API for this.
            throw new NotImplementedException();
        }

        public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
        {
            //LFDatabase.BusinessProcessDatabase is only available in 8.2+
            throw new NotImplementedException();
        }
    }
}
