/*
 * Keeps per-subscriber trace logs for a threaded runtime subsystem and, on each work pass, flushes
 * their pending condition-evaluation records into the tracking database. At thread start it
 * rebuilds each subscriber's last sequence numbers by scanning the XML event logs on disk. A
 * static helper manages ADO query sessions keyed by Guid: OpenConnection registers a connection,
 * ExecuteConvertedQuery rewrites positional '?' markers and opens a reader, RetrieveNextResults
 * pages rows out of that reader with an optional header row, and CloseQuery releases the session.
 * A separate registrator edits the executable's configuration file to add missing task executors
 * and enlarge message-queue quotas, and records a registration level only when both edits succeed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.ServiceProcess;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Connection;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml;
using System.Diagnostics;

namespace Obnevio.Workflow.Runtime
{
    #region SubscriberSystem
    /// <summary>
    /// The public methods and the worker thread reach the logs dictionary only through logsLock or
    /// through GetSubscriberLogSafe, which takes that lock itself.
    /// </summary>
    [Subsystem(KnownSubsystemType.Subscriber)]
    [System.ComponentModel.DisplayName("Subscriber manager")]
    public sealed class SubscriberSystem : ThreadedWorkflowSubsystem<SubscriberSystem.SubscriberSystemOptions, SubscriberSystem.SubscriberSystemContext>
    {
        #region public methods
        /// <summary>
        /// Stores the latest usage snapshot on the subscriber's log. GetSubscriberLogSafe creates a
        /// log for a name it has not seen, so reporting stats for a new subscriber also registers
        /// it and a log is always present here.
        /// </summary>
        public void SetUsageData(SubscriberStatData data)
        {
            SubscriberLog log = GetSubscriberLogSafe(data.SubscriberName);
            if (log != null)
            {
                log.LastStats = data;
            }
        }

        /// <summary>
        /// Returns the sequence number recorded for the repository, which InitializeThread seeds
        /// from disk at startup; asking about an unknown subscriber registers an empty log for it.
        /// </summary>
        public long GetLastEventNumber(string subscriberName, string repositoryId)
        {
            SubscriberLog log = GetSubscriberLogSafe(subscriberName);
            if (log != null)
            {
                return log.GetLastSequenceNumber(repositoryId);
            }
            return 0;
        }

        /// <summary>
        /// Builds the result list under the read lock so callers can enumerate it after the lock is
        /// released. Subscribers that never reported stats are left out, so the list can be shorter
        /// than the number of logs.
        /// </summary>
        public IEnumerable<SubscriberStatData> GetUsageData()
        {
            using (ReadLock read = new ReadLock(logsLock))
            {
                List<SubscriberStatData> ret = new List<SubscriberStatData>();
                foreach (SubscriberLog log in logs.Values)
                {
                    var stats = log.LastStats;
                    if (stats != null)
                    {
                        ret.Add(stats);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns null when the subscriber has no stats yet; an unknown name is registered as a
        /// new log as a side effect.
        /// </summary>
        public SubscriberStatData GetUsageData(string subscriberName)
        {
            SubscriberLog log = GetSubscriberLogSafe(subscriberName);
            if (log != null)
            {
                return log.LastStats;
            }
            return null;
        }

        /// <summary>
        /// Hands one trace entry to the subscriber's in-memory log; nothing reaches the database
        /// until a later DoWork pass calls WriteEvents through RecordTraceLog.
        /// </summary>
        public void LogSubscriberTrace(string subscriberName, string repositoryId, int traceContentType, long sequenceNumber, object traceContent)
        {
            SubscriberLog log = GetSubscriberLogSafe(subscriberName);
            log.Trace(traceContentType, repositoryId, sequenceNumber, traceContent);
        }

        /// <summary>
        /// Delegates to a short-lived SubscriberConditionHelper that is disposed right after the
        /// call; the data argument is not passed on.
        /// </summary>
        public void NotifyEntryMoved(long conditionId, int oldParentId, int newParentId, object data)
        {
            using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
            {
                helper.NotifyEntryMoved(conditionId, oldParentId, newParentId);
            }
        }
        #endregion

        #region ThreadedWorkflowSubsystem
        /// <summary>
        /// Base initialization runs first. The whole disk scan is then wrapped, so a missing or
        /// unreadable folder is logged without stopping the subsystem.
        /// </summary>
        protected override void InitializeThread(Thread thread)
        {
            base.InitializeThread(thread);
            try
            {
                thread.Name = "Subscriber Manager";
                // Expected layout is SubscriberLogs\<subscriber>\<folder>\*.xml. First-level
                // folder names become log keys, and second-level names are passed as repository
                // ids to SetLastSequenceNumber.
                WFDirectoryInfo esCache = new WFDirectoryInfo("SubscriberLogs");
                if (esCache.Exists)
                {
                    foreach (WFDirectoryInfo repositoryInfo in esCache.GetDirectories())
                    {
                        // Finds or creates the log for this subscriber folder, case-insensitively,
                        // so subscribers present on disk exist in memory before any new trace
                        // arrives.
                        SubscriberLog log = GetSubscriberLogSafe(repositoryInfo.Name);
                        foreach (WFDirectoryInfo monthInfo in repositoryInfo.GetDirectories())
                        {
                            // Reset for each second-level folder. If the folder holds no .xml
                            // files, or every file fails to load, 0 is stored for that repository
                            // id.
                            long max = 0;
                            foreach (WFFileInfo logFile in monthInfo.GetFiles())
                            {
                                try
                                {
                                    // Files with any other extension are skipped; the comparison
                                    // is case-sensitive, so ".XML" is skipped too.
                                    if (logFile.Extension == ".xml")
                                    {
                                        EntryEventLogCollection col = new EntryEventLogCollection();
                                        using (System.IO.Stream stream = WFFile.Open(logFile.FullName, System.IO.FileMode.Open))
                                        {
                                            XmlReaderSettings settings = new XmlReaderSettings();
                                            settings.IgnoreComments = true;
                                            settings.IgnoreWhitespace = true;
                                            // With CheckCharacters off, the reader does not throw
                                            // on characters outside the XML character range, so
                                            // such content in a trace does not make the whole file
                                            // fail.
                                            settings.CheckCharacters = false;
                                            using (XmlReader reader = XmlReader.Create(stream, settings))
                                            {
                                                // Positions the reader on the first Events element
                                                // before the collection loads from it.
                                                reader.ReadToFollowing("Events");
                                                col.Load(reader);
                                            }
                                        }
                                        // Keeps the maximum rather than the last value, so file
                                        // order and event order do not matter. Example: files
                                        // holding 12, 40 and 7 leave max at 40.
                                        foreach (EntryEventLog log2 in col)
                                        {
                                            if (log2.EventInformation.SequenceNumber > max)
                                            {
                                                max = log2.EventInformation.SequenceNumber;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Attaching the path lets the logged exception name the bad
                                    // file. The loop then goes on to the next file, so one corrupt
                                    // log does not hide the others.
                                    ex.Data["file"] = logFile.FullName;
                                    WfLog.HandleException(ex);
                                }
                            }
                            log.SetLastSequenceNumber(monthInfo.Name, max);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
        }

        /// <summary>
        /// Each context is built from the host and options and adds nothing beyond its base.
        /// </summary>
        protected override SubscriberSystemContext CreateContext(IWorkflowRuntimeHost runtimeHost, SubscriberSystemOptions options)
        {
            return new SubscriberSystemContext(runtimeHost, options);
        }

        /// <summary>
        /// The only work done per pass is flushing the trace logs.
        /// </summary>
        protected override void DoWork(SubscriberSystemContext context)
        {
            #region tracing
            RecordTraceLog();
            #endregion
        }
        #endregion

        #region tracing
        /// <summary>
        /// Copies the log list under a short read lock, so WriteEvents and the database calls run
        /// without holding logsLock and GetSubscriberLogSafe can add subscribers meanwhile.
        /// </summary>
        private void RecordTraceLog()
        {
            List<SubscriberLog> subscriberLogsCopy;
            using (ReadLock readLogsCopy = new ReadLock(logsLock))
            {
                subscriberLogsCopy = new List<SubscriberLog>(logs.Values);
            }
            try
            {
                // Ensures a folder exists for every current subscriber before any log writes its
                // events.
                CreateLogFolders();
                List<ConditionLog> traceLog = new List<ConditionLog>();

                foreach (SubscriberLog logger in subscriberLogsCopy)
                {
                    // Gathers the records every log returns from WriteEvents into one list for the
                    // database.
                    traceLog.AddRange(logger.WriteEvents());
                }

                SearchTrackingDatabaseProvider db = SearchTrackingDatabaseProvider.Instance;
                // Both caches live only for this pass. logInstanceIdCache holds ids from
                // GetInternalId and instanceIdCache holds ids from GetInternalIdFromLog; a -1
                // result is cached too, so a successful lookup is not repeated for the same Guid
                // in this pass.
                Dictionary<string, long> logInstanceIdCache = new Dictionary<string, long>();
                Dictionary<string, long> instanceIdCache = new Dictionary<string, long>();

                foreach (ConditionLog activityLog in traceLog)
                {
                    // Three-state flag: null means first attempt, true means the first attempt
                    // threw and one retry is due, false means no further attempt. The loop repeats
                    // only while it is true, so each record is tried at most twice.
                    bool? retry = null;

                    do
                    {
                        try
                        {
                            bool usingInstanceIdFromLog = false;
                            long instanceId;
                            if (!logInstanceIdCache.TryGetValue(activityLog.InstanceId, out instanceId))
                            {
                                // new Guid throws on a string that is not a Guid, and that
                                // exception sends the record down the retry path like any other
                                // failure.
                                instanceId = db.GetInternalId(new Guid(activityLog.InstanceId), true);
                                logInstanceIdCache[activityLog.InstanceId] = instanceId;
                            }

                            // On the retry, the normal id is discarded and the lookup goes through
                            // GetInternalIdFromLog. Trace: RecordActivityMessage throws on the
                            // first pass, retry becomes true, the second pass sets instanceId to
                            // -1 and retry to false, then records with the final flag true.
                            if (retry != null)
                            {
                                instanceId = -1;
                                retry = false;
                            }

                            // Also reached on the first attempt when GetInternalId returns -1. A
                            // Guid unknown to both lookups is recorded with instanceId -1.
                            if (instanceId == -1)
                            {
                                if (!instanceIdCache.TryGetValue(activityLog.InstanceId, out instanceId))
                                {
                                    instanceId = db.GetInternalIdFromLog(new Guid(activityLog.InstanceId)) ?? -1;
                                    instanceIdCache[activityLog.InstanceId] = instanceId;
                                }
                                usingInstanceIdFromLog = true;
                            }

                            string details = activityLog.EvaluationLog;

                            // One of two fixed event-name strings is chosen by IsSatisfied and
                            // passed through unchanged.
                            string eventName = (activityLog.IsSatisfied) ? "{32}" : "{31}";

                            if (!usingInstanceIdFromLog)
                            {
                                // The last argument false records against the id from
                                // GetInternalId; retry stays null, so the loop ends after a
                                // successful write.
                                db.RecordActivityMessage(instanceId, activityLog.ActivityName, Guid.Empty, eventName, details, null, activityLog.TimeStamp, true, -1, false);
                            }
                            else
                            {
                                // Set before the call, so if this log-based write throws, the
                                // catch sees false and the loop ends without another attempt.
                                retry = false;
                                db.RecordActivityMessage(instanceId, activityLog.ActivityName, Guid.Empty, eventName, details, null, activityLog.TimeStamp, true, -1, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached only when the retry pass throws before retry is reset, such
                            // as a repeated failure in GetInternalId; the error is traced and the
                            // loop stops.
                            if (retry != null && retry.Value)
                            {
                                WfLog.Trace(ex);
                                retry = false;
                            }
                            else if (retry == null)
                            {
                                // The first failure of any kind schedules exactly one retry
                                // through the log-based id path.
                                retry = true;
                            }
                        }
                    } while (retry == true);
                }
            }
            catch (Exception ex)
            {
                // Failures outside the per-record loop, such as folder creation, WriteEvents or
                // getting the provider, are traced and end this pass; the next pass starts again.
                WfLog.Trace(ex);
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Double-checked get-or-create: a hit takes only the read lock. On a miss the write lock
        /// is taken and the dictionary checked again, because another thread may have added the
        /// same name between the two locks. Returns a log for every non-null name, and keys compare
        /// case-insensitively, so "Alpha" and "ALPHA" share one log.
        /// </summary>
        private SubscriberLog GetSubscriberLogSafe(string subscriberName)
        {
            SubscriberLog log = null;
            using (ReadLock read = new ReadLock(logsLock))
            {
                logs.TryGetValue(subscriberName, out log);
            }

            if (log == null)
            {
                using (WriteLock write = new WriteLock(logsLock))
                {
                    if (!logs.TryGetValue(subscriberName, out log))
                    {
                        log = new SubscriberLog(subscriberName);
                        logs[subscriberName] = log;
                    }
                }
            }

            return log;
        }

        /// <summary>
        /// Creates the root folder and one subfolder per current subscriber key, leaving existing
        /// folders alone. Keys are copied under the read lock so the directory I/O happens outside
        /// it.
        /// </summary>
        private void CreateLogFolders()
        {
            if (!WFDirectory.Exists("SubscriberLogs"))
            {
                WFDirectory.CreateDirectory("SubscriberLogs");
            }

            List<string> repositories;
            using (ReadLock readLogs = new ReadLock(logsLock))
            {
                repositories = new List<string>(logs.Keys);
            }
            foreach (string repository in repositories)
            {
                // The subscriber name is used verbatim as a folder name under the root that
                // WFDirectory resolves.
                string esPath = string.Format(@"SubscriberLogs\{0}", repository);
                if (!WFDirectory.Exists(esPath))
                {
                    WFDirectory.CreateDirectory(esPath);
                }
            }
        }

        #endregion

        #region fields
        /// <summary>
        /// Guards logs. Only GetSubscriberLogSafe writes under it; every other access reads.
        /// </summary>
        ReaderWriterLockSlim logsLock = new ReaderWriterLockSlim();
        /// <summary>
        /// One SubscriberLog per subscriber name, compared with OrdinalIgnoreCase; this class adds
        /// entries and never removes them.
        /// </summary>
        Dictionary<string, SubscriberLog> logs = new Dictionary<string, SubscriberLog>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Options

        /// <summary>
        /// Sets Interval to 7.5 seconds on construction.
        /// </summary>
        public class SubscriberSystemOptions : ThreadedSubsystemOptions
        {
            public SubscriberSystemOptions()
            {
                this.Interval = TimeSpan.FromSeconds(7.5);
            }
        }

        #endregion

        #region Contexts
        /// <summary>
        /// Passes host and options to the base context and adds no state of its own.
        /// </summary>
        public class SubscriberSystemContext : ThreadedSubsystemContext<SubscriberSystemOptions>
        {
            public SubscriberSystemContext(IWorkflowRuntimeHost host, SubscriberSystemOptions options)
                : base(host, options)
            { }
        }
        #endregion

    }
    #endregion

    #region TrackingQueryHelper
    // Static helper class for querying tracking using ADO.
    internal static class TrackingQueryHelper
    {
        #region fields
        /// <summary>
        /// All state is static and shared by every caller, and the three dictionaries are keyed by
        /// the same session Guid. connections is guarded by connectionLock, readers by readerLock,
        /// and addmetas by a monitor lock on the dictionary itself, because it is touched under
        /// either lock or under none.
        /// </summary>
        private static DbConnection searchDatabase;
        private static Dictionary<Guid, DbConnection> connections;
        private static Dictionary<Guid, DbDataReader> readers;
        /// <summary>
        /// True means the next RetrieveNextResults for that id starts with a header row of column
        /// names. It is set on open, when a new query replaces a reader, after a complete result
        /// and by Reset, and it is cleared once a header is sent.
        /// </summary>
        private static Dictionary<Guid, bool> addmetas;
        private static ReaderWriterLockSlim connectionLock;
        private static ReaderWriterLockSlim readerLock;
        /// <summary>
        /// Counts only sessions opened with isADOQuery true; designer sessions do not count against
        /// MaxADOConnections.
        /// </summary>
        private static int ADOQueryCount = 0; // Counting the number of currently active ADO queries
        #endregion

        #region constructors
        /// <summary>
        /// Chooses the Oracle or the other database configuration name by
        /// CommandBuilder.UsingOracleDb. An exception here surfaces as TypeInitializationException
        /// and leaves the type unusable for the rest of the process.
        /// </summary>
        static TrackingQueryHelper()
        {
            connectionLock = new ReaderWriterLockSlim();
            readerLock = new ReaderWriterLockSlim();

            // Reset the Query Counter
            ADOQueryCount = 0;

            Microsoft.Practices.EnterpriseLibrary.Data.Database queryDatabase;
            if (CommandBuilder.UsingOracleDb)
            {
                queryDatabase = DatabaseFactory.CreateDatabase(SR.WorkflowDatabaseOracle);
            }
            else
            {
                queryDatabase = DatabaseFactory.CreateDatabase(SR.WorkflowDatabase);
            }

            searchDatabase = queryDatabase.CreateConnection();
            connections = new Dictionary<Guid, DbConnection>();
            readers = new Dictionary<Guid, DbDataReader>();
            addmetas = new Dictionary<Guid, bool>();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Opens a designer session, which is exempt from the concurrency limit.
        /// </summary>
        public static void OpenConnection(Guid id)
        {
            OpenConnection(id, false);
        }

        // Adding a isADOQuery Flag To the OpenConnection Method
        public static void OpenConnection(Guid id, bool isADOQuery)
        {
            OptionsSystem optionsSystem = ServerApplication.GetOptions();

            // Every session, designer or ADO, is refused unless anonymous database queries are
            // enabled.
            bool allowAnonymous = (bool)optionsSystem.GetServerOption(WorkflowServerOptionType.AllowAnonymousDatabaseQueries);
            if (!allowAnonymous)
            {
                throw WER.NewException(WFErr.ADODisabled);
            }
            // To reduce Amount of Concurrent Queries
            int ADOPerServerLimit = (int)optionsSystem.GetServerOption(WorkflowServerOptionType.MaxADOConnections);

            // If No Limit is Set or if ADOQueryCount not Exhausted For ADOQuery
            // This Not apply For Designer Query
            if (!isADOQuery || ADOPerServerLimit == -1 || ADOQueryCount < ADOPerServerLimit)
            {
                // Reached for a designer session, when the limit is -1, or when fewer ADO sessions
                // than the limit are open. Example: with a limit of 3 and three open ADO sessions,
                // a fourth ADO request throws MaxADOConnections, while a designer request still
                // gets here.
                string user = (string)optionsSystem.GetServerOption(WorkflowServerOptionType.ADOReportingUser);
                // Decrypts the stored reporting password; if the user or the decrypted password is
                // empty, the open stops with ADONotConfigured.
                string password = new SecureString((string)optionsSystem.GetServerOption(WorkflowServerOptionType.ADOReportingPassword), true, "<encryption-key>").Decrypt();

                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                {
                    throw WER.NewException(WFErr.ADONotConfigured);
                }

                // The connection comes from DbHelper and is opened before any lock is taken, so a
                // failing open leaves the dictionaries and the counter untouched.
                DbConnection connection = new DbHelper().CreateSqlConnection();
                connection.Open();

                /* Increment the ADO Count*/
                connectionLock.EnterWriteLock();
                // Add throws if the id already has a connection, so a Guid must be closed with
                // CloseQuery before it is reused.
                connections.Add(id, connection);
                // A new session starts with the header-row flag set.
                lock (addmetas) { addmetas.Add(id, true); }
                // Check if the request is for ADO Query. 
                if (isADOQuery) { ADOQueryCount++; }

                connectionLock.ExitWriteLock();
            }
            else
            {
                // Throw An error if the user has exceeded the concurrent ADO Query
                throw WER.NewException(WFErr.MaxADOConnections);
            }
        }

        /// <summary>
        /// Requires a session opened by OpenConnection for instanceId and throws
        /// ADOConnectionNotFound otherwise. Named parameters are added first, so the positional
        /// naming below can skip their names.
        /// </summary>
        public static void ExecuteConvertedQuery(Guid instanceId, string queryString, Parameter[] parameters)
        {
            connectionLock.EnterReadLock();
            DbConnection connection;
            bool success = connections.TryGetValue(instanceId, out connection);
            connectionLock.ExitReadLock();

            if (!success)
            {
                throw WER.NewException(WFErr.ADOConnectionNotFound);
            }

            using (DbCommand command = connection.CreateCommand())
            {
                if (parameters != null)
                {
                    foreach (Parameter parameter in parameters)
                    {
                        if (parameter.Name != "?")
                        {
                            // Named parameters are added as SqlParameter on either database type,
                            // with no change to the query text.
                            command.Parameters.Add(new SqlParameter(parameter.Name, parameter.Value));
                        }
                    }
                    //parameters that without names
                    int i = 1;
                    // i is the suffix for the next generated name, and j is the search position in
                    // queryString, advanced past each substitution.
                    int j = 0;
                    string parameterFormat = string.Empty;
                    // Generated names use "p_param" with Oracle and "@param" otherwise.
                    if (CommandBuilder.UsingOracleDb)
                    {
                        parameterFormat = "p_param";
                    }
                    else
                    {
                        parameterFormat = "@param";
                    }
                    foreach (Parameter parameter in parameters)
                    {
                        if (parameter.Name == "?")
                        {
                            // Finds the first free suffix. Example: with a named "@param1" already
                            // present, the first unnamed value becomes "@param2".
                            string parameterName = parameterFormat + i.ToString();
                            while (command.Parameters.Contains(parameterName))
                            {
                                i++;
                                parameterName = parameterFormat + i.ToString();
                            }
                            CommandBuilder.AddParameterValue(command, parameterName, parameter.Value);
                            // Each unnamed value replaces the next '?' in order, wherever it
                            // appears in the text. Example: "a = ? and b = ?" with two values
                            // becomes "a = @param1 and b = @param2".
                            j = FindNextParameter(queryString, j);
                            // When there are more unnamed values than '?' marks, j reaches the
                            // end; the value is still added to the command, but nothing in the
                            // text refers to it.
                            if (j < queryString.Length)
                            {
                                queryString = queryString.Substring(0, j) + parameterName + queryString.Substring(j + 1);
                                // Moves j to the last character of the inserted name, so the next
                                // search starts inside text that holds no '?'.
                                j += parameterName.Length - 1;
                            }
                            i++;
                        }
                    }
                }

                // A write lock is needed because the readers map changes. A previous reader for
                // the same id is closed first, so each session holds at most one open reader and a
                // new query starts again with a header row.
                readerLock.EnterWriteLock();
                try
                {
                    // close out the previous query
                    DbDataReader curReader;
                    if (readers.TryGetValue(instanceId, out curReader))
                    {
                        curReader.Close();
                        readers.Remove(instanceId);
                        lock (addmetas) { addmetas[instanceId] = true; }
                    }

                    command.CommandText = queryString;
                    // The reader stays open in readers until RetrieveNextResults drains it or the
                    // next query for this id replaces it.
                    DbDataReader reader = CommandExecutor.ExecuteReader(command, false);
                    readers.Add(instanceId, reader);
                }
                finally
                {
                    readerLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Returns the index of the first '?' at or after i, or queryString.Length when there is
        /// none, which the caller treats as not found.
        /// </summary>
        private static int FindNextParameter(string queryString, int i)
        {
            for (; i < queryString.Length; ++i)
            {
                if (queryString[i] == '?')
                {
                    return i;
                }
            }
            return i;
        }

        /// <summary>
        /// Pages up to count data rows from the session's reader into a list of ArrayList rows. If
        /// no reader is registered, only QueryErrorOrNotFound is set; this also happens after an
        /// earlier call returned CompleteResult and removed the reader.
        /// </summary>
        public static TrackingQueryResults RetrieveNextResults(Guid queryId, int count) 	// count is the number of rows to retrieve
        {
            TrackingQueryResults results = new TrackingQueryResults(queryId);

            int j = 0;
            Type type;
            int rowStart = 0;
            readerLock.EnterReadLock();

            DbDataReader reader;
            if (!readers.TryGetValue(queryId, out reader))
            {
                readerLock.ExitReadLock();
                results.Flags |= TrackingQueryFlags.QueryErrorOrNotFound;
                return results;
            }

            bool addMeta;
            lock (addmetas) { addMeta = addmetas[queryId]; }
            // The header row takes slot 0 and count grows by one, so the caller still gets count
            // data rows. Example: count 10 with a header gives 11, with data in slots 1 through
            // 10.
            if (addMeta)
            {
                results.Data.Add(new ArrayList());
                int fieldCount = reader.FieldCount;
                for (int i = 0; i < fieldCount; ++i)
                {
                    results.Data[0].Add(reader.GetName(i));
                }
                results.Flags |= TrackingQueryFlags.HasMetaTag;
                ++count; // if meta tag was added, then payload was 1 row shorter
                rowStart = 1;
                // Cleared so later pages from the same reader carry no header.
                lock (addmetas) { addmetas[queryId] = false; }
            }

            readerLock.ExitReadLock();

            bool foundData = false;
            // rowStart also serves as the index into results.Data, which stays aligned because a
            // new row list is added for every row read.
            for (; rowStart < count; ++rowStart)
            {
                if (!reader.Read())
                {
                    break;
                }
                foundData = true;
                j = reader.FieldCount;
                results.Data.Add(new ArrayList());
                for (int i = 0; i < j; ++i)
                {
                    // Each column is converted by its field type through the matching
                    // CommandReader helper; DBNull becomes null, and unlisted types go through
                    // GetReaderValue.
                    type = reader.GetFieldType(i);
                    if (reader.IsDBNull(i))
                    {
                        results.Data[rowStart].Add(null);
                    }
                    else if (type.Equals(typeof(bool)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderBoolean(reader, i));
                    }
                    else if (type.Equals(typeof(string)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderString(reader, i));
                    }
                    else if (type.Equals(typeof(System.DateTime)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderDateTime(reader, i));
                    }
                    else if (type.Equals(typeof(System.Guid)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderGuid(reader, i));
                    }
                    else if (type.Equals(typeof(short)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderInt16(reader, i));
                    }
                    else if (type.Equals(typeof(int)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderInt32(reader, i));
                    }
                    else if (type.Equals(typeof(long)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderInt64(reader, i));
                    }
                    else if (type.Equals(typeof(byte)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderByte(reader, i));
                    }
                    else if (type.Equals(typeof(char)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderChar(reader, i));
                    }
                    else if (type.Equals(typeof(decimal)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderDecimal(reader, i));
                    }
                    else if (type.Equals(typeof(double)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderDouble(reader, i));
                    }
                    else if (type.Equals(typeof(float)))
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderFloat(reader, i));
                    }
                    else
                    {
                        results.Data[rowStart].Add(CommandReader.GetReaderValue(reader, i));
                    }
                }
            }

            // EndOfResults means this call read no row; it can appear together with HasMetaTag
            // when a header was just added.
            if (!foundData)
            {
                results.Flags |= TrackingQueryFlags.EndOfResults;
            }

            // Fewer entries than requested means the reader ran dry. Example: count 10 with a
            // header becomes 11, and with 4 rows left the result has 5 entries, so CompleteResult
            // is set; with exactly 10 rows left this call returns 11 entries without it, and the
            // next call returns EndOfResults and CompleteResult.
            if (results.Data.Count < count)
            {
                results.Flags |= TrackingQueryFlags.CompleteResult;

                if (reader != null)
                {
                    // The drained reader is closed and dropped, and the header flag is set again
                    // for any later query on the same session.
                    reader.Close();
                    readerLock.EnterWriteLock();
                    readers.Remove(queryId);
                    readerLock.ExitWriteLock();
                }

                lock (addmetas) { addmetas[queryId] = true; }

                return results;
            }

            return results;
        }

        /// <summary>
        /// Releases a session: lowers the ADO counter when isADOQuery is true, never below zero,
        /// then closes and removes the connection and drops the header flag. An unknown id is not
        /// an error. The counter matches OpenConnection only when the same isADOQuery value is
        /// passed to both.
        /// </summary>
        public static void CloseQuery(Guid instanceID, bool isADOQuery)
        {
            // Decrement Query Counter if it's an ADO Query
            if (isADOQuery == true && ADOQueryCount > 0) { ADOQueryCount--; }

            connectionLock.EnterWriteLock();
            DbConnection connection;
            if (connections.TryGetValue(instanceID, out connection))
            {
                connection.Close();
                connections.Remove(instanceID);
            }
            lock (addmetas) { addmetas.Remove(instanceID); }
            connectionLock.ExitWriteLock();
        }

        /// <summary>
        /// Makes the next RetrieveNextResults for this id start with a header row again, and
        /// creates the flag entry if none exists.
        /// </summary>
        public static void Reset(Guid id)
        {
            lock (addmetas) { addmetas[id] = true; }
        }

        #endregion
    }
    #endregion

    #region Version902Registrator
    /// <summary>
    /// Registers new configuration saying that we have been configured for Workflow 9.0.2
    /// </summary>
    internal class Version902Registrator
    {
        /// <summary>
        /// Opens the configuration file that belongs to the executing assembly and runs both edits.
        /// The registration level is written and true returned only when each edit reports success;
        /// any other outcome, including an exception while opening the file, returns false.
        /// </summary>
        public bool Execute()
        {
            try
            {
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);

                //Register Executors
                bool registeredExecutors = false;
                bool registeredMsmqQuotaFix = false;

                registeredExecutors = RegisterExecutors(configuration);
                // Both calls run even when the first one fails, because each result is stored
                // before the two are combined.
                registeredMsmqQuotaFix = RegisterFixForSCR99530(configuration);

                if (registeredExecutors && registeredMsmqQuotaFix)
                {
                    Register(configuration);
                    return registeredExecutors && registeredMsmqQuotaFix;
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
            return false;
        }

        /// <summary>
        /// Looks for the netMsmqBinding binding named "queueBinding". When it exists, the method
        /// raises its maximum message size and its string-content and array reader quotas to
        /// 1,024,000,000, saves the file and refreshes the section so this process reads the new
        /// values. A missing binding or a logged exception returns false, which makes Execute
        /// return false.
        /// </summary>
        private bool RegisterFixForSCR99530(System.Configuration.Configuration config)
        {
            string errorLocation = "R0";
            string errorData = null;
            try
            {
                System.ServiceModel.Configuration.BindingsSection bindingsSection = System.ServiceModel.Configuration.BindingsSection.GetSection(config);
                System.ServiceModel.Configuration.NetMsmqBindingElement queueBinding = bindingsSection.NetMsmqBinding.Bindings["queueBinding"];
                if (queueBinding != null)
                {
                    queueBinding.MaxReceivedMessageSize = 1024000000L;
                    queueBinding.ReaderQuotas.MaxStringContentLength = 1024000000;
                    queueBinding.ReaderQuotas.MaxArrayLength = 1024000000;

                    config.Save();
                    ConfigurationManager.RefreshSection(bindingsSection.SectionInformation.Name);
                    WfLog.Log("Registered Workflow 9.0.2 Message Queue Quotas");

                    return true;
                }
            }
            catch (Exception ex)
            {
                Exception excpt = new Exception(string.Format("Could not register Workflow 9.0.2 fix for SCR 99530 [{0}]", errorLocation), ex);
                excpt.Data["ErrorData"] = errorData;
                WfLog.HandleException(excpt);
            }
            return false;
        }

        /// <summary>
        /// Walks the subsystem elements for enabled ones whose type starts with the
        /// TaskDatabaseSubsystem name, loads the task section named by that element's Config, and
        /// looks for the runtime named "ExternalTasks"; the first such runtime decides the result.
        /// errorLocation and errorData track the last step reached, R0 to R6, so the wrapped
        /// exception says where the method stopped.
        /// </summary>
        private bool RegisterExecutors(System.Configuration.Configuration config)
        {
            string errorLocation = "R0";
            string errorData = null;
            try
            {
                SubsystemSection subsystemSection = SubsystemSection.GetSection(config);
                if (subsystemSection != null && subsystemSection.WorkflowSubsections != null)
                {
                    errorLocation = "R1";
                    errorData = subsystemSection.SectionInformation.Name;

                    //If SubsystemSection, iterate through subsections
                    foreach (SubsystemElement subsystemElement in subsystemSection.WorkflowSubsections)
                    {
                        errorLocation = "R2";
                        errorData = subsystemElement.Name;
                        //if TaskDatabaseSubsystem
                        if (!string.IsNullOrEmpty(subsystemElement.Name) && subsystemElement.Enabled && subsystemElement.Type.StartsWith("Obnevio.Workflow.Runtime.TaskDatabaseSubsystem"))
                        {
                            string secondaryConfig = subsystemElement.Config;
                            errorData = secondaryConfig;
                            //TaskDatabaseSubsystem Section
                            errorLocation = "R3";
                            TaskSubsystemSection taskSubsystemSection = TaskSubsystemSection.GetSectionByName(config, secondaryConfig);
                            // With RestartOnExternalChanges off, a change to this section made
                            // outside the process does not call for an application restart.
                            taskSubsystemSection.SectionInformation.RestartOnExternalChanges = false;

                            //subsections
                            foreach (TaskRuntimeElement taskRuntimeElem in taskSubsystemSection.Runtimes)
                            {
                                errorLocation = "R4";
                                errorData = taskRuntimeElem.Name;
                                //if ExternalTasks runtime, exit the loops
                                if (taskRuntimeElem.Name == "ExternalTasks")
                                {
                                    errorLocation = "R5";
                                    bool hasWebExecutor = false;
                                    bool hadScheduleOcrExecutor = false;
                                    // Executors are recognized by type-name prefix, so any
                                    // assembly version of the same class counts as present.
                                    foreach (TaskExecutorElement executor in taskRuntimeElem.Executors)
                                    {
                                        if (executor.Type.StartsWith("Obnevio.Workflow.Activities.Web.Runtime.WebTaskExecutor"))
                                        {
                                            hasWebExecutor = true;
                                        }
                                        else if (executor.Type.StartsWith("Obnevio.Workflow.Activities.ScheduleOcr.Runtime.ScheduleOcrTaskExecutor"))
                                        {
                                            hadScheduleOcrExecutor = true;
                                        }
                                    }

                                    //If both are there, nothing to add
                                    if (hasWebExecutor && hadScheduleOcrExecutor)
                                    {
                                        // With both executors present, nothing is saved and
                                        // Add831Elements is left as it was, yet the result is
                                        // still success.
                                        return true;
                                    }

                                    //Add the WebTaskExecutor or ScheduleOcrTaskExecutor
                                    if (!hasWebExecutor) //Add the WebTaskExecutor
                                    {
                                        TaskExecutorElement webExecutor = new TaskExecutorElement();
                                        webExecutor.Name = "Web";
                                        webExecutor.Enabled = true;
                                        webExecutor.TaskType = "Web";
                                        // Up to 4 instances with "CPU" as the scale setting; the
                                        // second executor gets the same values.
                                        webExecutor.MaxInstances = 4;
                                        webExecutor.MaxInstancesScale = "CPU";
                                        webExecutor.Type = "Obnevio.Workflow.Activities.Web.Runtime.WebTaskExecutor, Obnevio.Workflow.Activities.83, Version=8.3.0.0, Culture=neutral, PublicKeyToken=d8428ff9263e6cda";
                                        taskRuntimeElem.Executors.Add(webExecutor);
                                    }

                                    if (!hadScheduleOcrExecutor) //Add the ScheduleOcrTaskExecutor
                                    {
                                        TaskExecutorElement scheduleOcrExecutor = new TaskExecutorElement();
                                        scheduleOcrExecutor.Name = "ScheduleOcr";
                                        scheduleOcrExecutor.Enabled = true;
                                        scheduleOcrExecutor.TaskType = "ScheduleOcr";
                                        scheduleOcrExecutor.MaxInstances = 4;
                                        scheduleOcrExecutor.MaxInstancesScale = "CPU";
                                        scheduleOcrExecutor.Type = "Obnevio.Workflow.Activities.ScheduleOcr.Runtime.ScheduleOcrTaskExecutor, Obnevio.Workflow.Activities.83.External, Version=8.3.0.0, Culture=neutral, PublicKeyToken=d8428ff9263e6cda";
                                        taskRuntimeElem.Executors.Add(scheduleOcrExecutor);
                                    }
                                    errorLocation = "R6";
                                    // Saves only when at least one executor was added, then
                                    // refreshes the section so the running process sees the new
                                    // executors.
                                    config.Save();
                                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                                    ConfigurationManager.RefreshSection(taskSubsystemSection.SectionInformation.Name);

                                    // A static flag on TaskDatabaseSubsystem that is set only on
                                    // this path, where executors were added.
                                    TaskDatabaseSubsystem.Add831Elements = true;
                                    WfLog.Log("Registered new workflow 9.0.2 task executors.");
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Exception excpt = new Exception(string.Format("Could not register Workflow 9.0.2 task executors [{0}]", errorLocation), ex);
                excpt.Data["ErrorData"] = errorData;
                WfLog.HandleException(excpt);
            }
            // Reached when there is no enabled task-database subsystem or no ExternalTasks
            // runtime, or after a logged exception.
            return false;
        }

        /// <summary>
        /// Writes the registration level from CommonConstants.Version902 and saves. A failure here
        /// is only logged, so Execute still returns true afterwards.
        /// </summary>
        private void Register(System.Configuration.Configuration configuration)
        {
            try
            {
                // The level is written only when a section is returned.
                ServiceConfigurationSection section = ServiceConfigurationSection.GetSection(configuration, true);
                if (section != null)
                {
                    section.RegistrationLevel = CommonConstants.Version902.ToString();
                    configuration.Save();
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
        }
    }
    #endregion
}
