/*
 * Keeps a per-instance cache of logged-in LFConnection objects so callers asking for the same
 * connection info share one connection, counting references and closing connections once they have
 * sat unreferenced long enough. OpenConnection may first rewrite server and repository through
 * numbered RedirectMap entries. OpenConnectionInternal then scans the instance's list for a
 * reusable item under each item's own lock, or else builds a new one with CreateConnectionEx,
 * which logs in directly or through per-profile ConnectionRedirect passwords. A timer runs
 * CheckForConnectionsToDestroy, which closes disabled, idle or shut-down items and drops empty
 * instance lists after a minute without use. Two reader-writer locks guard the cache and the
 * redirect tables, a monitor on each item guards its state, and a further monitor lets only one
 * cleanup pass run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Obnevio.Connection.Lfso;
using System.Timers;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Obnevio.Serialization;
using Obnevio.Connection.Lfso.Reflected;
using Obnevio.Workflow;

namespace Obnevio.Connection
{
    /// <summary>
    /// Simple connection manager for shared connections.
    /// </summary>
    public static class ConnectionManager
    {
        /// <summary>
        /// Maps an instance id to the items created for it. The empty-string key is the default
        /// instance and is never removed. The dictionary's structure is changed only under the
        /// cacheLock write lock, and items are appended to a list but never removed from it; closed
        /// items stay in the list marked IsDeleted.
        /// </summary>
        static Dictionary<string, List<ConnectionCacheItem>> cache;
        /// <summary>
        /// Last time each instance list was created, or looked up with updateModifyTime set.
        /// TryRemoveInstanceCache keeps a list until cacheTimeoutTime has passed since this stamp.
        /// Because it is written while only the read lock is held, writes also lock on the
        /// dictionary itself.
        /// </summary>
        static Dictionary<string, DateTime> modifiedTimes;
        /// <summary>
        /// Keyed by the connection key of each redirect's profile, compared case-insensitively.
        /// Each list is kept sorted by ascending ID, which ConnectWithRedirects relies on when it
        /// walks the list from the end.
        /// </summary>
        static Dictionary<string, List<ConnectionRedirect>> redirectMap = new Dictionary<string, List<ConnectionRedirect>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Ordered by RedirectMap.IDComparer; ProcessRedirects applies the first entry that
        /// matches. hasServerRedirects mirrors whether any entry exists, so OpenConnection can skip
        /// the copy and scan without taking redirectLock.
        /// </summary>
        static SortedList<int, RedirectMap> serverRepoRedirects = new SortedList<int, RedirectMap>(new RedirectMap.IDComparer());
        static bool hasServerRedirects = false;

        /// <summary>
        /// Cleared by ShutDown. While it is false, a cleanup pass closes every live item whatever
        /// its references, and the timer is not re-enabled afterwards.
        /// </summary>
        static bool isRunning;
        /// <summary>
        /// Its interval comes from the ConnectionPoolTimer setting. Each tick runs a full cleanup
        /// pass on a thread-pool thread.
        /// </summary>
        static System.Timers.Timer cleanupTimer;

        /// <summary>
        /// Serializes cleanup passes, so a timer tick and a ShutDown call never walk the instance
        /// lists at the same time.
        /// </summary>
        static object destroyThreadLock = new object();
        static ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        static ReaderWriterLockSlim redirectLock = new ReaderWriterLockSlim();

        /// <summary>
        /// An instance list that has become empty is removed only after at least this long without
        /// being created or looked up.
        /// </summary>
        static TimeSpan cacheTimeoutTime = TimeSpan.FromMinutes(1);

        /// <summary>
        /// When true, every new connection is made secure. When null or false, security depends
        /// only on the connection info's UseSSL.
        /// </summary>
        static bool? createWithSSL = null;

        static bool collectStackTraces = false;

        static Type typeForRA = null;

        /// <summary>
        /// Runs on the first use of the class, so the cleanup timer starts as soon as any member is
        /// touched. The default instance gets no modifiedTimes entry here; cleanup never tries to
        /// remove it, so that missing entry is never read.
        /// </summary>
        static ConnectionManager()
        {
            cache = new Dictionary<string, List<ConnectionCacheItem>>();
            modifiedTimes = new Dictionary<string, DateTime>();
            cache.Add(string.Empty, new List<ConnectionCacheItem>()); //default instance cache
            isRunning = true;
            cleanupTimer = new System.Timers.Timer(Properties.Settings.Default.ConnectionPoolTimer.TotalMilliseconds);
            cleanupTimer.Elapsed += new ElapsedEventHandler(HandleCleanupTimerElapsed);
            cleanupTimer.Start();
        }

        /// <summary>
        /// One cached connection plus its bookkeeping. The reference count starts at 1 because an
        /// item is created for the caller that asked for it. DeletionTime stays at MaxValue while
        /// the item is referenced and is stamped when the count reaches zero. IsDisabled marks an
        /// item as not reusable, so the next cleanup pass closes it. IsDeleted is final: such items
        /// are skipped everywhere.
        /// </summary>
        class ConnectionCacheItem
        {
            public ConnectionCacheItem()
            {
                IsDisabled = false;
                ItemLock = new object();
                DeletionTime = DateTime.MaxValue;
                IsDeleted = false;
                ReferenceCount = 1; //start with reference 1
            }

            public ConnectionInfo Information { get; set; }
            public LFConnection ConnectionEx { get; set; }
            public bool IsDeleted { get; set; }
            public bool IsDisabled { get; set; }
            public DateTime DeletionTime { get; set; }
            public object ItemLock { get; private set; }

            public int ReferenceCount { get; set; }

            internal string StackTrace { get; set; }

            /// <summary>
            /// Called while the caller holds ItemLock. When tracing is on, the current stack is
            /// appended to the traces already gathered. Any exception from tracing is swallowed, so
            /// diagnostics can never make an open fail.
            /// </summary>
            internal void AddReference()
            {
                ReferenceCount++;
                try
                {
                    if (ConnectionManager.CollectStackTraces)
                    {
                        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();

                        if (string.IsNullOrEmpty(this.StackTrace))
                        {
                            this.StackTrace = stackTrace.ToString();
                        }
                        else
                        {
                            this.StackTrace = string.Format("{0} {1} {2}", this.StackTrace, Environment.NewLine, stackTrace.ToString());
                        }
                    }
                }
                catch { }
            }

            /// <summary>
            /// When the count reaches exactly zero, the item's idle clock starts by stamping
            /// DeletionTime in UTC, and its traces are dropped. For example, a new item (1) that is
            /// reused once (2) and then released twice reaches 0 and gets its stamp.
            /// </summary>
            internal void RemoveReference()
            {
                ReferenceCount--;
                if (ReferenceCount == 0)
                {
                    this.DeletionTime = DateTime.UtcNow;
                    this.StackTrace = null;
                }
            }

            public override string ToString()
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Gets the type of the current RA.
        /// </summary>
        /// <value>The type of the current RA.</value>
        public static Type CurrentRAType
        {
            // The type is resolved by assembly-qualified name and cached after the first non-null
            // result. A null result is looked up again on the next call.
            get
            {
                if (typeForRA == null)
                {
                    typeForRA = TypeGetter.GetType("Obnevio.Connection.Lfso.RepositoryAccess91.LFConnectionRA, Obnevio.Workflow");
                }
                return typeForRA;
            }
        }

        /// <summary>
        /// Gets or sets the name of the default application for Lfso connections.
        /// </summary>
        /// <value>
        /// The name of the default application.
        /// </value>
        public static string DefaultApplicationName { get; set; }

        /// <summary>
        /// Sets the redirection for the specified connection profile.
        /// </summary>
        /// <param name="redirect">The redirect.</param>
        public static void SetRedirection(ConnectionRedirect redirect)
        {
            // A redirect whose Profile is null is ignored. Its key is the connection key of the
            // profile. An entry with a matching ID gets the new profile in place; otherwise the
            // redirect is added. Sorting by ID afterwards means CreateConnectionEx tries the
            // highest ID first.
            if (redirect.Profile != null)
            {
                ConnectionInfo connectionInfo = redirect.Profile.ToConnectionInfo();
                string serverKey = connectionInfo.GetConnectionKey();

                List<ConnectionRedirect> currentRedirects;
                using (WriteLock wl = new WriteLock(redirectLock))
                {
                    if (!redirectMap.TryGetValue(serverKey, out currentRedirects))
                    {
                        currentRedirects = new List<ConnectionRedirect>();
                        redirectMap[serverKey] = currentRedirects;
                    }
                    bool found = false;
                    foreach (ConnectionRedirect thisRedirect in currentRedirects)
                    {
                        if (thisRedirect.ID == redirect.ID)
                        {
                            thisRedirect.Profile = redirect.Profile;
                            found = true;
                        }
                    }

                    if (!found)
                    {
                        currentRedirects.Add(redirect);
                    }

                    currentRedirects.Sort(new RedirectComparer());
                }
            }

        }



        /// <summary>
        /// Gets the collection of current map entries.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<int, RedirectMap>> GetRedirectMaps()
        {
            IEnumerable<KeyValuePair<int, RedirectMap>> maps;
            using (ReadLock mapLock = new ReadLock(redirectLock))
            {
                // Returns a copied list, so callers can enumerate it without the lock. The
                // RedirectMap objects themselves are still the shared instances.
                maps = new List<KeyValuePair<int, RedirectMap>>(serverRepoRedirects);
            }
            return maps;
        }

        /// <summary>
        /// Sets the map entry for the specific ID.
        /// Connections already in the cache continue to use their old settings.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="map">The map.</param>
        public static void SetRedirection(int id, RedirectMap map)
        {
            using (WriteLock mapLock = new WriteLock(redirectLock))
            {
                // Setting an existing id replaces its map. The flag turns on OpenConnection's
                // redirect path.
                serverRepoRedirects[id] = map;
                hasServerRedirects = true;
            }
        }

        /// <summary>
        /// Deletes a server repo redirection defined by a specific id.
        /// </summary>
        /// <param name="id">The id.</param>
        public static void DeleteRedirection(int id)
        {
            using (WriteLock mapLock = new WriteLock(redirectLock))
            {
                serverRepoRedirects.Remove(id);
                // Recomputed so that removing the last map lets OpenConnection skip redirect
                // processing again.
                hasServerRedirects = serverRepoRedirects.Count > 0;
            }
        }

        /// <summary>
        /// Gets all redirections.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<string, List<ConnectionRedirect>>> GetAllRedirections()
        {
            IEnumerable<KeyValuePair<string, List<ConnectionRedirect>>> redirects;
            using (ReadLock rl = new ReadLock(redirectLock))
            {
                // Only the outer pairs are copied. Each value is still the live list that
                // SetRedirection and DeleteRedirection change.
                redirects = new List<KeyValuePair<string, List<ConnectionRedirect>>>(redirectMap);
            }
            return redirects;
        }

        /// <summary>
        /// Deletes the redirection.
        /// </summary>
        /// <param name="redirect">The redirect.</param>
        public static void DeleteRedirection(ConnectionRedirect redirect)
        {
            // Removes every entry with this ID under the profile's key, walking backwards so
            // RemoveAt does not skip the next entry. A list left empty stays in the map;
            // CreateConnectionEx treats an empty list as having no redirects.
            if (redirect != null && redirect.Profile != null)
            {
                ConnectionInfo connectionInfo = redirect.Profile.ToConnectionInfo();
                string serverKey = connectionInfo.GetConnectionKey();
                List<ConnectionRedirect> currentRedirects;
                using (WriteLock wl = new WriteLock(redirectLock))
                {
                    if (redirectMap.TryGetValue(serverKey, out currentRedirects))
                    {
                        for (int i = currentRedirects.Count - 1; i >= 0; i--)
                        {
                            if (currentRedirects[i].ID == redirect.ID)
                            {
                                currentRedirects.RemoveAt(i);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether we create all connections with SSL.
        /// </summary>
        /// <value><c>true</c> if [create with SSL]; otherwise, <c>false</c>.</value>
        public static bool? CreateWithSSL
        {
            get
            {
                return createWithSSL;
            }
            set
            {
                createWithSSL = value;
            }
        }

        /// <summary>The server options of the same names (set by the workflow server's option handlers; the designer asks before publishing over a newer workflow when NotifyPublishOldWorkflow is true).</summary>
        public static bool? NotifyPublishOldWorkflow { get; set; }
        public static bool RemoveSystemProfiles { get; set; }
        public static bool? RemoveProfileConnection { get; set; }

        /// <summary>
        /// Gets or sets whether a stack trace should be collected with all AddReferences and RemoveReferences of items in the connection cache.
        /// Turning this on degrades performance and memory usage.  It is useful for debugging.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [collect stack traces]; otherwise, <c>false</c>.
        /// </value>
        public static bool CollectStackTraces
        {
            get
            {
                return collectStackTraces;
            }
            set
            {
                collectStackTraces = value;
            }
        }

        /// <summary>
        /// Shuts the cleanup timer down and closes all cached connections.
        /// </summary>
        public static void ShutDown()
        {
            // isRunning is cleared before the pass, so every live item is closed regardless of its
            // reference count. The pass runs on the caller's thread and leaves the timer disabled.
            isRunning = false;
            CheckForConnectionsToDestroy();
        }

        /// <summary>
        /// Dumps the diagnostic report.
        /// </summary>
        /// <returns></returns>
        public static string DumpDiagnosticReport()
        {
            StringBuilder builder = new StringBuilder();
            // Holds the cache read lock so no instance list is added or removed during the dump.
            // Item fields are read without their item locks, so one item's values can be a mixed
            // snapshot.
            using (ReadLock cacheRead = new ReadLock(cacheLock))
            {
                foreach (KeyValuePair<string, List<ConnectionCacheItem>> pair in cache)
                {
                    builder.AppendLine(string.Format("Cache instance: {0}, Items: {1}, Capacity: {2}", pair.Key, pair.Value.Count, pair.Value.Capacity));
                    builder.AppendLine();
                    foreach (ConnectionCacheItem item in pair.Value)
                    {
                        // Stays -1 when the item has no connection or reading its Id throws.
                        int id = -1;
                        int refCount = item.ReferenceCount;
                        try
                        {
                            if (item.ConnectionEx != null)
                            {
                                id = item.ConnectionEx.Id;
                            }
                        }
                        catch { }
                        string resultString = string.Format("{0}: References: {1}; Deletion Time: {2}; Is Deleted: {3}; Is Disabled: {4}",
                            id, refCount, item.DeletionTime, item.IsDeleted, item.IsDisabled);
                        builder.AppendLine(resultString);

                        if (!string.IsNullOrEmpty(item.StackTrace))
                        {
                            builder.AppendLine(item.StackTrace);
                        }

                    }
                    builder.AppendLine("--------------");
                    builder.AppendLine();
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Closes the specified connection profile.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        public static void CloseConnection(string connectionId)
        {
            // Closes every live item of the instance, whatever its reference count. Looking the
            // list up with updateModifyTime keeps the now-empty list from being removed for
            // another cacheTimeoutTime.
            List<ConnectionCacheItem> instanceCache = null;
            if (TryGetInstanceCache(connectionId, true, out instanceCache))
            {
                for (int i = 0; i < instanceCache.Count; i++)
                {
                    ConnectionCacheItem item = instanceCache[i];
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(item.ItemLock, ref lockTaken);
                        if (!item.IsDeleted)
                        {
                            CloseCacheItem(item);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(item.ItemLock);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the specified connection profile.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        public static void CloseConnectionOnClose(string connectionId)
        {
            // Does the same as CloseConnection(string), but any exception is tagged with the
            // connection id and reported through ExceptionHandler instead of being thrown.
            try
            {
                List<ConnectionCacheItem> instanceCache = null;
                if (TryGetInstanceCache(connectionId, true, out instanceCache))
                {
                    for (int i = 0; i < instanceCache.Count; i++)
                    {
                        ConnectionCacheItem item = instanceCache[i];
                        bool lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(item.ItemLock, ref lockTaken);
                            if (!item.IsDeleted)
                            {
                                CloseCacheItem(item);
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(item.ItemLock);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Data["ConnectionId"] = connectionId;
                ExceptionHandler.DiagnosticException(ex);
            }
        }

        /// <summary>
        /// Closes the specified connection profile.
        /// </summary>
        /// <param name="connectionInformation">The profile.</param>
        public static void CloseConnection(ConnectionInfo connectionInformation)
        {
            // Only releases references: each live item whose info compares equal loses one
            // reference, and nothing is closed here. Cleanup closes an item once its count has
            // been zero for longer than the ConnectionTimeout setting.
            List<ConnectionCacheItem> instanceCache = null;
            if (TryGetInstanceCache(connectionInformation.InstanceId, true, out instanceCache))
            {
                for (int i = 0; i < instanceCache.Count; i++)
                {
                    ConnectionCacheItem item = instanceCache[i];
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(item.ItemLock, ref lockTaken);
                        if (!item.IsDeleted && item.Information.CompareTo(connectionInformation) == 0)
                        {
                            item.RemoveReference();
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(item.ItemLock);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an existing LFConnection that references the given profile, or creates a new one.
        /// </summary>
        internal static LFConnection OpenConnection(ConnectionInfo connectionInformation)
        {
            // Without an instance id, the managed thread id is written into the caller's info.
            // Connections are then shared only among calls made on the same thread.
            if (string.IsNullOrEmpty(connectionInformation.InstanceId))
            {
                connectionInformation.SetInstanceId(Thread.CurrentThread.ManagedThreadId.ToString());
            }

            if (hasServerRedirects)
            {
                // The redirect is applied to a copy, so the original server and repository stay
                // available for the fallback below.
                ConnectionInfo redirectedInfo = new ConnectionInfo();
                redirectedInfo.Assign(connectionInformation);
                int redirectId;

                if (ProcessRedirects(redirectedInfo, out redirectId))
                {
                    Exception ex = null;
                    try
                    {
                        // If the redirected open fails, the exception is tagged with both targets,
                        // the user, the API version and the redirect id, and then reported. The
                        // code then tries the original target. If that works, the connection
                        // carries an error entry naming the redirect; if that also fails, the
                        // first exception is thrown with the second message attached.
                        return OpenConnectionInternal(redirectedInfo);
                    }
                    catch (Exception e)
                    {
                        e.Data["OriginalServer"] = connectionInformation.Server;
                        e.Data["OriginalRepo"] = connectionInformation.Repository;
                        e.Data["NewServer"] = redirectedInfo.Server;
                        e.Data["NewRepo"] = redirectedInfo.Repository;
                        e.Data["User"] = connectionInformation.User;
                        e.Data["API"] = connectionInformation.Version.ToString();
                        e.Data["RedirectID"] = redirectId;
                        ex = e;
                        ExceptionHandler.DiagnosticException(e);
                    }

                    try
                    {

                        string redirectString = string.Format(Workflow.CommonWorkflowStrings.ServerRepoRedirectFormat,
                            connectionInformation.Repository,
                            connectionInformation.Server,
                            redirectedInfo.Repository,
                            redirectedInfo.Server);

                        string fullMessage = string.Format("{0} [{1}]", ex.Message, redirectString);

                        LFConnection newConnection = OpenConnectionInternal(connectionInformation);
                        newConnection.ConnectionErrors.Add(new LFConnectionError() { RedirectId = redirectId, Message = fullMessage, IsError = true });
                        return newConnection;
                    }
                    catch (Exception innerEx)
                    {
                        ex.Data["AdditionalError"] = innerEx.Message;
                        throw ex;
                    }



                }

            }

            return OpenConnectionInternal(connectionInformation);
        }

        private static LFConnection OpenConnectionInternal(ConnectionInfo connectionInformation)
        {
            // A missing list is created here. AddInstanceToCache returns the existing list if
            // another thread added one in between.
            List<ConnectionCacheItem> instanceCache = null;
            if (!TryGetInstanceCache(connectionInformation.InstanceId, true, out instanceCache))
            {
                instanceCache = AddInstanceToCache(connectionInformation.InstanceId);
            }

            for (int i = 0; i < instanceCache.Count; i++)
            {
                ConnectionCacheItem item = instanceCache[i];
                bool lockTaken = false;
                try
                {
                    // Items are checked one at a time, each under its own lock. Two callers that
                    // both miss therefore each create and add their own item.
                    System.Threading.Monitor.Enter(item.ItemLock, ref lockTaken);
                    //Check to see if the connection can be reused.  If so, reuse it and return
                    if (!item.IsDeleted
                       && !item.IsDisabled
                       && item.Information.CompareTo(connectionInformation) == 0
                       && item.ConnectionEx != null) //double check that the connectionEx wasn't nulled during destruction
                    {
                        try
                        {
                            // Termination is checked only when the caller asks for it, or always
                            // for versions at or above RepositoryAccess102 in the enum's order. A
                            // terminated connection disables the item, so cleanup closes it.
                            if (connectionInformation.CheckForTermination)
                            {
                                item.IsDisabled = item.ConnectionEx.IsTerminated;
                            }

                            if (!item.IsDeleted && item.Information.Version >= LfsoVersion.RepositoryAccess102 && item.ConnectionEx.IsTerminated)
                            {
                                item.IsDisabled = true;
                            }

                            // The connection's own Version must also equal the requested one.
                            // Reuse clears the idle stamp so cleanup will not time the item out
                            // while it is in use.
                            if (!item.IsDisabled && item.ConnectionEx.Version == connectionInformation.Version)
                            {
                                item.DeletionTime = DateTime.MaxValue;
                                item.AddReference();
                                return item.ConnectionEx;
                            }
                        }
                        catch
                        {
                            // Any failure while probing the connection disables the item. The loop
                            // goes on to the next candidate, or to creating a new item.
                            item.IsDisabled = true;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(item.ItemLock);
                    }
                }
            }

            //if we reach this point, the connection wasn't found - create one
            ConnectionCacheItem newItem = new ConnectionCacheItem();

            // Creation and login happen outside every cache lock, so a slow login blocks no other
            // caller. If it throws, no item is added.
            newItem.ConnectionEx = CreateConnectionEx(connectionInformation);

            newItem.Information = connectionInformation;
            // Added under the cacheLock write lock so concurrent adds and enumeration do not overlap.
            using (WriteLock cacheRW = new WriteLock(cacheLock))
            {
                instanceCache.Add(newItem);
            }
            return newItem.ConnectionEx;
        }

        private static bool ProcessRedirects(ConnectionInfo connectionInformation, out int id)
        {
            // The maps are copied under the read lock and applied after it is released.
            // ApplyRedirect changes the passed info. The first map that applies wins: for example,
            // if maps 1 and 5 both match in IDComparer order, only map 1 is applied and id becomes
            // 1.
            SortedList<int, RedirectMap> currentMaps = null;
            using (ReadLock rl = new ReadLock(redirectLock))
            {
                currentMaps = new SortedList<int, RedirectMap>(serverRepoRedirects, new RedirectMap.IDComparer());
            }

            if (currentMaps != null)
            {
                foreach (KeyValuePair<int, RedirectMap> pair in currentMaps)
                {
                    if (pair.Value.ApplyRedirect(connectionInformation))
                    {
                        id = pair.Key;
                        return true;
                    }
                }
            }

            id = -1;
            return false;
        }

        /// <summary>
        /// The item is marked deleted and its count zeroed before the connection is touched, so it
        /// can never be reused even if Terminate or Destroy throws. A connection that already
        /// reports itself terminated is neither terminated nor destroyed again.
        /// </summary>
        private static void CloseCacheItem(ConnectionCacheItem cacheItem)
        {
            cacheItem.IsDeleted = true;
            cacheItem.ReferenceCount = 0;
            cacheItem.StackTrace = null;
            if (cacheItem.ConnectionEx != null && !cacheItem.ConnectionEx.IsTerminated)
            {
                cacheItem.ConnectionEx.Terminate();
                cacheItem.ConnectionEx.Destroy();
            }
        }

        /// <summary>
        /// Like CloseCacheItem, except that Terminate and Destroy run even when the connection
        /// already reports itself terminated.
        /// </summary>
        private static void CloseCacheItemOnClose(ConnectionCacheItem cacheItem)
        {
            cacheItem.IsDeleted = true;
            cacheItem.ReferenceCount = 0;
            cacheItem.StackTrace = null;
            if (cacheItem.ConnectionEx != null)
            {
                cacheItem.ConnectionEx.Terminate();
                cacheItem.ConnectionEx.Destroy();
            }
        }

        private static LFConnection CreateConnectionEx(ConnectionInfo connectionInfo)
        {
            LFConnection ex = null;
            // The version picks the implementation. RepositoryAccess versions up to 100 share the
            // reflected wrapper, given the version. Versions 102 and 104 use the type from
            // CurrentRAType. Lfso80 and any value not listed fall back to LFConnection80.
            switch (connectionInfo.Version)
            {
                case LfsoVersion.Lfso90:
                    ex = new Obnevio.Connection.Lfso.LFSO90.LFConnection90();
                    break;
                case LfsoVersion.Lfso83:
                    ex = new Obnevio.Connection.Lfso.LFSO83.LFConnection83();
                    break;
                case LfsoVersion.Lfso82:
                    ex = new Obnevio.Connection.Lfso.LFSO82.LFConnection82();
                    break;
                case LfsoVersion.Lfso81:
                    ex = new Obnevio.Connection.Lfso.LFSO81.LFConnection81();
                    break;
                case LfsoVersion.RepositoryAccess:
                case LfsoVersion.RepositoryAccess83:
                case LfsoVersion.RepositoryAccess90:
                case LfsoVersion.RepositoryAccess91:
                case LfsoVersion.RepositoryAccess92:
                case LfsoVersion.RepositoryAccess100:
                    ex = new LFConnectionReflectedRA(connectionInfo.Version);
                    break;
                case LfsoVersion.RepositoryAccess102:
                case LfsoVersion.RepositoryAccess104:
                    ex = (LFConnection)Activator.CreateInstance(CurrentRAType);
                    break;
                case LfsoVersion.Lfso80:
                default:
                    ex = new Obnevio.Connection.Lfso.LFSO80.LFConnection80();
                    break;
            }

            // An empty server is looked up from the repository name and written back into the
            // info. That same info object becomes the cached item's Information.
            if (string.IsNullOrEmpty(connectionInfo.Server))
            {
                connectionInfo.Server = ex.FindServerName(connectionInfo.Repository);
            }

            ex.ConnectionInformation = connectionInfo;

            // The connection's own application name is used if it has one; otherwise a fixed
            // default is used.
            string appName = ex.ApplicationName;
            if (string.IsNullOrEmpty(appName))
            {
                appName = "Obnevio Workflow";
            }

            // When there is no entry assembly, or its public key token equals the value compared
            // below, a compressed resource is deserialized, decrypted and put in front of the
            // application name. Any failure on that path leaves just the plain name.
            byte[] publicKeyToken = null;
            if (System.Reflection.Assembly.GetEntryAssembly() != null)
            {
                publicKeyToken = System.Reflection.Assembly.GetEntryAssembly().GetName().GetPublicKeyToken();
            }
            string publicKeyValue = publicKeyToken != null ? BitConverter.ToString(publicKeyToken) : string.Empty;
            if (System.Reflection.Assembly.GetEntryAssembly() == null || string.Equals(publicKeyValue, "d8428ff9263e6cda", StringComparison.OrdinalIgnoreCase) || string.Equals("D8-42-8F-F9-26-3E-6C-DA", publicKeyValue, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    SecureString cipher = new SecureString();
                    using (MemoryStream decompressed = new MemoryStream(Properties.Resources.BindingKey))
                    {
                        cipher.Cipher = Obnevio.Serialization.BinarySerialize.DeserializeCompressedMemoryStream<string>(decompressed);
                    }
                    ex.ApplicationName = cipher.Decrypt() + appName;
                }
                catch
                {
                    ex.ApplicationName = appName;
                }
            }
            else
            {
                ex.ApplicationName = appName;
            }

            // Secure if CreateWithSSL is true or the info asks for SSL. For example, CreateWithSSL
            // null with UseSSL true gives true, and CreateWithSSL false with UseSSL false gives
            // false.
            bool secure = CreateWithSSL.HasValue ? CreateWithSSL.GetValueOrDefault() : false;
            if (!secure && connectionInfo.UseSSL)
            {
                secure = true;
            }
            ex.Secure = secure;
            ex.Shared = connectionInfo.Shared;

            // The list reference is taken under the read lock, but ConnectWithRedirects walks it
            // after the lock is released.
            string profileName = connectionInfo.GetConnectionKey();
            List<ConnectionRedirect> redirects = null;
            using (ReadLock rl = new ReadLock(redirectLock))
            {
                redirectMap.TryGetValue(profileName, out redirects);
            }
            if (redirects == null || redirects.Count == 0)
            {
                ex.Login();
            }
            else
            {
                ConnectWithRedirects(connectionInfo, ex, redirects);
            }


            return ex;
        }

        /// <summary>
        /// Tries each redirect profile's password against a clone of the info, walking from the end
        /// of the ID-sorted list, so higher IDs go first. On success the connection keeps the clone
        /// as its info, while the cache item keeps the original. A bad-authentication error records
        /// an entry with the redirect id and moves on; any other error propagates.
        /// </summary>
        private static void ConnectWithRedirects(ConnectionInfo connectionInfo, LFConnection connection, List<ConnectionRedirect> redirects)
        {
            ConnectionInfo redirectConnectionInfo = (ConnectionInfo)connectionInfo.Clone();

            for (int i = redirects.Count - 1; i >= 0; i--)
            {
                ConnectionRedirect connectionRedirect = redirects[i];
                if (connectionRedirect != null && connectionRedirect.Profile != null)
                {
                    try
                    {
                        redirectConnectionInfo.SetPassword(connectionRedirect.Profile.PasswordCipher);
                        connection.ConnectionInformation = redirectConnectionInfo;

                        // For example, with redirects 2 and 7, redirect 7 is tried first. If it
                        // fails with bad authentication, an error for 7 is recorded. If 2 then
                        // succeeds, an informational entry is added because errors exist, and the
                        // method returns.
                        connection.Login();
                        if (connection.ConnectionErrors.Count > 0)
                        {
                            string tempErrMsg = WER.FormatErrorMessage(WFErr.ConnectionRedirectFailed, new object[] { connectionRedirect.Profile.ProfileName, connectionRedirect.ID });
                            LFConnectionError tempErr = new LFConnectionError() { Message = tempErrMsg, RedirectId = -1, IsError = false };
                            connection.ConnectionErrors.Add(tempErr);
                        }

                    }
                    catch (Exception lfe)
                    {
                        if (LFSOException.IsCRException(lfe, CrErrorEnum.LFCR_E_BAD_AUTH))
                        {
                            string errMsg = WER.FormatErrorMessage(WFErr.ConnectionRedirectFailed, new object[] { connectionRedirect.Profile.ProfileName, connectionRedirect.ID, lfe.Message });
                            LFConnectionError error = new LFConnectionError() { Message = errMsg, RedirectId = connectionRedirect.ID, IsError = true};
                            connection.ConnectionErrors.Add(error);
                            continue;
                        }
                        else
                        {
                            throw;
                        }
                    }

                    return;
                }
            }

            // Reached when every redirect failed authentication or none had a profile. The
            // original info, with its own password, is restored before the final login.
            connection.ConnectionInformation = connectionInfo;
            connection.Login();
            if (connection.ConnectionErrors.Count > 0)
            {
                // Give a generic indication that some redirections were tried and failed
                string tempErrMsg = WER.FormatErrorMessage(WFErr.ConnectionRedirectFailed);
                LFConnectionError tempErr = new LFConnectionError() { Message = tempErrMsg, RedirectId = -1, IsError = false };
                connection.ConnectionErrors.Add(tempErr);
            }
        }

        /// <summary>
        /// Checks the connection pool for connections that need destruction
        /// </summary>
        private static void CheckForConnectionsToDestroy()
        {
            //Lock the timer so that we process only one cleanup action at a time
            cleanupTimer.Enabled = false;
            try
            {
                // Only the keys are copied, so each instance list is looked up again later. A list
                // removed in the meantime is simply skipped.
                List<string> cachePairs;
                using (ReadLock readLock = new ReadLock(cacheLock))
                {
                    //Use a new list to avoid holding the read-lock as long as we need to clean up
                    cachePairs = new List<string>(cache.Keys);
                }

                //process each instance cache
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(destroyThreadLock, ref lockTaken);
                    for (int i = 0; i < cachePairs.Count; i++)
                    {
                        List<ConnectionCacheItem> instanceCache = null;

                        // Passes false so cleanup's own lookups do not push back the removal of an
                        // idle instance.
                        if (TryGetInstanceCache(cachePairs[i], false, out instanceCache))
                        {
                            int count = instanceCache.Count;

                            //we can remove empty instances, but we don't want to remove quickly after
                            //the last connection, and we never want to remove the default empty instance.
                            bool instanceIsEmpty = true;

                            for (int j = 0; j < count; j++)
                            {
                                ConnectionCacheItem item = instanceCache[j];

                                if (!item.IsDeleted)
                                {
                                    bool itemLockTaken = false;
                                    try
                                    {
                                        System.Threading.Monitor.Enter(item.ItemLock, ref itemLockTaken);

                                        // A referenced item has DeletionTime MaxValue, so the
                                        // difference is negative and never times out. For example,
                                        // with a five-minute ConnectionTimeout, an item whose
                                        // count reached zero at minute 0 is closed by the first
                                        // pass after minute 5. Shutdown closes everything.
                                        if (item.IsDisabled || ((DateTime.UtcNow - item.DeletionTime) > Properties.Settings.Default.ConnectionTimeout) || !isRunning)
                                        {
                                            try
                                            {
                                                CloseCacheItem(item);
                                            }
                                            catch (Exception e)
                                            {
                                                int id = item.ConnectionEx != null ? item.ConnectionEx.Id : -1;
                                                ExceptionHandler.DiagnosticException(Obnevio.Workflow.WER.NewException(WFErr.CloseConnectionError, e, id));
                                            }
                                            // Set even when closing threw, so the failed item is
                                            // not retried and no longer keeps its instance counted
                                            // as in use.
                                            item.IsDeleted = true;
                                        }
                                    }
                                    finally
                                    {
                                        if (itemLockTaken)
                                        {
                                            System.Threading.Monitor.Exit(item.ItemLock);
                                        }
                                    }
                                }

                                // An instance counts as empty only when every item, including any
                                // just closed, is deleted; a list with no items is also empty.
                                if (!item.IsDeleted)
                                {
                                    instanceIsEmpty = false;
                                }
                            }

                            //remove empty instance caches if timeout has passed
                            if (instanceIsEmpty && cachePairs[i] != string.Empty) //never remove the default instance cache
                            {
                                // Removal still depends on the instance's modified time, so a list
                                // used within the last cacheTimeoutTime survives this pass.
                                TryRemoveInstanceCache(cachePairs[i]);
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(destroyThreadLock);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DiagnosticException(ex);
            }
            finally
            {
                // After ShutDown has cleared isRunning the timer stays off, so no further passes
                // run.
                cleanupTimer.Enabled = isRunning;
            }
        }

        /// <summary>
        /// Gets the instance cache and returns true if it was found.  Optionally, updates the cache's timestamp.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="updateModifyTime">if set to <c>true</c> [update modify time].</param>
        /// <param name="instanceCache">The instance cache.</param>
        /// <returns></returns>
        private static bool TryGetInstanceCache(string cacheKey, bool updateModifyTime, out List<ConnectionCacheItem> instanceCache)
        {
            // Returns false when the key is missing. Callers that pass updateModifyTime stamp the
            // instance as used, which defers its removal.
            instanceCache = null;
            try
            {
                using (ReadLock cacheRW = new ReadLock(cacheLock))
                {
                    if (!cache.TryGetValue(cacheKey, out instanceCache))
                    {
                        return false;
                    }

                    if (updateModifyTime)
                    {
                        // The modified time is written to a shared dictionary while holding only a
                        // read lock, so writers among readers are serialized on the dictionary.
                        lock (modifiedTimes)
                        {
                            modifiedTimes[cacheKey] = DateTime.UtcNow;
                        }
                    }

                    return instanceCache != null;
                }
            }
            catch (KeyNotFoundException) //This shouldn't happen but rather that than a blocking lock.
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to remove the instance cache, if timeout has expired.
        /// </summary>
        /// <param name="cacheId">The cache id.</param>
        /// <returns></returns>
        private static bool TryRemoveInstanceCache(string cacheId)
        {
            // Runs under the write lock, so no lookup or add can happen during the check and
            // removal. For example, a list last touched 30 seconds ago is kept, while one
            // untouched for 61 seconds is removed. A key with no modified time ends in the
            // KeyNotFoundException branch and returns false.
            try
            {
                using (WriteLock cacheRW = new WriteLock(cacheLock))
                {
                    if ((DateTime.UtcNow - modifiedTimes[cacheId]) < cacheTimeoutTime)
                    {
                        return false;
                    }

                    modifiedTimes.Remove(cacheId);

                    return cache.Remove(cacheId);
                }
            }
            catch (KeyNotFoundException) //We shouldn't be removing the same instance more than one thread, but rather catch that issue than have a blocking lock.
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a new empty instance to the cache, and returns it.
        /// </summary>
        /// <param name="cacheId">The cache id.</param>
        /// <returns></returns>
        private static List<ConnectionCacheItem> AddInstanceToCache(string cacheId)
        {
            // Checks again under the write lock, because another thread may have added the
            // instance after the caller's read-lock miss. In that case the existing list is
            // returned rather than replaced. Either way the instance is stamped as just used.
            List<ConnectionCacheItem> instanceCache;
            using (WriteLock cacheRW = new WriteLock(cacheLock))
            {
                if (!cache.TryGetValue(cacheId, out instanceCache))
                {
                    instanceCache = new List<ConnectionCacheItem>();
                    cache[cacheId] = instanceCache;
                }
                modifiedTimes[cacheId] = DateTime.UtcNow;
            }

            return instanceCache;
        }

        /// <summary>
        /// Orders redirects by ascending ID. List.Sort is not stable, so entries with equal IDs
        /// have no fixed relative order.
        /// </summary>
        private class RedirectComparer : IComparer<ConnectionRedirect>
        {

            #region IComparer<ConnectionRedirect> Members

            public int Compare(ConnectionRedirect x, ConnectionRedirect y)
            {
                return x.ID.CompareTo(y.ID);
            }

            #endregion
        }

        /// <summary>
        /// Runs on a thread-pool thread. The cleanup pass disables the timer while it works, so
        /// ticks do not pile up behind a slow pass.
        /// </summary>
        private static void HandleCleanupTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CheckForConnectionsToDestroy();
        }
    }
}
