/*
 * Keeps one ExecutorCache per managed thread id so that SmtpClient objects built from the same
 * server options can be reused. GetCache finds or creates the calling thread's cache in a static
 * dictionary. CreateSmtpClient then looks up a CachedSmtpClient by the options' key code, and on a
 * miss it builds, configures and stores one. The static PerformMaintenance evicts clients idle for
 * over an hour, queues them for disposal on the next maintenance pass, and drops per-thread caches
 * left empty. Two levels of ReaderWriterLock guard the static dictionary and each instance's
 * client dictionary.
 */
namespace Obnevio.Workflow.Activities.Email.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Obnevio.Workflow;
    using System.Net.Mail;

    /// <summary>
    /// Provides a cache mechanism to try to reuse resource object like the connections.
    /// </summary>
    internal class ExecutorCache
    {
        /// <summary>
        /// Maps a managed thread id to that thread's cache; it is read and changed only under
        /// allCachesLock.
        /// </summary>
        private static Dictionary<int, ExecutorCache> allCaches = new Dictionary<int, ExecutorCache>();
        private static ReaderWriterLock allCachesLock = new ReaderWriterLock();
        /// <summary>
        /// Clients evicted by maintenance wait here and are disposed at the start of the following
        /// PerformMaintenance call, not when they are evicted.
        /// </summary>
        private static List<IDisposable> disposeList = new List<IDisposable>();

        /// <summary>
        /// Guards this instance's clientCache, because maintenance reads and removes entries while
        /// the owning thread looks up or adds clients.
        /// </summary>
        private ReaderWriterLock cacheLock = new ReaderWriterLock();
        private int cacheThreadId;
        /// <summary>
        /// Keyed by EmailServerOptions.GetKeyCode(), so options that produce the same key code
        /// share one client.
        /// </summary>
        private Dictionary<string, CachedSmtpClient> clientCache = new Dictionary<string, CachedSmtpClient>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutorCache"/> class.
        /// </summary>
        public ExecutorCache()
        {
            this.cacheThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Gets the cache for current managed thread.
        /// </summary>
        /// <returns>The cache for current managed thread.</returns>
        public static ExecutorCache GetCache()
        {
            // Caches are keyed by thread id, so a later thread that receives the same managed id
            // gets this same cache and its clients.
            int currentThreadId = Thread.CurrentThread.ManagedThreadId;

            allCachesLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                ExecutorCache cache = null;
                if (allCaches.TryGetValue(currentThreadId, out cache))
                {
                    return cache;
                }
                else
                {
                    // On a miss the reader lock is upgraded to a writer lock before the dictionary
                    // changes; the indexer overwrites rather than throws if the key is already
                    // present.
                    cache = new ExecutorCache();
                    allCachesLock.UpgradeToWriterLock(Timeout.Infinite);
                    allCaches[currentThreadId] = cache;
                    return cache;
                }
            }
            finally
            {
                // A reader lock is held after a hit and a writer lock after the upgrade on a miss,
                // so each kind is checked and released.
                if (allCachesLock.IsWriterLockHeld)
                {
                    allCachesLock.ReleaseWriterLock();
                }

                if (allCachesLock.IsReaderLockHeld)
                {
                    allCachesLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Creates the SMTP client.
        /// </summary>
        /// <param name="serverOptions">The server options.</param>
        /// <returns>The SMTP client for the server options.</returns>
        public SmtpClient CreateSmtpClient(EmailServerOptions serverOptions)
        {
            CachedSmtpClient client = null;
            string smtpServer = serverOptions.Host;
            int port = serverOptions.Port;
            string keyCode = serverOptions.GetKeyCode();
            // Read on every call, including cache hits, so a changed server default can still
            // reach clients that are already cached.
            int serverDefaultTimeout = (int)(ServerApplication.GetOptions().GetServerOption(Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.DefaultEmailServerTimeout));

            bool found;
            // Only the lookup runs under the reader lock; the lock is released before any client
            // is configured or created.
            this.cacheLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                found = this.clientCache.TryGetValue(keyCode, out client);
            }
            finally
            {
                this.cacheLock.ReleaseReaderLock();
            }

            if (found)
            {
                // Refreshes the idle timestamp that PerformMaintenance compares against its
                // one-hour limit.
                client.Access();

                // Only clients without their own timeout follow the server default; a client with
                // a non-negative SendTimeout keeps the value set when it was created.
                if (serverOptions.SendTimeout < 0)
                {
                    UpdateClientTimeout(client, serverDefaultTimeout);
                }

                return client;
            }

            // A port of -1 selects the host-only constructor, which leaves the port at
            // SmtpClient's default. Initialize later overwrites Host and Port only when the
            // options give a non-empty host or a positive port.
            if (port == -1)
            {
                client = new CachedSmtpClient(smtpServer);
            }
            else
            {
                client = new CachedSmtpClient(smtpServer, port);
            }
            client.Name = serverOptions.Name;

            //// This timeout property value for the SmtpClient object.
            //// If the server options timeout is negative, use the server default timeout instead if it's not negative.
            if (serverOptions.SendTimeout >= 0)
            {
                client.Timeout = serverOptions.SendTimeout;
            }
            else if (serverDefaultTimeout >= 0)
            {
                // Example: a SendTimeout of -1 and a server default of 100000 give Timeout 100000;
                // if both are negative, the SmtpClient default timeout stays.
                client.Timeout = serverDefaultTimeout;
            }

            // Initialize sets this again from the same option and also sets SSL, the delivery
            // method and credentials.
            client.UseDefaultCredentials = serverOptions.UseDefaultAuthentication;
            client.Initialize(serverOptions);

            this.cacheLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Stored with the indexer, so a client already under the same key is replaced
                // rather than rejected.
                this.clientCache[keyCode] = client;
            }
            finally
            {
                this.cacheLock.ReleaseWriterLock();
            }

            return client;
        }

        /// <summary>
        /// Performs all the maintenance required to clean up the cache system.
        /// </summary>
        internal static void PerformMaintenance()
        {
            try
            {
                // Disposes the clients queued by the previous pass; clients evicted in this pass
                // are only queued and wait for the next call.
                ProcessDisposeList();

                allCachesLock.AcquireReaderLock(Timeout.Infinite);
                List<int> threadIdToRemove = new List<int>();
                // Removals are collected first because the dictionary cannot change while it is
                // being enumerated.
                foreach (var cache in allCaches)
                {
                    // A cache with no clients is dropped without taking its own lock. Otherwise
                    // its idle clients are evicted, and the cache is dropped if that leaves it
                    // empty.
                    if (cache.Value.clientCache.Count == 0)
                    {
                        threadIdToRemove.Add(cache.Key);
                    }
                    else if (PerformMaintenance(cache.Value))
                    {
                        threadIdToRemove.Add(cache.Key);
                    }
                }

                if (threadIdToRemove.Count > 0)
                {
                    // The upgrade happens only when something is to be removed, so a pass with
                    // nothing to drop holds only the reader lock.
                    allCachesLock.UpgradeToWriterLock(Timeout.Infinite);
                    foreach (var id in threadIdToRemove)
                    {
                        allCaches.Remove(id);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors from the pass are traced rather than thrown to the caller, and the
                // finally block still releases whichever lock is held.
                WfLog.Trace(exc.ToString());
            }
            finally
            {
                if (allCachesLock.IsWriterLockHeld)
                {
                    allCachesLock.ReleaseWriterLock();
                }

                if (allCachesLock.IsReaderLockHeld)
                {
                    allCachesLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Dispose all the objects that yet to be disposed.
        /// </summary>
        private static void ProcessDisposeList()
        {
            // A failure in any Dispose call is ignored so the remaining clients are still
            // disposed; the list is then replaced with a fresh, empty one.
            if (disposeList.Count > 0)
            {
                foreach (var item in disposeList)
                {
                    try
                    {
                        item.Dispose();
                    }
                    catch
                    {
                    }
                }

                disposeList = new List<IDisposable>();
            }
        }

        internal static bool PerformMaintenance(ExecutorCache cache)
        {
            // Idle limit: a client last accessed at 10:00 UTC is evicted by any pass that runs
            // after 11:00 UTC.
            TimeSpan timeout = TimeSpan.FromHours(1);

            ReaderWriterLock threadLock = cache.cacheLock;
            threadLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                List<string> keysToRemove = new List<string>();

                foreach (var item in cache.clientCache)
                {
                    if (item.Value.LastAccessTimeUTC.Add(timeout) < DateTime.UtcNow)
                    {
                        keysToRemove.Add(item.Key);
                    }
                }

                if (keysToRemove.Count > 0)
                {
                    // Example: of three clients, two idle for over an hour are moved to
                    // disposeList and removed, and the method returns false because one client
                    // remains.
                    threadLock.UpgradeToWriterLock(Timeout.Infinite);
                    foreach (var key in keysToRemove)
                    {
                        CachedSmtpClient connection;
                        if (cache.clientCache.TryGetValue(key, out connection))
                        {
                            disposeList.Add(connection);
                        }

                        cache.clientCache.Remove(key);
                    }
                }

                //// Always clear the cache if it's expired.
                //// It means the cache becomes inactive through that time period.
                if (cache.clientCache.Count == 0)
                {
                    return true;
                }

                return false;
            }
            finally
            {
                if (threadLock.IsWriterLockHeld)
                {
                    threadLock.ReleaseWriterLock();
                }

                if (threadLock.IsReaderLockHeld)
                {
                    threadLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Updates the client timeout value with the server value if it's different.
        /// </summary>
        /// <param name="client">The client to update.</param>
        /// <param name="serverTimeoutValue">The server timeout value.</param>
        private static void UpdateClientTimeout(CachedSmtpClient client, int serverTimeoutValue)
        {
            // A negative server value means no default, so the client's timeout is left as it is.
            if (serverTimeoutValue >= 0)
            {
                if (serverTimeoutValue != client.Timeout)
                {
                    // SmtpClient's Timeout setter throws while a send is in progress; that failure
                    // is ignored and the old timeout stays in effect.
                    try
                    {
                        client.Timeout = serverTimeoutValue;
                    }
                    catch
                    {
                        //// Work around for mono bug, mono doesn't support setting timeout value after connection is made.
                    }
                }
            }
        }
    }
}
