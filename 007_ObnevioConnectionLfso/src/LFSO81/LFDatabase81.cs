/*
 * Adapts one backing database object to the LFDatabase abstraction used by the rest of the
 * connection layer. The private LFSO property casts BackingObject to the library's database
 * interface. Most members call the matching library method through it and wrap the result, or a
 * collection of results, in a matching 81 wrapper that carries the same Connection. RunQuery and
 * RunSearch drive the library's search objects. RunSearch is a lazy iterator: it polls the search
 * status, sleeps between time slices, streams hits as entries, and releases every COM object it
 * obtained in finally blocks. Several members throw instead of calling the library.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFDatabase81 : LFDatabase
    {
        #region Instantiation and validation

        internal LFDatabase81(object backingObject, LFConnection connection) : base(backingObject, connection) { }

        #endregion

        #region ILFDatabase Members

        /// <summary>
        /// Builds a display name for the server hosting this database, adding the listening port
        /// only when it is not one of the two ports treated as implicit.
        /// </summary>
        public override string ServerName
        {
            get
            {
                LFSO81Lib.ILFServer server = this.LFSO.Server;
                // When the database reports no server, the name is an empty string rather than
                // null.
                if (server != null)
                {
                    string name = server.Name;
                    int port = server.ListeningPort;
                    // Worked example: a server named "srv" listening on 5050 or 80 gives "srv",
                    // while the same server on 8080 gives "srv:8080".
                    switch (port)
                    {
                        case 80:
                        case 5050:
                            break;

                        default:
                            name = string.Format("{0}:{1}", name, port);
                            break;
                    }
                    // Name and ListeningPort are read before the release, since the wrapper must
                    // not be used after it. The IsComObject guard is needed because
                    // Marshal.ReleaseComObject throws ArgumentException for objects that are not
                    // COM objects.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(server)) System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
                    return name;
                }
                return string.Empty;
            }
        }

        public override string DatabaseName
        {
            get
            {
                return this.LFSO.Name;
            }
        }

        public override string GUID
        {
            get
            {
                return this.LFSO.GUID;
            }
        }

        /// <summary>
        /// Each read creates a new LFFolder81 wrapper around the library's root folder, so two
        /// reads do not return the same instance.
        /// </summary>
        public override ILFFolder RootFolder
        {
            get
            {
                return new LFFolder81(this.LFSO.RootFolder, this.Connection);
            }
        }

        /// <summary>
        /// Every library call in this class goes through this cast; if BackingObject does not
        /// implement the interface, the cast throws InvalidCastException.
        /// </summary>
        private global::LFSO81Lib.ILFDatabase LFSO
        {
            get
            {
                return (global::LFSO81Lib.ILFDatabase)(this.BackingObject);
            }
        }

        public override LFDatabaseOptions Options
        {
            get
            {
                return new LFDatabaseOptions81(this.LFSO.DatabaseOptions, this.Connection);
            }
        }
        public override LFEntryListing GetSingleEntryListing(int entryId, LFEntryListingParams options)
        {
            //LFSO81 doesn't support LFDatabase.GetSingleEntryListing.
            //This method is only implemented for LFSO82+
            throw new NotImplementedException();
        }
        /// <summary>
        /// Runs a query synchronously by starting it and reading its status exactly once. Only a
        /// Done status yields a result; any other status disposes the query and returns null, so
        /// callers must check for null.
        /// </summary>
        public override LFQueryResult RunQuery(string queryCommand)
        {
            global::LFSO81Lib.ILFQuery query = this.LFSO.CreateQuery();
            query.Command = queryCommand;
            query.BeginSearch(true);
            query.UpdateSearchStatus();
            if (global::LFSO81Lib.Search_Status.Done == query.SearchStatus)
            {
                // The query is not disposed on this path. It is handed to LFQueryResult81 together
                // with its result.
                return new LFQueryResult81(query.GetResult(), this.Connection, query);
            }
            else
            {
                query.Dispose();
                return null;
            }
        }
        /// <summary>
        /// The library returns a general object, which is cast to its trustee interface. The choice
        /// of wrapper is left to LFSecurableTrustee81.CreateTrustee; the three GetTrustee lookups
        /// below follow the same pattern.
        /// </summary>
        public override ILFSecurableTrustee LookupDomainAccount(string accountName)
        {
            global::LFSO81Lib.ILFSecurableTrustee trustee = (global::LFSO81Lib.ILFSecurableTrustee)(this.LFSO.LookupDomainAccount(accountName));
            return LFSecurableTrustee81.CreateTrustee(trustee, this.Connection);
        }
        public override ILFSecurableTrustee GetTrustee(int trusteeId)
        {
            global::LFSO81Lib.ILFSecurableTrustee trustee = (global::LFSO81Lib.ILFSecurableTrustee)(this.LFSO.GetTrusteeByID(trusteeId));
            return LFSecurableTrustee81.CreateTrustee(trustee, this.Connection);
        }
        public override ILFSecurableTrustee GetTrustee(string name)
        {
            global::LFSO81Lib.ILFSecurableTrustee trustee = (global::LFSO81Lib.ILFSecurableTrustee)(this.LFSO.GetTrusteeByName(name));
            return LFSecurableTrustee81.CreateTrustee(trustee, this.Connection);
        }
        public override ILFSecurableTrustee GetTrusteeBySID(string sid)
        {
            global::LFSO81Lib.ILFSecurableTrustee trustee = (global::LFSO81Lib.ILFSecurableTrustee)(this.LFSO.GetTrusteeBySID(sid));
            return LFSecurableTrustee81.CreateTrustee(trustee, this.Connection);
        }
        /// <summary>
        /// Delegates to GetTrustee(string), so lookup by name follows a single path.
        /// </summary>
        public override ILFSecurableTrustee GetTrusteeByName(string name)
        {
            return this.GetTrustee(name);
        }
        public override LFVolume GetVolumeByID(int id)
        {
            return new LFVolume81(LFSO.GetVolumeByID(id), this.Connection);
        }
        public override LFVolume GetVolumeByName(string name)
        {
            return new LFVolume81(LFSO.GetVolumeByName(name), this.Connection);
        }
        public override LFCollection<LFTemplateField> GetAllTemplateFields()
        {
            return new LFCollection81<LFTemplateField>(LFSO.GetAllTemplateFields(), this.Connection);
        }
        public override LFCollection<Object> GetAllExtensions()
        {
            return new LFCollection81<Object>(LFSO.GetAllExtensions(), this.Connection);
        }
        public override LFCollection<LFTemplate> GetAllTemplates()
        {
            return new LFCollection81<LFTemplate>(LFSO.GetAllTemplates(), this.Connection);
        }
        public override LFCollection<LFTag> GetAllTags()
        {
            return new LFCollection81<LFTag>(LFSO.GetAllTags(), this.Connection);
        }
        public override LFCollection<LFVolume> GetAllVolumes()
        {
            return new LFCollection81<LFVolume>(LFSO.GetAllVolumes(), this.Connection);
        }
        public override LFCollection<ILFSecurableTrustee> GetAllGroups()
        {
            return new LFCollection81<ILFSecurableTrustee>(LFSO.GetAllGroups(), this.Connection);
        }
        public override LFTemplate GetTemplateByID(int id)
        {
            return new LFTemplate81(LFSO.GetTemplateByID(id), this.Connection);
        }
        public override LFTemplate GetTemplateByName(string name)
        {
            return new LFTemplate81(LFSO.GetTemplateByName(name), this.Connection);
        }

        public override LFTemplateField GetTemplateFieldByName(string name)
        {
            return new LFTemplateField81(LFSO.GetTemplateFieldByName(name), this.Connection);
        }

        public override LFTag GetTagByID(int id)
        {
            return new LFTag81(LFSO.GetTagByID(id), this.Connection);
        }
        public override LFTag GetTagByName(string name)
        {
            return new LFTag81(LFSO.GetTagByName(name), this.Connection);
        }
        /// <summary>
        /// Entry lookups go through LFEntry81.CreateLFEntry rather than a constructor, so the
        /// factory picks the wrapper for whatever kind of entry the library returns.
        /// </summary>
        public override ILFEntry GetEntryByGuid(string guid)
        {
            return LFEntry81.CreateLFEntry(LFSO.GetEntryByGUID(guid), this.Connection);
        }
        public override ILFEntry GetEntryById(int id)
        {
            return LFEntry81.CreateLFEntry(LFSO.GetEntryByID(id), this.Connection);
        }
        public override ILFEntry GetEntryByPath(string path)
        {
            return LFEntry81.CreateLFEntry(LFSO.GetEntryByPath(path), this.Connection);
        }
        public override LFCollection<ILFSecurableTrustee> GetAllUsers()
        {
            return new LFCollection81<ILFSecurableTrustee>(this.LFSO.GetAllUsers(), this.Connection);
        }
        public override LFCollection<LFVolume> GetWritableVolumes()
        {
            return new LFCollection81<LFVolume>(this.LFSO.GetWritableVolumes(), this.Connection);
        }
        /// <summary>
        /// Builds a new entry wrapper from the connection alone, without a backing object from this
        /// database. Folder and Series both produce an LFFolder81. Any other type, for example a
        /// value outside these four cases, throws the InvalidOperationException built by WER with
        /// the UnsupportedEntryType code.
        /// </summary>
        public override ILFEntry CreateNewEntry(LFEntryType entryType)
        {
            switch (entryType)
            {
                case LFEntryType.Document:
                    return new LFDocument81(this.Connection);
                case LFEntryType.Folder:
                case LFEntryType.Series:
                    return new LFFolder81(this.Connection);
                case LFEntryType.Shortcut:
                    return new LFShortcut81(this.Connection);
                default:
                    throw WER.NewInvalidOperationException(WFErr.UnsupportedEntryType, entryType);
            }
        }
        /// <summary>
        /// The link wraps a freshly created library object rather than one obtained from this
        /// database.
        /// </summary>
        public override LFEntryLink CreateEntryLink()
        {
            return new LFEntryLink81(new LFSO81Lib.LFEntryLinkClass(), this.Connection);
        }
        public override LFCollection<LFCommonStamp> GetAllPublicStamps()
        {
            return new LFCollection81<LFCommonStamp>(LFSO.GetAllPublicStamps(), this.Connection);
        }
        public override LFCollection<LFCommonStamp> GetAllPersonalStamps()
        {
            return new LFCollection81<LFCommonStamp>(LFSO.GetAllPersonalStamps(), this.Connection);
        }
        public override LFCollection<LFLinkType> GetAllLinkTypes()
        {
            return new LFCollection81<LFLinkType>(LFSO.GetAllLinkTypes(), this.Connection);
        }
        public override LFLinkType GetLinkTypeById(int id)
        {
            return new LFLinkType81(LFSO.GetLinkTypeByID(id), Connection);
        }
        public override LFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber)
        {
            return new LFActivityStream81(LFSO.GetActivities(startSequenceNumber, endSequenceNumber), Connection);
        }
        /// <summary>
        /// Maps the boolean onto the library's sort direction: true gives Ascending and false gives
        /// Descending.
        /// </summary>
        public override LFActivityStream GetActivitiesByGUID(string entryGuid, bool ascending)
        {
            global::LFSO81Lib.Sort_Direction direction = ascending ? global::LFSO81Lib.Sort_Direction.Ascending : global::LFSO81Lib.Sort_Direction.Descending;
            return new LFActivityStream81(LFSO.GetActivitiesByGUID(entryGuid, direction), Connection);
        }
        public override LFNotificationManager GetNotificationManager()
        {
            return new LFNotificationManager81(LFSO.GetNotificationManager(), Connection);
        }

        /// <summary>
        /// Runs a full-text search and yields matching entries one at a time. As an iterator,
        /// nothing runs until the caller starts enumerating. The finally blocks run when
        /// enumeration ends or when the enumerator is disposed, for example when a foreach loop
        /// exits early.
        /// </summary>
        public override IEnumerable<ILFEntry> RunSearch(LFSearchOptions options, LFSearchProgress progress)
        {
            global::LFSO81Lib.ILFSearch search = (global::LFSO81Lib.ILFSearch)null;
            try
            {
                search = this.LFSO.CreateSearch();
                search.Command = options.Command;
                // An empty or null DateFormat leaves the search's own date format untouched.
                if (!string.IsNullOrEmpty(options.DateFormat))
                {
                    search.DateFormat = options.DateFormat;
                }
                search.IncludeShortcut = options.IncludeShortcuts;
                search.Fuzzy = Enum81.ParseFuzzyType(options.FuzzyLevel);
                // Only the Percentage and LetterNumber fuzzy levels use FuzzyValue, each through
                // its own property. For any other level, FuzzyValue is ignored.
                switch (options.FuzzyLevel)
                {
                    case LFFuzzyType.Percentage:
                        search.FuzzyPercent = options.FuzzyValue;
                        break;

                    case LFFuzzyType.LetterNumber:
                        search.FuzzyLetterNum = options.FuzzyValue;
                        break;
                }
                // This initial value is always overwritten by the first poll inside the loop.
                global::LFSO81Lib.Search_Status status = global::LFSO81Lib.Search_Status.Search_Failed;

                // The start time is stamped before BeginSearch, so it includes the time spent
                // waiting for the search.
                if (progress != null)
                {
                    progress.StartTime = DateTime.UtcNow;
                }

                TimeSpan sleepCycle = options.SleepCycle;
                bool searchDone = false;
                // The search is started without waiting and then polled. Each pass reads a fresh
                // status and reacts to it.
                search.BeginSearch(false);
                do
                {
                    status = search.UpdateSearchStatus();
                    switch (status)
                    {
                        // Cancel, Hits_Timeout and Search_Failed end the sequence with no entries.
                        // The outer finally still releases the search.
                        case global::LFSO81Lib.Search_Status.Cancel:
                        case global::LFSO81Lib.Search_Status.Hits_Timeout:
                        case global::LFSO81Lib.Search_Status.Search_Failed:
                            yield break;

                        // ThrowLastError is expected to surface the library's error as an
                        // exception to the enumerating caller.
                        case global::LFSO81Lib.Search_Status.Error:
                            search.ThrowLastError();
                            break;

                        case global::LFSO81Lib.Search_Status.Done:
                            searchDone = true;
                            break;

                        // Between time slices the thread sleeps for SleepCycle before polling
                        // again. Statuses not listed here are polled again at once, without
                        // sleeping.
                        case global::LFSO81Lib.Search_Status.Time_Slice_Done:
                            Thread.Sleep(sleepCycle);
                            break;
                    }
                }
                while ((!searchDone) && ((progress == null) || (!progress.IsCancelled)));
                if (searchDone)
                {
                    // Counts entries already yielded, and is compared against options.ResultCount.
                    int index = 0;
                    LFSO81Lib.ILFCollection resultCollection = null;
                    try
                    {
                        resultCollection = search.GetSearchHits();
                        foreach (global::LFSO81Lib.ILFSearchHit hit in resultCollection)
                        {
                            LFSO81Lib.ILFSearchHit searchHit = null;//need to release each of them
                            try
                            {
                                searchHit = hit;
                                // Cancellation is checked again before each hit, so a cancel
                                // during enumeration stops the sequence at the next item.
                                if ((progress != null) && (progress.IsCancelled))
                                {
                                    yield break;
                                }
                                index++;
                                // Worked example: with ResultCount 3, the third entry is yielded
                                // first. When the caller asks for the next one, index is 3, so the
                                // loop breaks. A ResultCount of 0 or less means no limit.
                                yield return LFEntry81.CreateLFEntry(searchHit.Entry, this.Connection);
                                if ((options.ResultCount > 0) && (options.ResultCount <= index))
                                {
                                    break;
                                }
                            }
                            finally
                            {
                                // Each hit is released once the caller moves past it, or once
                                // enumeration stops early. A hit is therefore not released while
                                // its entry is the current item.
                                ReleaseCOMObject(searchHit);
                            }
                        }
                    }
                    finally
                    {
                        // Released after all hits, and before the search object that produced it,
                        // because the outer finally runs last.
                        ReleaseCOMObject(resultCollection);
                    }
                }
            }
            finally
            {
                ReleaseCOMObject(search);
            }
            yield break;
        }
        public override LFBriefcaseExporter CreateBriefcaseExporter()
        {
            return new LFBriefcaseExporter81(LFSO.GetBriefcaseExporter(), this.Connection);
        }
        public override LFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts()
        {
            return new LFSecuredLDAPAccountCollection81(LFSO.GetAllSecuredLDAPAccounts(), Connection);
        }
        public override LFSecuredDomainAccountCollection GetSecuredDomainAccounts()
        {
            return new LFSecuredDomainAccountCollection81(LFSO.SecuredDomainAccounts, Connection);
        }
        public override LFEntryListingParams CreateEntryListingParams()
        {
            //LFSO81 doesn't support LFDatabase.CreateEntryListingParams and LFDatabase.GetSingleEntryListing.
            //These methods are only implemented for LFSO82+
            throw new NotImplementedException();
        }
        /// <summary>
        /// Unlike most of the unavailable members, which throw NotImplementedException, this one
        /// throws the NotSupportedException built by WER.
        /// </summary>
        public override LFCertificateStore GetCertificateStore()
        {
            //LFSO81 doesn't support LFDatabase.GetCertificateStore
            //This methods is only implemented for LFSO83+
            throw WER.NewNotSupportedException();
        }
        public override byte[] GetDocumentManifestById(int documentId)
        {
            //LFSO81 doesn't support LFDatabase.GetDocumentManifestById
            //This methods is only implemented for LFSO82+
            throw new NotImplementedException();
        }
        public override byte[] GetDocumentManifestByIdAndSignatureList(int documentId, IEnumerable<LFDocumentSignature> targetSignatures)
        {
            //LFSO81 doesn't support LFDatabase.GetDocumentManifestByIdAndSignatureList
            //This methods is only implemented for LFSO82+
            throw new NotImplementedException();
        }

        public override LFSearchResultListing RunSearchListing(LFSearchOptions searchOptions, LFSearchProgress lFSearchProgress, LFSearchListingParams parameters)
        {
            //LFSO81 doesn't support LFDatabase.RunSearchListing.
            //This methods is only implemented for LFSO82+
            throw new NotImplementedException();
        }
        public override LFSearchListingParams CreateSearchListingParams()
        {
            //LFSO81 doesn't support LFDatabase.CreateSearchListingParams and LFDatabase.RunSearchListing()
            //These methods are only implemented for LFSO82+
            throw new NotImplementedException();
        }
        public override LFCommonStamp GetPublicStampByName(string name)
        {
            //LFSO81 doesn't support LFDatabase.GetPublicStampByName
            //This methods is only implemented for LFSO82+
            throw new NotImplementedException();
        }
        public override LFCommonStamp GetPublicStampById(int id)
        {
            //LFSO81 doesn't support LFDatabase.GetPublicStampById
            //This methods is only implemented for LFSO82+
            throw new NotImplementedException();
        }
        /// <summary>
        /// Like CreateEntryLink, this wraps a new library object rather than one obtained from this
        /// database.
        /// </summary>
        public override LFTemplateField CreateNewTemplateField()
        {
            return new LFTemplateField81(new LFSO81Lib.LFTemplateFieldClass(), this.Connection);
        }

        public override LFCommonStamp CreateNewCommonStamp()
        {
            //LFSO81 doesn't have the API for this.
            throw new NotImplementedException();
        }
        public override LFJournal CreateJournal()
        {
            //LFSO81 doesn't have the API for this.
            throw new NotImplementedException();
        }

        public override LFBusinessProcessDatabase GetBusinessProcessDatabase()
        {
            //LFDatabase.BusinessProcessDatabase is only available in 8.2+
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the notification port from the same server object that ServerName uses, fetched
        /// again through the LFSO property on each call.
        /// </summary>
        public override int GetNotificationPort()
        {
            LFSO81Lib.ILFServer server = LFSO.Server;
            return server.NotificationPort;
        }

        public override LFAccountReference CreateAccountReference(String trusteeName)
        {
            throw new System.NotImplementedException();
        }

        public override LFEntryAccessRule CreateEntryAccessRule(LFAccountReference account, LFAccessRight entryRights, LFEntryAceScope scope, System.Security.AccessControl.AccessControlType type)
        {
            throw new System.NotImplementedException();
        }

        public override LFEntryAccessRule CreateEntryAccessRule(System.Security.Principal.NTAccount ntAccount, LFAccessRight entryRights, LFEntryAceScope scope, System.Security.AccessControl.AccessControlType type)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
