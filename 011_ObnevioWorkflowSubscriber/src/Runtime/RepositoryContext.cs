using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Runtime.Caching;
using System.Threading;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// Contains a Notification thread, a Rule Evalation manager thread, and ther other repository specific thread related information.
    /// </summary>
    class RepositoryContext : IDisposable
    {
        private NotificationThread notificationThread;
        private EvaluationManagerThread startingRuleThreadManager;
        private EvaluationManagerThread waitConditionThreadManager;
        private EvaluationManagerThread parentConditionThreadManager;
        private MissingNotificationThread retryThread;

        /// <summary>
        /// Reference-counted wrapper stored in the activity cache, so one activity load can serve
        /// several lookups before the entry is dropped early.
        /// </summary>
        private class LFActivityCacheItem
        {
            private int referenceCount;

            /// <summary>
            /// The workflow activity data to put into the cache
            /// </summary>
            public LFActivityData Data { get; set; }

            /// <summary>
            /// The number of references to this cache item. Newly constructed cache items must have a reference count greater than 0.
            /// When the reference count reaches 0 the item will be removed from the cache by the caller.
            /// </summary>
            public int ReferenceCount => referenceCount;

            /// <summary>
            /// Decrease the reference count of this item
            /// </summary>
            /// <returns>The number of references left to this item.</returns>
            public int RemoveRef()
            {
                // Interlocked keeps the count exact when several worker threads read the same
                // cached activity at once; the result can go below zero if callers keep reading
                // after it reaches zero.
                return Interlocked.Decrement(ref referenceCount);
            }

            /// <summary>
            /// Creates a new cache item
            /// </summary>
            /// <param name="data">The activty data to cache</param>
            /// <param name="referenceCount">I expectation the number of times this activity data will be used.
            /// I.E., if there are three conditions calculated from the activity data you pass in three</param>
            public LFActivityCacheItem(LFActivityData data, int referenceCount)
            {
                this.referenceCount = referenceCount;
                Data = data;
            }
        }

        /// <summary>
        /// Sequence numbers and parent-condition keys share one cache per repository, so
        /// parent-condition keys carry a "PCE:" prefix that a plain number can never match.
        /// </summary>
        private string repositoryGuid;
        private ConnectionProfile profile;
        private LfsoVersion lfsoVersion = LfsoVersion.RepositoryAccess102;
        private MessageQueueMap messageQueueMap;
        private RegistryKey registryKey;
        private RegistryKey recoveryKey;
        private DateTime shutDownTime = DateTime.MaxValue;
        private MemoryCache activityCache;
        private CacheItemPolicy activityCacheItemPolicy;
        /// <summary>
        /// Default of 3 means a newly cached activity survives three reads through GetActivityData
        /// before being removed, unless the sliding expiration removes it first.
        /// </summary>
        private int activityCacheItemReferenceCount = 3;

        public RepositoryContext(ConnectionProfile profile, string repositoryGuid)
        {
            this.repositoryGuid = repositoryGuid;
            this.profile = profile;

            // Each monitored repository gets its own subkey named by its GUID, which holds the
            // last processed sequence number and a Recovery subkey.
            string registryPath = string.Format("Software\\Obnevio\\Workflow\\Monitored Repositories\\{0}", repositoryGuid);
            try
            {
                // With no registry host configured the local machine hive is used; otherwise the
                // same path is created on the remote machine.
                if (string.IsNullOrEmpty(ObnevioSubscriber82.Configuration.RegistryHost))
                {
                    registryKey = Registry.LocalMachine.CreateSubKey(registryPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    recoveryKey = registryKey.CreateSubKey(@"Recovery", RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                else
                {
                    RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ObnevioSubscriber82.Configuration.RegistryHost);
                    registryKey = baseKey.CreateSubKey(registryPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    recoveryKey = registryKey.CreateSubKey(@"Recovery", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // Only the remote base key is closed here; the subkeys opened from it stay
                    // open until Dispose.
                    baseKey.Close();
                }
                // The default value of the key holds the repository name, next to the server name,
                // so the GUID subkey can be identified by hand.
                registryKey.SetValue(string.Empty, profile.Repository);
                registryKey.SetValue("Server", profile.Server);
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }

            // The policy object is shared by every activity item set later, so changing its
            // expiration affects items added afterwards.
            activityCacheItemPolicy = new CacheItemPolicy();
            activityCacheItemPolicy.SlidingExpiration = TimeSpan.FromMinutes(10);
            activityCacheItemPolicy.RemovedCallback = Evicted;

            var memoryCacheOptions = new NameValueCollection();
            // We have found that when we configure this setting specifically, it can greatly reduce high cpu utilization in the subscriber
            memoryCacheOptions.Add("PhysicalMemoryLimitPercentage", "20");
            // We create a new cache per repository, the cache name must be unique for all tracked repositories
            activityCache = new MemoryCache($"{profile.Repository}_{repositoryGuid} Activity Cache", memoryCacheOptions);
        }

        /// <summary>
        /// Sets the number of times the cached activity could be requested before the cache item is removed.
        /// Under normal operation a single activity entry can have many condtions.  Setting the reference count granular enough to accurately remove the cached object after it is no 
        /// longer needed becomes impractical.  We instead estimate the number of times an associated cache item will be requested and use the cache expiration methed to keep memory 
        /// usage in check.
        /// </summary>
        /// <param name="referenceCount"></param>
        public void SetActivityCacheReferenceCount(int referenceCount)
        {
            // Negative counts are clamped to zero, and zero turns activity caching off entirely in
            // SetActivityData.
            if (referenceCount < 0)
            {
                referenceCount = 0;
            }

            activityCacheItemReferenceCount = referenceCount;
        }

        /// <summary>
        /// Determined how long an acitivty will sit in memory waiting for users to look at it's contents.
        /// Longer times take longer to clean up but also reduce the number of accesses to the server database at the expense of memory.
        /// </summary>
        /// <param name="time"></param>
        public void SetActivityCacheExpirationTime(TimeSpan time)
        {
            activityCacheItemPolicy.SlidingExpiration = time;
        }

        /// <summary>
        /// Retrieves the activity data for an activity
        /// </summary>
        /// <param name="sequenceNumber"></param>
        /// <returns></returns>
        public LFActivityData GetActivityData(long sequenceNumber)
        {
            // Invariant culture keeps the key identical to the one built in SetActivityData,
            // whatever the thread culture.
            string key = sequenceNumber.ToString(CultureInfo.InvariantCulture);
            LFActivityCacheItem item = activityCache.Get(key) as LFActivityCacheItem;
            if (item != null)
            {
                // Each read uses one reference; the read that brings the count to zero removes the
                // entry but still returns its data.
                if (item.RemoveRef() <= 0)
                {
                    // We clear any torn entries from the cache when nothing else needs them.
                    // The activity evictor should handle this, but it gets out of date if users don't return everything they take.
                    activityCache.Remove(key);
                }

                return item.Data;
            }

            // data is null need to load from database
            return null;
        }

        /// <summary>
        /// Places the retrieved activity in the cache.
        /// </summary>
        /// <param name="data"></param>
        public void SetActivityData(LFActivityData data, int expectedExtraReferences = 0)
        {
            // With a reference count of zero nothing is cached, so every GetActivityData call
            // returns null.
            if (activityCacheItemReferenceCount > 0)
            {
                // Extra references let a caller reserve reads beyond the default, for example
                // default 3 plus 2 expected gives an item that survives five reads.
                LFActivityCacheItem item = new LFActivityCacheItem(data, activityCacheItemReferenceCount + expectedExtraReferences);
                activityCache.Set(data.SequenceNumber.ToString(CultureInfo.InvariantCulture), item, activityCacheItemPolicy);
            }
        }

        public ParentConditionCacheItem GetParentConditionEvaluation(int parentEntryId, bool againstPrimary, LFActivityType kind)
        {
            // The key combines entry id, the primary flag and the activity kind, so results for
            // the same folder under another kind or flag are kept apart.
            string key = $"PCE:{parentEntryId}|{againstPrimary}|{kind}";
            return activityCache.Get(key) as ParentConditionCacheItem;
        }

        public void ClearParentConditionEvaluation(int parentEntryId, bool againstPrimary, LFActivityType kind)
        {
            string key = $"PCE:{parentEntryId}|{againstPrimary}|{kind}";
            activityCache.Remove(key);
        }

        public void SetParentConditionEvaluation(int parentEntryId, bool againstPrimary, LFActivityType kind, ParentConditionCacheItem item)
        {
            string key = $"PCE:{parentEntryId}|{againstPrimary}|{kind}";
            CacheItemPolicy policy = new CacheItemPolicy();
            // Absolute rather than sliding expiration caps how long a skip decision can last, five
            // minutes after it was made, however often it is read.
            policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(5);
            activityCache.Set(key, item, policy);
        }

        /// <summary>
        /// Called for activity items only, through the shared policy; parent-condition items use
        /// their own policy without this callback.
        /// </summary>
        void Evicted(CacheEntryRemovedArguments arguments)
        {
            if (arguments.RemovedReason == CacheEntryRemovedReason.Evicted || arguments.RemovedReason == CacheEntryRemovedReason.CacheSpecificEviction || arguments.RemovedReason == CacheEntryRemovedReason.Expired)
            {
                LFActivityCacheItem item = arguments.CacheItem.Value as LFActivityCacheItem;
                if (item != null)
                {
                    int count = item.ReferenceCount;
                }
            }
        }

        public DateTime ShutdownTime
        {
            get
            {
                return shutDownTime;
            }
            set
            {
                shutDownTime = value;
            }
        }

        public LfsoVersion LfsoVersion
        {
            get
            {
                return lfsoVersion;
            }
            set
            {
                lfsoVersion = value;
            }
        }


        public ConnectionProfile Profile
        {
            get
            {
                return profile;
            }
            set
            {
                profile = value;
            }
        }

        public NotificationThread NotificationThread
        {
            get
            {
                return notificationThread;
            }

            set
            {
                notificationThread = value;
            }
        }

        public MissingNotificationThread RetryThread
        {
            get
            {
                return retryThread;
            }

            set
            {
                retryThread = value;
            }
        }

        public EvaluationManagerThread StartingRuleThreadManager
        {
            get
            {
                return startingRuleThreadManager;
            }

            set
            {
                startingRuleThreadManager = value;
            }
        }

        public EvaluationManagerThread WaitConditionThreadManager
        {
            get
            {
                return waitConditionThreadManager;
            }

            set
            {
                waitConditionThreadManager = value;
            }
        }

        public EvaluationManagerThread ParentConditionThreadManager
        {
            get
            {
                return parentConditionThreadManager;
            }

            set
            {
                parentConditionThreadManager = value;
            }
        }

        /// <summary>
        /// Every thread must be assigned before this runs; an unset thread throws a
        /// NullReferenceException partway through, leaving the earlier ones running.
        /// </summary>
        public void StartAll()
        {
            WfLog.Log(string.Format("Starting repository threads {0}:{1}", profile.Server, profile.Repository));
            notificationThread.Start();
            retryThread.Start();
            startingRuleThreadManager.Start();
            waitConditionThreadManager.Start();
            parentConditionThreadManager.Start();
        }

        /// <summary>
        /// Identifies the registry locaiton of the entry we monitor and have claimed
        /// </summary>
        public string RepositoryGuid
        {
            get
            {
                return repositoryGuid;
            }

            set
            {
                repositoryGuid = value;
            }
        }

        /// <summary>
        /// Cleanup, and close all open resources
        /// </summary>
        void IDisposable.Dispose()
        {
            // Closing the registry keys first makes WriteRecoveryData and ReadRecoveryData skip
            // their work for any thread still running, because they check Handle.IsClosed.
            if (registryKey != null)
                registryKey.Close();

            if (recoveryKey != null)
                recoveryKey.Close();

            if (retryThread != null)
                retryThread.Dispose();

            if (notificationThread != null)
                notificationThread.Dispose();

            if (startingRuleThreadManager != null)
                startingRuleThreadManager.Dispose();

            if (waitConditionThreadManager != null)
                waitConditionThreadManager.Dispose();

            if (parentConditionThreadManager != null)
                parentConditionThreadManager.Dispose();

            if (messageQueueMap != null)
                messageQueueMap.Dispose();

            if (activityCache != null)
                activityCache.Dispose();
        }

        /// <summary>
        /// Stop executing and subscribing events
        /// </summary>
        internal void StopAll()
        {
            // The retry thread stops before the notification thread, the reverse of the order in
            // StartAll.
            WfLog.Log(string.Format("Stopping repository threads {0}:{1}", profile.Server, profile.Repository));

            retryThread.Stop();
            notificationThread.Stop();
            startingRuleThreadManager.Stop();
            waitConditionThreadManager.Stop();
            parentConditionThreadManager.Stop();
        }

        /// <summary>
        /// Stores data in a registry key so it can be recovered if the process restarts.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        internal void WriteRecoveryData(string name, string data)
        {
            // Writes are skipped silently when the key could not be opened or is already closed,
            // so recovery data is only kept on a best-effort basis.
            if (recoveryKey != null && !recoveryKey.Handle.IsClosed)
            {
                recoveryKey.SetValue(name, data);
            }
        }

        internal string ReadRecoveryData(string name)
        {
            if (recoveryKey != null && !recoveryKey.Handle.IsClosed)
            {
                // A missing value gives an empty string, never null.
                return Convert.ToString(recoveryKey.GetValue(name, string.Empty));
            }
            return string.Empty;
        }

        /// <summary>
        /// The registry is read lazily as the caller enumerates, and this method does not check
        /// whether the key is closed, unlike the read and write methods.
        /// </summary>
        internal IEnumerable<string> EnumerateRecoverData(string keyPart)
        {
            if (recoveryKey != null)
            {
                foreach (string name in recoveryKey.GetValueNames())
                {
                    // A prefix match with case ignored, so "ParentCondition" picks up every
                    // per-thread value such as ParentCondition_0 and ParentCondition_1.
                    if (name.StartsWith(keyPart, StringComparison.OrdinalIgnoreCase))
                    {
                        yield return recoveryKey.GetValue(name, string.Empty) as string;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the recovery key after it has been processed.
        /// </summary>
        /// <param name="name"></param>
        internal void ClearRecoveryData(string name)
        {
            // A value that is already gone makes DeleteValue throw; that and any other failure is
            // ignored, so clearing is best-effort.
            try
            {
                if (recoveryKey != null)
                {
                    recoveryKey.DeleteValue(name);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the last sequence number, as well as the total number of entries that were successful
        /// </summary>
        /// <param name="sequenceNumber">The new sequence number</param>
        internal void UpdateLastSequenceNumber(long sequenceNumber)
        {
            if (registryKey != null)
            {
                // Stored as an invariant-culture string so RetrieveInitialASN can parse it back
                // regardless of the machine's culture.
                registryKey.SetValue("ASN", sequenceNumber.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Initializes the NotificationThread classes _lastSeqNum variable to the last sequence of the activity for the instance noted
        /// by _registryPath
        /// </summary>
        /// <returns> 
        /// Returns the sequence number to use initially if subscriber starts up 
        /// returns -1 if a registry path is not established
        /// </returns>
        internal long RetrieveInitialASN()
        {
            // -1 is the result when there is no key, no stored value, or a value that does not
            // parse.
            long unprocessedEventSequenceNumber = -1;
            string registryPath = string.Empty;
            if (registryKey != null)
            {
                registryPath = registryKey.Name;
                string sequenceNumber = (string)registryKey.GetValue("ASN", string.Empty);
                if (!string.IsNullOrEmpty(sequenceNumber))
                {
                    // TryParse sets its out value to 0 when it fails, so the -1 default has to be
                    // restored here.
                    if (!long.TryParse(sequenceNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out unprocessedEventSequenceNumber))
                    {
                        unprocessedEventSequenceNumber = -1;
                    }
                }
            }

            WfLog.Log(string.Format("Repository {0}'s last activity sequence number is {1}. Registry Path: {2}", profile.Repository, unprocessedEventSequenceNumber, registryPath));

            return unprocessedEventSequenceNumber;
        }

        public MessageQueueMap MessageQueueMap
        {
            get
            {
                return messageQueueMap;
            }

            set
            {
                messageQueueMap = value;
            }
        }

        public bool TraceConditions { get; set; }

        public ParentConditionOptimizationLevel ParentConditionOptimizationLevel { get; set; }
    }
}
