/*
 * Adapts a version-8.3 LFSO repository database object to the common LFDatabase contract used by
 * the rest of the connection layer. Nearly every member reads the typed LFSO view of the backing
 * object, calls one LFSO83Lib method and wraps the returned COM object in a matching "83" wrapper
 * that shares this instance's connection. The two search methods copy an LFSearchOptions into a
 * new LFSO search, start it, and poll its status until it completes, stops or is cancelled. Only
 * after that do they read results, and they release the search in a finally block. The options
 * wrapper converts activity types to and from the LFSO83 enums. The delete-activity wrapper
 * answers each property from cached activity data when it has any, and otherwise from the live
 * LFSO activity.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obnevio.Workflow;
using Obnevio.RepositoryAccess;
using System.Security.AccessControl;
using System.Security.Principal;

#pragma warning disable 1591
#pragma warning disable 618

namespace Obnevio.Connection.Lfso.LFSO83
{
#pragma warning disable 1591
    /// <summary>
    /// Database facade for the 8.3 library. It keeps no state of its own beyond what the base class
    /// holds (the backing LFSO database and the connection), so each property or method call goes
    /// straight to the COM object.
    /// </summary>
    internal sealed class LFDatabase83 : LFDatabase
    {
        internal LFDatabase83(LFSO83Lib.ILFDatabase database,
            LFConnection conn): base(database, conn)
        {
           
        }
        /// <summary>
        /// Builds a display name for the server from its name and listening port. It returns an
        /// empty string when the database reports no server object.
        /// </summary>
        public override string ServerName
	    {
            get
            {
                LFSO83Lib.ILFServer server = this.LFSO.Server;
                if (server != null)
                {
                    string name = server.Name;
                    int port = server.ListeningPort;
                    // The port is appended only when it is neither 80 nor 5050. For example, name
                    // "srv" with port 8080 gives "srv:8080", while port 80 gives just "srv".
                    switch (port)
                    {
                        case 80:
                        case 5050:
                            break;
                        default:
                            name = String.Format("{0}:{1}", name, port);
                            break;
                    }
                    // The server COM object is fetched fresh on each get, so it is released here
                    // once its name and port have been copied into managed values. This keeps a
                    // reference from being held until finalization.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(server)) System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
                    server = null;
                    return name;
                }
                return String.Empty;
            }
	    }
        public override string DatabaseName
	    {
            get { return this.LFSO.Name; }
	    }
        public override string GUID
        {
            get { return this.LFSO.GUID; }
        }
        /// <summary>
        /// A new folder wrapper is created on every read, so two reads return distinct wrapper
        /// objects around the root folder.
        /// </summary>
        public override ILFFolder RootFolder
	    {
            get { return new LFFolder83(this.LFSO.RootFolder, this.Connection); }
	    }
        public override LFDatabaseOptions Options
	    {
            get { return new LFDatabaseOptions83(this.LFSO.DatabaseOptions, this.Connection); }
	    }

        /// <summary>
        /// Typed view of the base class's BackingObject. The direct cast throws
        /// InvalidCastException rather than yielding null if the backing object is some other type.
        /// </summary>
        private LFSO83Lib.ILFDatabase LFSO
        {
            get { return (LFSO83Lib.ILFDatabase)this.BackingObject; }
        }

        /// <summary>
        /// Starts the query and reads its status exactly once. Any status other than completed at
        /// that single check makes the method dispose the query and return null. There is no
        /// polling here, unlike the search methods below.
        /// </summary>
        public override LFQueryResult RunQuery(string queryCommand)
        {
            LFSO83Lib.ILFQuery query = this.LFSO.CreateQuery();
            query.Command = queryCommand;
            query.BeginSearch(true);
            query.UpdateSearchStatus();
            if (query.SearchStatus == LFSO83Lib.Search_Status.SEARCH_COMPLETED)
            {
                // The query itself is handed to the result wrapper along with its result set. The
                // query is not disposed on this path, so its lifetime passes to the returned
                // LFQueryResult83.
                return new LFQueryResult83(query.GetResult(), this.Connection, query);
            }

            query.Dispose();
            return null;
        }

        /// <summary>
        /// The LFSO call returns an untyped object that is cast to the securable-trustee interface.
        /// LFSecurableTrustee83.CreateTrustee then chooses the managed wrapper.
        /// </summary>
        public override ILFSecurableTrustee LookupDomainAccount(string accountName)
        {
            LFSO83Lib.ILFSecurableTrustee trustee = 
                (LFSO83Lib.ILFSecurableTrustee)LFSO.LookupDomainAccount(accountName);

            return LFSecurableTrustee83.CreateTrustee(trustee, this.Connection);
        }

        public override ILFSecurableTrustee GetTrustee(int trusteeId)
        {
            var trustee = (LFSO83Lib.ILFSecurableTrustee)this.LFSO.GetTrusteeByID(trusteeId);
            return LFSecurableTrustee83.CreateTrustee(trustee, this.Connection);
        }

        public override ILFSecurableTrustee GetTrustee(string name)
        {
            var trustee = (LFSO83Lib.ILFSecurableTrustee)LFSO.GetTrusteeByName(name);
            return LFSecurableTrustee83.CreateTrustee(trustee, this.Connection);
        }

        public override ILFSecurableTrustee GetTrusteeBySID(string sid)
        {
            var trustee = (LFSO83Lib.ILFSecurableTrustee)LFSO.GetTrusteeBySID(sid);
            return LFSecurableTrustee83.CreateTrustee(trustee, this.Connection);
        }

        /// <summary>
        /// Same lookup as GetTrustee(string); kept as a separate override so both names reach the
        /// same LFSO GetTrusteeByName call.
        /// </summary>
        public override ILFSecurableTrustee GetTrusteeByName(string name)
        {
            return this.GetTrustee(name);
        }

        public override LFVolume GetVolumeByID(int id)
        {
            return new LFVolume83(this.LFSO.GetVolumeByID(id), this.Connection);
        }

        public override LFVolume GetVolumeByName(string name)
        {
            return new LFVolume83(this.LFSO.GetVolumeByName(name), this.Connection);
        }

        /// <summary>
        /// Collections are wrapped lazily as LFCollection83 over the LFSO collection. The type
        /// argument only fixes the element type the wrapper exposes; no items are copied here.
        /// </summary>
        public override LFCollection<LFTemplateField> GetAllTemplateFields()
        {
            return new LFCollection83<LFTemplateField>(this.LFSO.GetAllTemplateFields(), this.Connection);
        }

        public override LFCollection<LFTemplate> GetAllTemplates()
        {
            return new LFCollection83<LFTemplate>(this.LFSO.GetAllTemplates(), this.Connection);
        }

        public override LFCollection<Object> GetAllExtensions()
        {
            return new LFCollection83<Object>(this.LFSO.GetAllExtensions(), this.Connection);
        }

        public override LFCollection<LFTag> GetAllTags()
        {
            return new LFCollection83<LFTag>(this.LFSO.GetAllTags(), this.Connection);
        }

        public override LFCollection<ILFSecurableTrustee> GetAllGroups()
        {
            return new LFCollection83<ILFSecurableTrustee>(this.LFSO.GetAllGroups(), this.Connection);
        }

        public override LFCollection<LFVolume> GetAllVolumes()
        {
            return new LFCollection83<LFVolume>(this.LFSO.GetAllVolumes(), this.Connection);
        }

        public override LFTemplate GetTemplateByID(int id)
        {
            return new LFTemplate83(this.LFSO.GetTemplateByID(id), this.Connection);
        }

        public override LFTemplate GetTemplateByName(string name)
        {
            return new LFTemplate83(this.LFSO.GetTemplateByName(name), this.Connection);
        }

        public override LFTemplateField GetTemplateFieldByName(string name)
        {
            return new LFTemplateField83(this.LFSO.GetTemplateFieldByName(name), this.Connection);
        }

        public override LFTag GetTagByID(int id)
        {
            return new LFTag83(this.LFSO.GetTagByID(id), this.Connection);
        }

        public override LFTag GetTagByName(string name)
        {
            return new LFTag83(this.LFSO.GetTagByName(name), this.Connection);
        }

        /// <summary>
        /// The LFSO entry is passed to LFEntry83.CreateLFEntry, which picks the concrete entry
        /// wrapper; the three GetEntryBy methods differ only in the LFSO lookup they call.
        /// </summary>
        public override ILFEntry GetEntryByGuid(string guid)
        {
            return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)this.LFSO.GetEntryByGUID(guid), this.Connection);
        }

        public override ILFEntry GetEntryById(int id)
        {
            return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)this.LFSO.GetEntryByID(id), this.Connection);
        }

        public override ILFEntry GetEntryByPath(string path)
        {
            var entry = (LFSO83Lib.ILFEntry)LFSO.GetEntryByPath(path);
            return LFEntry83.CreateLFEntry(entry, this.Connection);
        }

        public override LFCollection<ILFSecurableTrustee> GetAllUsers()
        {
            return new LFCollection83<ILFSecurableTrustee>(LFSO.GetAllUsers(), this.Connection);
        }

        public override LFCollection<LFVolume> GetWritableVolumes()
        {
            return new LFCollection83<LFVolume>(LFSO.GetWritableVolumes(), this.Connection);
        }

        /// <summary>
        /// Creates an unsaved managed entry wrapper of the requested kind, bound to this connection
        /// but not yet to any LFSO object.
        /// </summary>
        public override ILFEntry CreateNewEntry(LFEntryType entryType)
        {
            switch (entryType)
            {
                case LFEntryType.Document:
                    return new LFDocument83(this.Connection);
                case LFEntryType.Shortcut:
                    return new LFShortcut83(this.Connection);
                case LFEntryType.Folder:
                // A series request produces the same folder wrapper as a folder request.
                case LFEntryType.Series:
                    return new LFFolder83(this.Connection);
                default:
                    break;
            }

            // Any entry type not listed above, including future enum values, ends here with an
            // unsupported-entry-type InvalidOperationException.
            throw WER.NewInvalidOperationException(WFErr.UnsupportedEntryType, entryType);
        }

        /// <summary>
        /// The link is built on a freshly constructed LFSO entry-link object rather than one
        /// obtained from the database.
        /// </summary>
        public override LFEntryLink CreateEntryLink()
        {
            return new LFEntryLink83(new LFSO83Lib.LFEntryLinkClass(), this.Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPublicStamps()
        {
            return new LFCollection83<LFCommonStamp>(LFSO.GetAllPublicStamps(), this.Connection);
        }

        public override LFCommonStamp GetPublicStampByName(string name)
        {
            return new LFCommonStamp83(LFSO.GetPublicStampByName(name), this.Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
        {
            return new LFCollection83<LFCommonStamp>(LFSO.GetAllPersonalStamps(), this.Connection);
        }

        public override LFCollection<LFLinkType> GetAllLinkTypes()
        {
            return new LFCollection83<LFLinkType>(LFSO.GetAllLinkTypes(), this.Connection);
        }

        public override LFLinkType GetLinkTypeById(int id)
        {
            return new LFLinkType83(LFSO.GetLinkTypeByID(id), this.Connection);
        }

        /// <summary>
        /// Both sequence numbers are passed to LFSO unchanged; this method does no range checks.
        /// </summary>
        public override LFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber)
        {
            return new LFActivityStream83(LFSO.GetActivities(startSequenceNumber, endSequenceNumber), this.Connection);
        }

        public override LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending)
        {
            // The boolean is mapped onto the LFSO sort enum: true gives ascending order and false
            // gives descending.
            LFSO83Lib.Sort_Direction sortDirection = ascending ? 
                LFSO83Lib.Sort_Direction.ASCENDING : LFSO83Lib.Sort_Direction.DESCENDING;
            return new LFActivityStream83(LFSO.GetActivitiesByGUID(entryGuid, sortDirection), this.Connection);
        }

        public override LFNotificationManager GetNotificationManager()
        {
            return new LFNotificationManager83(LFSO.GetNotificationManager(), this.Connection);
        }

        /// <summary>
        /// Runs a search to completion and returns one listing page of its results. It returns null
        /// when the search is terminated, times out or is cancelled through progress before it
        /// completes.
        /// </summary>
        public override LFSearchResultListing RunSearchListing(LFSearchOptions options, LFSearchProgress progress, LFSearchListingParams listingOptions)
        {
            LFSO83Lib.ILFSearch search = this.LFSO.CreateSearch();
            try
            {
                search.Command = options.Command;
                // Date format and collation are copied only when non-empty, so a null or empty
                // value leaves the search object's own default in place.
                if (!(string.IsNullOrEmpty(options.DateFormat)))
                {
                    search.DateFormat = options.DateFormat;
                }
                if (!(string.IsNullOrEmpty(options.ComparisonCollation)))
                {
                    search.ComparisonCollation = options.ComparisonCollation;
                }
                // Zero or negative limits and timeouts are treated as unset and are not written to
                // the search.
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
                // The fuzzy mode is always set, but the fuzzy value is written to only one
                // property. Percentage mode writes FuzzyPercent, letter-number mode writes
                // FuzzyLetterNum, and any other level leaves both untouched.
                search.Fuzzy = Enum83.ParseFuzzyType(options.FuzzyLevel);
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

                LFSO83Lib.Search_Status status = LFSO83Lib.Search_Status.SEARCH_INITIALIZING;
                // StartTime is recorded just before the search begins, so a caller can measure
                // elapsed time against it while this thread is polling.
                if (progress != null)
                {
                    progress.StartTime = DateTime.UtcNow;
                }
                // Delay between status polls while the search reports it is still searching.
                System.TimeSpan cycle = options.SleepCycle;
                bool success = false;
                bool stopped = false;

                // The search starts here and the loop below polls it from this thread; the method
                // does not return until the loop ends.
                search.BeginSearch(false);

                // Repeatedly update the status of the search.
                do
                {
                    // Get the current status of the search.
                    status = search.UpdateSearchStatus();

                    switch (status)
                    {
                        case LFSO83Lib.Search_Status.SEARCH_ERROR:
                            // An error occurred, so call ThrowLastError to get the
                            // HRESULT of the failed operation.
                            search.ThrowLastError();
                            break;
                        case LFSO83Lib.Search_Status.SEARCH_COMPLETED:
                            // The search is complete.
                            success = true;
                            break;
                        case  LFSO83Lib.Search_Status.SEARCH_SEARCHING:
                            // The search is still running, so sleep for some time before calling search.UpdateSearchStatus() again.
                            Thread.Sleep(cycle);
                            break;
                        case LFSO83Lib.Search_Status.SEARCH_TERMINATED:
                        case  LFSO83Lib.Search_Status.SEARCH_TIMEOUT:
                            // The search has timed out or been terminated, so stop polling.
                            stopped = true;
                            break;
                        // An initializing status loops again straight away, without the sleep used
                        // for the searching status.
                        case LFSO83Lib.Search_Status.SEARCH_INITIALIZING:
                            break;
                    }
                }
                while (!success && !stopped && (progress == null || !progress.IsCancelled));

                // The loop can also end through progress.IsCancelled, which leaves success false
                // and returns null, the same result as a terminated or timed-out search.
                if (success)
                {
                    // The search is complete and successful. 
                    var opts = (LFSO83Lib.LFSearchListingParams)listingOptions.BackingObject;
                    return new LFSearchResultListing83(search.GetSearchResultListing(opts, options.ResultCount), this.Connection);
                }

                return null;
            }

            finally
            {
                // Runs on every exit path, including exceptions thrown by ThrowLastError, so the
                // search COM object is released whether or not a listing was returned.
                ReleaseCOMObject(search);     
            }
        }

        /// <summary>
        /// Lazy iterator version of the search. Nothing executes, not even CreateSearch, until the
        /// caller begins enumerating. The outer finally runs when enumeration ends or the
        /// enumerator is disposed, including when a foreach stops early.
        /// </summary>
        public override IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
        {
            var search = this.LFSO.CreateSearch();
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
                search.Fuzzy = Enum83.ParseFuzzyType(options.FuzzyLevel);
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

                LFSO83Lib.Search_Status status = LFSO83Lib.Search_Status.SEARCH_INITIALIZING;
                if (progress != null)
                {
                    progress.StartTime = DateTime.UtcNow;
                }
                System.TimeSpan cycle = options.SleepCycle;
                bool success = false;

                // Same option handling and polling as RunSearchListing. The difference is that
                // terminated or timed-out searches leave the iterator directly instead of setting
                // a flag.
                search.BeginSearch(false);

                // Repeatedly update the status of the search.
                do
                {
                    // Get the current status of the search.
                    status = search.UpdateSearchStatus();

                    switch (status)
                    {
                        // As in the listing search, an initializing status just polls again.
                        case LFSO83Lib.Search_Status.SEARCH_INITIALIZING:
                            break;
                        case LFSO83Lib.Search_Status.SEARCH_TERMINATED:
                        case LFSO83Lib.Search_Status.SEARCH_TIMEOUT:
                            // The search is not running, so stop without results.
                            yield break;
                        case LFSO83Lib.Search_Status.SEARCH_ERROR:
                            // An error occurred, so call ThrowLastError to get the
                            // HRESULT of the failed operation.
                            search.ThrowLastError();
                            break;
                        case LFSO83Lib.Search_Status.SEARCH_COMPLETED:
                            // The search is complete.
                            success = true;
                            break;
                        case LFSO83Lib.Search_Status.SEARCH_SEARCHING:
                            // The search is still running, so sleep for some time before calling search.UpdateSearchStatus() again.
                            Thread.Sleep(cycle);
                            break;
                    }
                }
                while (!success && (progress == null || !progress.IsCancelled));

                if (success)
                {
                    // Counts entries already yielded, for the optional ResultCount cap.
                    int count = 0;
                    // The search is complete and successful. 
                    LFSO83Lib.ILFCollection results = search.GetSearchHits();
                    try
                    {
                        foreach (LFSO83Lib.ILFSearchHit hit in results)
                        {
                            try
                            {
                                // Cancellation is checked again for each hit, so a caller can stop
                                // a long result stream between items.
                                if (progress != null && progress.IsCancelled) yield break;
                                ++count;
                                // Execution pauses at this yield until the caller asks for the
                                // next item. The enclosing finally releases the hit at that point,
                                // or when the enumerator is disposed.
                                yield return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)hit.Entry, this.Connection);
                            }
                            finally
                            {
                                ReleaseCOMObject(hit);
                            }
                            // The cap is tested after the hit is released. With ResultCount 3, the
                            // third yield makes count 3 and the loop breaks. A ResultCount of 0 or
                            // less never breaks, so every hit is returned.
                            if (options.ResultCount > 0 && count >= options.ResultCount)
                            {
                                break;
                            }
                        }
                    }
                    finally
                    {
                        // The hit collection is released after the last item or an early exit,
                        // before the search itself is released.
                        ReleaseCOMObject(results);
                    }
                }
            }
            finally
            {
                // The search is disposed and then its COM reference released; both happen on
                // normal completion, early exit and exceptions.
                search.Dispose();
                ReleaseCOMObject(search);
            }
        }

        public override LFBriefcaseExporter CreateBriefcaseExporter()
        {
            return new LFBriefcaseExporter83(this.LFSO.GetBriefcaseExporter(), this.Connection);
        }

        public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
        {
            return new LFSecuredLDAPAccountCollection83(this.LFSO.GetAllSecuredLDAPAccounts(), this.Connection);
        }

        public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
        {
            return new LFSecuredDomainAccountCollection83(this.LFSO.SecuredDomainAccounts, this.Connection);
        }

        public override LFEntryListingParams CreateEntryListingParams()
        {
            return new LFEntryListingParams83(this.Connection);
        }

        public override LFSearchListingParams CreateSearchListingParams()
        {
            return new LFSearchListingParams83(this.Connection);
        }

        public override LFCertificateStore GetCertificateStore()
        {
            return new LFCertificateStore83(this.LFSO.CertificateStore, this.Connection);
        }

        /// <summary>
        /// Requests the manifest with an empty signature collection; the byte array is a cast of
        /// whatever object LFSO returns.
        /// </summary>
        public override Byte[] GetDocumentManifestById(int documentId)
        {
            LFSO83Lib.LFDocumentSignatureCollection collection = new LFSO83Lib.LFDocumentSignatureCollectionClass();
            return (Byte[])this.LFSO.GetDocumentManifestByID(documentId, collection);
        }

        public override Byte[] GetDocumentManifestByIdAndSignatureList(int documentId, IEnumerable<LFDocumentSignature> targetSignatures)
        {
            LFSO83Lib.LFDocumentSignatureCollection collection = new LFSO83Lib.LFDocumentSignatureCollectionClass();
            // A null signature list is treated like an empty one. Each supplied signature must be
            // backed by an LFSO83 LFDocumentSignature, or its cast fails.
            if (targetSignatures != null)
            {
                foreach (LFDocumentSignature sig in targetSignatures)
                {
                    collection.AddSignature((LFSO83Lib.LFDocumentSignature)sig.BackingObject);
                }
            }
            return (Byte[])this.LFSO.GetDocumentManifestByID(documentId, collection);
        }

        /// <summary>
        /// Builds a typed activity from cached activity data without going back to the server. It
        /// covers seven activity types with 8.3 wrappers.
        /// </summary>
        public override LFActivity GetActivityFromData(LFActivityData activityData)
        {
            if (activityData != null)
            {
                switch (activityData.ActivityType)
                {
                    case LFActivityType.ReleaseEntry:
                        return new LFReleaseEntryActivity83(activityData, this.Connection);
                    case LFActivityType.DeleteEntry:
                        return new LFDeleteEntryActivity83(activityData, this.Connection);
                    case LFActivityType.CreateEntry:
                        return new LFCreateEntryActivity83(activityData, this.Connection);
                    case LFActivityType.RestoreEntry:
                        return new LFRestoreEntryActivity83(activityData, this.Connection);
                    case LFActivityType.CopyEntry:
                        return new LFCopyEntryActivity83(activityData, this.Connection);
                    case LFActivityType.MoveEntry:
                        return new LFMoveEntryActivity83(activityData, this.Connection);
                    case LFActivityType.CreateDocumentSignature:
                        return new LFCreateDocumentSignatureActivity83(activityData, this.Connection);
                }
            }
            // Null data, and every activity type without a case above, falls through to the base
            // implementation.
            return base.GetActivityFromData(activityData);
        }

        public override LFCommonStamp GetPublicStampById(int id)
        {
            return new LFCommonStamp83(LFSO.GetPublicStampByID(id), this.Connection);
        }

        /// <summary>
        /// The new field wraps a freshly constructed LFSO template-field object rather than one
        /// fetched from the database; CreateNewCommonStamp follows the same pattern.
        /// </summary>
        public override LFTemplateField CreateNewTemplateField()
        {
            return new LFTemplateField83(new LFSO83Lib.LFTemplateFieldClass(), this.Connection);
        }

        public override LFCommonStamp CreateNewCommonStamp()
        {
            return new LFCommonStamp83(new LFSO83Lib.LFCommonStampClass(), this.Connection);
        }

        public override int GetNotificationPort()
        {
            // Unlike ServerName, this reads the server object without checking it for null or
            // releasing it.
            LFSO83Lib.ILFServer server = this.LFSO.Server;
            return server.NotificationPort;
        }

        /// <summary>
        /// Always throws; callers must not use journals with an 8.3 connection.
        /// </summary>
        public override LFJournal CreateJournal()
        {
            //LFSO83 doesn't have the API for this.
            throw new NotImplementedException();
        }

        public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
        {
            //LFDatabase.BusinessProcessDatabase is only available in 8.2+
            throw new NotImplementedException();
        }
    }

#pragma warning restore 1591
#pragma warning disable 1591
    /// <summary>
    /// Wraps the LFSO database options and translates the write-activity logging settings between
    /// the managed LFActivityType enum and the 8.3 enum through Enum83.
    /// </summary>
    internal class LFDatabaseOptions83 : LFDatabaseOptions
    {
        internal LFDatabaseOptions83(LFSO83Lib.ILFDatabaseOptions options,
            LFConnection connection)
            : base(options, connection)
        {
        }
        private LFSO83Lib.ILFDatabaseOptions Options
        {
            get { return (LFSO83Lib.ILFDatabaseOptions)this.BackingObject; }
        }

        public override void AddEntryWriteActivity(LFActivityType activityType)
        {
            this.Options.AddEntryWriteActivity(Enum83.ToLFSO83(activityType));
        }

        public override void ClearEntryWriteActivities()
        {
            this.Options.ClearEntryWriteActivites();
        }

        public override void RemoveEntryWriteActivity(LFActivityType activity)
        {
            this.Options.RemoveEntryWriteActivity(Enum83.ToLFSO83(activity));
        }

        /// <summary>
        /// Rebuilds the full logged-activity list on each call and scans it linearly, returning on
        /// the first match.
        /// </summary>
        public override bool IsEntryWriteActivityEnabled(LFActivityType activityType)
        {
            foreach (LFActivityType type in this.GetAllEntryWriteActivities())
            {
                if (type == activityType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the LFSO list eagerly into a new List, so the result is a snapshot that later
        /// option changes do not update.
        /// </summary>
        public override IEnumerable<LFActivityType> GetAllEntryWriteActivities()
        {
            List<LFActivityType> logData = new List<LFActivityType>();
            foreach (LFSO83Lib.Activity_Type type in
                this.Options.GetLoggedEntryWriteActivites())
            {
                logData.Add(Enum83.ParseActivityType(type));
            }
            return logData;
        }
    }

#pragma warning restore 1591
#pragma warning restore 1591
    /// <summary>
    /// Delete-entry activity for 8.3 that can be backed either by a live LFSO activity or by cached
    /// LFActivityData.
    /// </summary>
    internal sealed class LFDeleteEntryActivity83 : LFDeleteEntryActivity
    {
        /// <summary>
        /// Live form: CachedData is presumably left unset, so properties read the LFSO activity.
        /// </summary>
        public LFDeleteEntryActivity83(LFSO83Lib.ILFDeleteEntryActivity delete, LFConnection conn)
            : base(delete, conn)
        {
        }

        /// <summary>
        /// Cached form: properties are answered from this data, and only entry lookups go back to
        /// the repository.
        /// </summary>
        internal LFDeleteEntryActivity83(LFActivityData data, LFConnection connection)
            : base(data, connection)
        {
        }

        /// <summary>
        /// Every property below follows the same pattern. When CachedData is non-null it is used,
        /// and the LFSO object is only consulted without it.
        /// </summary>
        public override string EntryGUID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                return this.LFSO.EntryGUID;
            }
        }

        public override int EntryID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                }
                return this.LFSO.EntryID;
            }
        }

        public override string EntryPath
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                return this.LFSO.EntryPath;
            }
        }

        public override LFEntryType EntryType
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<LFEntryType>(LFActivityProperty.EntryType);
                }

                return Enum83.ParseEntryType(this.LFSO.EntryType);
            }
        }

        /// <summary>
        /// From cached data, the target is re-fetched by entry id through the connection's
        /// repository rather than taken from the activity.
        /// </summary>
        public override ILFEntry Target
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    int targetId = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(targetId);
                }
                return LFEntry83.CreateLFEntry((LFSO83Lib.ILFEntry)this.LFSO.Target, this.Connection);
            }
        }

        /// <summary>
        /// With cached data the target id is the same value as EntryID.
        /// </summary>
        public override int TargetID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return this.EntryID;
                }
                return this.LFSO.TargetID;
            }
        }

        /// <summary>
        /// The cached path uses an "as" cast, so it yields null when the looked-up entry is not a
        /// folder.
        /// </summary>
        public override ILFFolder Parent
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    int parentId = data.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                    return this.Connection.Repository.GetEntryById(parentId) as ILFFolder;
                }
                return new LFFolder83(this.LFSO.Parent, this.Connection);
            }
        }

        public override string ParentPath
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.SourcePath);
                }
                return this.LFSO.ParentPath;
            }
        }

        public override int ParentId
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                }
                return this.LFSO.ParentID;
            }
        }

        public override string ParentGuid
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.SourceEntryGuid);
                }
                return this.LFSO.ParentGUID;
            }
        }

        public override long SequenceNumber
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.SequenceNumber;
                }
                return this.LFSO.SequenceNumber;
            }
        }

        public override string SID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.UserSID;
                }
                return this.LFSO.SID;
            }
        }

        /// <summary>
        /// With cached data the name comes from LFActivity.GetCachedUserName instead of the LFSO
        /// object.
        /// </summary>
        public override string UserName
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return LFActivity.GetCachedUserName(this, true);
                }
                return this.LFSO.UserName;
            }
        }

        /// <summary>
        /// Constant for this wrapper, regardless of whether it is backed by cached data or a live
        /// object.
        /// </summary>
        public override LFActivityType Type
        {
            get { return LFActivityType.DeleteEntry; }
        }

        /// <summary>
        /// Uses "as", so this is null when the activity was built from cached data or wraps some
        /// other type; the properties only reach it when CachedData is null.
        /// </summary>
        private LFSO83Lib.ILFDeleteEntryActivity LFSO
        {
            get { return this.BackingObject as LFSO83Lib.ILFDeleteEntryActivity; }
        }
    }
}
