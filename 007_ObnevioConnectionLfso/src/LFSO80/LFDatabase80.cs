/*
 * Implements the database abstraction over a version-80 backing database object, which the private
 * LFSO property reads from the inherited BackingObject. Most members forward a single call to that
 * object and wrap the returned COM object in the matching version-80 wrapper together with the
 * shared Connection. Entry lookups and search hits go through LFEntry80.CreateLFEntry, so the
 * wrapper class follows each entry's type. RunQuery checks a query's status once and hands the
 * live query to its result. RunSearch is a lazy iterator that polls a search, streams hits as
 * entries and releases the COM objects it opened.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFDatabase80 : LFDatabase
    {
        #region Constructor

        internal LFDatabase80(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        #endregion

        #region Public Members

        /// <summary>
        /// Builds a display name from the server object. Ports 80 and 5050 leave the bare name, and
        /// any other port is appended after a colon, so a server named srv listening on 8080 yields
        /// "srv:8080". When LFSO.Server is not an ILFServer, the result is an empty string rather
        /// than null.
        /// </summary>
        public override string ServerName
        {
            get
            {
                LFSO80Lib.ILFServer server = LFSO.Server as LFSO80Lib.ILFServer;
                if (server != null)
                {
                    string name = server.Name;
                    int port = server.ListeningPort;
                    switch (port)
                    {
                        case 80:
                        case 5050:
                            break;
                        default: 
                            name = string.Format("{0}:{1}", name, port);
                            break;
                    }
                    // Only the name string is needed after this point, so the server reference is
                    // released first. The IsComObject check matters because ReleaseComObject
                    // throws for an object that is not a COM object.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(server)) System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
                    server = null;
                    return name;
                }
                return string.Empty;
            }
        }

        public override string DatabaseName
        {
            get { return LFSO.Name; }
        }

        public override string GUID
        {
            get { return LFSO.GUID; }
        }

        /// <summary>
        /// Each read wraps the backing root folder in a new LFFolder80, so repeated reads return
        /// distinct wrapper instances.
        /// </summary>
        public override ILFFolder RootFolder
        {
            get { return new LFFolder80(LFSO.RootFolder, Connection); }
        }

        /// <summary>
        /// Like RootFolder, every read builds a new options wrapper over the backing
        /// DatabaseOptions.
        /// </summary>
        public override LFDatabaseOptions Options
        {
            get { return new LFDatabaseOptions80(LFSO.DatabaseOptions, Connection); }
        }

        public override LFEntryListing GetSingleEntryListing(int entryId, LFEntryListingParams options)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts the query and reads its status exactly once. If results are not queued at that
        /// moment, the query is disposed and null is returned, so callers must handle null. On
        /// success the query object itself is passed to LFQueryResult80 along with GetResult(), so
        /// that result holds the live query instead of it being disposed here.
        /// </summary>
        public override LFQueryResult RunQuery(string queryCommand)
        {
            LFSO80Lib.ILFQuery query = LFSO.CreateQuery() as LFSO80Lib.ILFQuery;
            query.Command = queryCommand;
            query.BeginSearch(true);
            query.UpdateSearchStatus();

            if (query.SearchStatus == LFSO80Lib.Search_Status.results_queued)
            {
                return new LFQueryResult80(query.GetResult(), Connection, query);
            }

            query.Dispose();
            return null;
        }

        /// <summary>
        /// The trustee lookups all cast the server's result to ILFSecurableTrustee with as, and
        /// leave the choice of wrapper type to LFSecurableTrustee80.CreateTrustee.
        /// </summary>
        public override ILFSecurableTrustee LookupDomainAccount(string accountName)
        {
            LFSO80Lib.ILFSecurableTrustee trustee = LFSO.LookupDomainAccount(accountName) as LFSO80Lib.ILFSecurableTrustee;
            return LFSecurableTrustee80.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrustee(int trusteeId)
        {
            LFSO80Lib.ILFSecurableTrustee trustee = LFSO.GetTrusteeByID(trusteeId) as LFSO80Lib.ILFSecurableTrustee;
            return LFSecurableTrustee80.CreateTrustee(trustee, Connection);
        }

        public override ILFSecurableTrustee GetTrustee(string name)
        {
            LFSO80Lib.ILFSecurableTrustee trustee = LFSO.GetTrusteeByName(name) as LFSO80Lib.ILFSecurableTrustee;
            return LFSecurableTrustee80.CreateTrustee(trustee, Connection);
        }

        /// <summary>
        /// Alias of GetTrustee(string), so both names resolve through GetTrusteeByName on the
        /// backing database.
        /// </summary>
        public override ILFSecurableTrustee GetTrusteeByName(string name)
        {
            return GetTrustee(name);
        }

        public override ILFSecurableTrustee GetTrusteeBySID(string sid)
        {
            LFSO80Lib.ILFSecurableTrustee trustee = LFSO.GetTrusteeBySID(sid) as LFSO80Lib.ILFSecurableTrustee;
            return LFSecurableTrustee80.CreateTrustee(trustee, Connection);
        }

        public override LFVolume GetVolumeByID(int id)
        {
            return new LFVolume80(LFSO.GetVolumeByID(id), Connection);
        }

        public override LFVolume GetVolumeByName(string name)
        {
            return new LFVolume80(LFSO.GetVolumeByName(name), Connection);
        }

        /// <summary>
        /// Each GetAll method hands the raw backing collection to LFCollection80, with the element
        /// type fixed by the generic argument. Wrapping of individual items is left to that
        /// collection.
        /// </summary>
        public override LFCollection<LFTemplateField> GetAllTemplateFields()
        {
            return new LFCollection80<LFTemplateField>(LFSO.GetAllTemplateFields(), Connection);
        }

        public override LFCollection<LFTemplate> GetAllTemplates()
        {
            return new LFCollection80<LFTemplate>(LFSO.GetAllTemplates(), Connection);
        }

        public override LFCollection<object> GetAllExtensions()
        {
            return new LFCollection80<object>(LFSO.GetAllExtensions(), Connection);
        }

        public override LFCollection<LFTag> GetAllTags()
        {
            return new LFCollection80<LFTag>(LFSO.GetAllTags(), Connection);
        }

        public override LFCollection<LFVolume> GetAllVolumes()
        {
            return new LFCollection80<LFVolume>(LFSO.GetAllVolumes(), Connection);
        }

        public override LFCollection<ILFSecurableTrustee> GetAllGroups()
        {
            return new LFCollection80<ILFSecurableTrustee>(this.LFSO.GetAllGroups(), this.Connection);
        }

        public override LFTemplate GetTemplateByID(int id)
        {
            return new LFTemplate80(LFSO.GetTemplateByID(id), Connection);
        }

        public override LFTemplate GetTemplateByName(string name)
        {
            return new LFTemplate80(LFSO.GetTemplateByName(name), Connection);
        }

        public override LFTemplateField GetTemplateFieldByName(string name)
        {
            return new LFTemplateField80(LFSO.GetTemplateFieldByName(name) as LFSO80Lib.ILFTemplateField, Connection);
        }

        public override LFTag GetTagByID(int id)
        {
            return new LFTag80(LFSO.GetTagByID(id) as LFSO80Lib.ILFTag, Connection);
        }

        public override LFTag GetTagByName(string name)
        {
            return new LFTag80(LFSO.GetTagByName(name) as LFSO80Lib.ILFTag, Connection);
        }

        /// <summary>
        /// Entry lookups go through CreateLFEntry, which chooses the document, shortcut or folder
        /// wrapper from the backing entry's type and throws ArgumentException for any other type.
        /// </summary>
        public override ILFEntry GetEntryByGuid(string guid)
        {
            return LFEntry80.CreateLFEntry(LFSO.GetEntryByGUID(guid), Connection);
        }

        public override ILFEntry GetEntryById(int id)
        {
            return LFEntry80.CreateLFEntry(LFSO.GetEntryByID(id), Connection);
        }

        public override ILFEntry GetEntryByPath(string path)
        {
            return LFEntry80.CreateLFEntry(LFSO.GetEntryByPath(path), Connection);
        }

        /// <summary>
        /// Users are exposed with the same element type as GetAllGroups, so callers receive both as
        /// ILFSecurableTrustee.
        /// </summary>
        public override LFCollection<ILFSecurableTrustee> GetAllUsers()
        {
            return new LFCollection80<ILFSecurableTrustee>(LFSO.GetAllUsers(), Connection);
        }

        public override LFCollection<LFVolume> GetWritableVolumes()
        {
            return new LFCollection80<LFVolume>(LFSO.GetWritableVolumes(), Connection);
        }

        /// <summary>
        /// New entries are built from the connection alone, with no backing entry from the server,
        /// and Folder and Series share LFFolder80. Any other LFEntryType raises the exception that
        /// WER builds from INVALID_ARG and the rejected value.
        /// </summary>
        public override ILFEntry CreateNewEntry(LFEntryType entryType)
        {
            switch (entryType)
            {
                case LFEntryType.Document:
                    return new LFDocument80(Connection);

                case LFEntryType.Folder:
                case LFEntryType.Series:
                    return new LFFolder80(Connection);

                case LFEntryType.Shortcut:
                    return new LFShortcut80(Connection);

                default:
                    const int INVALID_ARG = 467;
                    throw Workflow.WER.NewInvalidOperationException(INVALID_ARG, entryType);
            }
        }

        public override LFCollection<LFCommonStamp> GetAllPublicStamps()
        {
            return new LFCollection80<LFCommonStamp>(LFSO.GetAllPublicStamps(), Connection);
        }

        public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
        {
            return new LFCollection80<LFCommonStamp>(LFSO.GetAllPersonalStamps(), Connection);
        }

        /// <summary>
        /// The link is a fresh LFEntryLinkClass COM instance created here, not one requested from
        /// the backing database.
        /// </summary>
        public override LFEntryLink CreateEntryLink()
        {
            return new LFEntryLink80(new LFSO80Lib.LFEntryLinkClass(), Connection);
        }

        public override LFCollection<LFLinkType> GetAllLinkTypes()
        {
            return new LFCollection80<LFLinkType>(LFSO.GetAllLinkTypes(), Connection);
        }

        public override LFLinkType GetLinkTypeById(int id)
        {
            return new LFLinkType80(LFSO.GetLinkTypeByID(id), Connection);
        }

        public override LFActivityStream GetActivities(Int64 startSequenceNumber, Int64 endSequenceNumber)
        {
            return new LFActivityStream80(LFSO.GetActivities(startSequenceNumber, endSequenceNumber), Connection);
        }

        /// <summary>
        /// Maps the boolean onto the backing sort direction: true gives ascending and false gives
        /// descending.
        /// </summary>
        public override LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending)
        {
            var direction = ascending == true ? LFSO80Lib.Sort_Direction.sort_direction_ascending : 
                                                LFSO80Lib.Sort_Direction.sort_direction_descending;
            return new LFActivityStream80(LFSO.GetActivitiesByGUID(entryGuid, direction), Connection);
        }

        public override LFNotificationManager GetNotificationManager()
        {
            // This is a direct cast rather than an as-cast, so a backing manager of another type
            // throws InvalidCastException instead of passing null on.
            return new LFNotificationManager80((LFSO80Lib.LFNotificationManager)LFSO.GetNotificationManager(), Connection);
        }

        public override LFBriefcaseExporter CreateBriefcaseExporter()
        {
            return new LFBriefcaseExporter80(LFSO.GetBriefcaseExporter(), Connection);
        }

        public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
        {
            return null;
        }

        public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
        {
            return new LFSecuredDomainAccountCollection80(LFSO.SecuredDomainAccounts, Connection);
        }

        public override LFEntryListingParams CreateEntryListingParams()
        {
            return new LFEntryListingParams80(Connection);
        }

        public override LFSearchResultListing RunSearchListing(LFSearchOptions searchOptions, LFSearchProgress lFSearchProgress, LFSearchListingParams parameters)
        {
            throw new NotImplementedException();
        }

        public override Obnevio.Connection.Lfso.LFSearchListingParams CreateSearchListingParams()
        {
            throw new NotImplementedException();
        }

        public override Obnevio.Connection.Lfso.LFCertificateStore GetCertificateStore()
        {
            throw Workflow.WER.NewNotSupportedException();
        }
        
        public override byte[] GetDocumentManifestById(int documentId)
        {
            throw Workflow.WER.NewNotSupportedException();
        }

        public override byte[] GetDocumentManifestByIdAndSignatureList(int documentId, IEnumerable<LFDocumentSignature> targetSignatures)
        {
            throw Workflow.WER.NewNotSupportedException();
        }

        public override LFCommonStamp GetPublicStampByName(string name)
        {
            throw new NotImplementedException();
        }

        public override LFCommonStamp GetPublicStampById(int id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Like CreateEntryLink, this wraps a newly created LFTemplateFieldClass COM instance
        /// rather than one fetched from the database.
        /// </summary>
        public override LFTemplateField CreateNewTemplateField()
        {
            return new LFTemplateField80(new LFSO80Lib.LFTemplateFieldClass(), Connection);
        }

        public override LFCommonStamp CreateNewCommonStamp()
        {
            throw new NotImplementedException();
        }

        public override LFJournal CreateJournal()
        {
            throw new NotImplementedException();
        }

        public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
        {
            throw new NotImplementedException();
        }

        public override int GetNotificationPort()
        {
            LFSO80Lib.ILFServer server = LFSO.Server as LFSO80Lib.ILFServer;
            return server.NotificationPort;
        }

        public override LFAccountReference CreateAccountReference(string trusteeName)
        {
            throw new NotImplementedException();
        }

        public override LFEntryAccessRule CreateEntryAccessRule(LFAccountReference account, LFAccessRight entryRights, LFEntryAceScope scope, AccessControlType type)
        {
            throw new NotImplementedException();
        }

        public override LFEntryAccessRule CreateEntryAccessRule(NTAccount ntAccount, LFAccessRight entryRights, LFEntryAceScope scope, AccessControlType type)
        {

            throw new NotImplementedException();
        }

        /// <summary>
        /// Because this is an iterator, no search starts until the caller begins enumerating, and
        /// options and progress are read at that point rather than at the call. Entries are yielded
        /// one hit at a time. Disposing the enumerator early runs the finally blocks that release
        /// the hit, the hit collection and the search.
        /// </summary>
        public override IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
        {
            LFSO80Lib.ILFSearch search = LFSO.CreateSearch() as LFSO80Lib.ILFSearch;
            try
            {
                search.Command = options.Command;
                // DateFormat is assigned only when non-empty; otherwise the search keeps whatever
                // format it already has.
                if (string.IsNullOrEmpty(options.DateFormat) == false)
                {
                    search.DateFormat = options.DateFormat;
                }
                search.IncludeShortcut = options.IncludeShortcuts;

                // The fuzzy type is always set. FuzzyValue is passed only for Percentage or
                // LetterNumber, into the property matching that type, and is ignored for every
                // other level.
                search.Fuzzy = Enum80.ParseFuzzyType(options.FuzzyLevel);
                if (options.FuzzyLevel == LFFuzzyType.Percentage)
                {
                    search.FuzzyPercent = options.FuzzyValue;
                }
                else if (options.FuzzyLevel == LFFuzzyType.LetterNumber)
                {
                    search.FuzzyLetterNum = options.FuzzyValue;
                }

                LFSO80Lib.Search_Status searchStatus = LFSO80Lib.Search_Status.Search_PreSearch;
                // Progress is optional throughout this method; every use of it is guarded by a
                // null check.
                if (progress != null)
                {
                    progress.StartTime = DateTime.UtcNow;
                }
                var sleepCycle = options.SleepCycle;
                bool hitsReady = false;

                // BeginSearch(false) starts the search, and the loop below then polls it. Each
                // UpdateSearchStatus result drives the switch.
                search.BeginSearch(false);
                // The loop stops once hits are queued or the supplied progress is cancelled. With
                // a null progress, it can end only through a status case.
                do
                {
                    searchStatus = search.UpdateSearchStatus();
                    // Acknowledged, misc and terminate statuses end the enumeration with no
                    // entries. An error status goes through ThrowLastError, a queued status means
                    // hits can be read, and underway sleeps for SleepCycle before polling again.
                    // Any other status, such as the initial pre-search state, polls again at once
                    // without sleeping.
                    switch (searchStatus)
                    {
                        case LFSO80Lib.Search_Status.results_acknowledged:
                        case LFSO80Lib.Search_Status.results_misc:
                        case LFSO80Lib.Search_Status.Search_Terminate:
                            yield break;

                        case LFSO80Lib.Search_Status.results_error:
                            search.ThrowLastError();
                            break;

                        case LFSO80Lib.Search_Status.results_queued:
                            hitsReady = true;
                            break;

                        case LFSO80Lib.Search_Status.results_underway:
                            Thread.Sleep(sleepCycle);
                            break;
                    }
                }
                while (!hitsReady && ((progress == null) || !progress.IsCancelled));

                // If the loop ended through cancellation before hits were queued, nothing is
                // yielded and only the search object is released.
                if (hitsReady)
                {
                    int resultCount = 0;
                    LFSO80Lib.ILFCollection hits = search.GetSearchHits() as LFSO80Lib.ILFCollection;
                    try
                    {
                        // Cancellation is checked before each hit, so a cancel between two
                        // MoveNext calls stops before the next entry wrapper is created.
                        foreach (LFSO80Lib.ILFSearchHit hit in hits)
                        {
                            try
                            {
                                if (progress != null && progress.IsCancelled)
                                {
                                    yield break;
                                }
                                resultCount++;
                                yield return LFEntry80.CreateLFEntry(hit.Entry, Connection);

                                // ResultCount caps the output only when it is positive. With
                                // ResultCount 3, the third yield makes resultCount 3 and 3 <= 3
                                // breaks the loop; zero or a negative value yields every hit.
                                if (options.ResultCount > 0 && options.ResultCount <= resultCount)
                                {
                                    break;
                                }
                            }
                            finally
                            {
                                // This finally runs on yield break, on the cap break, and when the
                                // consumer disposes the enumerator while it is suspended at the
                                // yield.
                                ReleaseCOMObject(hit);
                            }
                        }
                    }
                    finally
                    {
                        ReleaseCOMObject(hits);
                    }
                }
            }
            finally
            {
                ReleaseCOMObject(search);
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Every member reaches the backing database through this as-cast of BackingObject, which
        /// yields null when the backing object is not an ILFDatabase.
        /// </summary>
        private LFSO80Lib.ILFDatabase LFSO
        {
            get { return this.BackingObject as LFSO80Lib.ILFDatabase; }
        }

        #endregion
    }
}
