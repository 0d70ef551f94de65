/*
 * Caches running-time statistics per workflow id in the shared server cache, loading them from the
 * database on first use. Both reading the average and recording a new duration first look the
 * entry up under a shared read lock. On a miss they retake the lock exclusively, look again, and
 * only then load and store the stats, so concurrent misses trigger a single load.
 */
using System;
using System.Runtime.Caching;
using System.Threading;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime.Caching
{
    internal class EntityStatsCacheHandler : CacheHandlerBase, IEntityStatsCacheHandler
    {
        /// <summary>
        /// Guards the check-then-populate sequence for this handler's cache keys; it does not lock
        /// the RunningTimeStats objects themselves.
        /// </summary>
        private ReaderWriterLockSlim statsCacheLock = new ReaderWriterLockSlim();

        public EntityStatsCacheHandler()
        {
            // Entries stored by this handler get a thirty-minute expiration.
            this.Expiration = TimeSpan.FromMinutes(30);
        }

        public override CacheHandlerType ItemType
        {
            get { return CacheHandlerType.Entity; }
        }

        public TimeSpan GetEntityAverage(int workflowId, BusinessProcessTransaction transaction)
        {
            var result = GetEntityAverageNullable(workflowId, transaction);
            // A null from the nullable variant is reported as TimeSpan.Zero.
            return result.HasValue ? result.GetValueOrDefault() : TimeSpan.Zero;
        }

        public TimeSpan? GetEntityAverageNullable(int workflowId, BusinessProcessTransaction transaction)
        {
            IServerCache cache = TypeKernel.Get<IServerCache>();
            string cacheKey = GenerateCacheKeyFromId(workflowId);

            using (new ReadLock(statsCacheLock))
            {
                CacheItem item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).AverageRunningTimeUnsafe;
                }
            }

            // The entry is looked up again after taking the write lock, because another thread may
            // have stored it once the read lock was released; without this, stats that already
            // hold updates would be reloaded and replaced.
            using (new WriteLock(statsCacheLock))
            {
                CacheItem item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).AverageRunningTimeUnsafe;
                }

                InitializeStats(cache, cacheKey, workflowId, transaction);
                // The freshly stored item is read back from the cache rather than taken from
                // InitializeStats' return value.
                item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).AverageRunningTimeUnsafe;
                }
            }

            return null;
        }

        public TimeSpan UpdateEntityAverage(int workflowId, TimeSpan duration, BusinessProcessTransaction transaction)
        {
            // Zero and negative ids return TimeSpan.Zero without touching the cache or the
            // database.
            if (workflowId <= 0)
            {
                return TimeSpan.Zero;
            }

            string cacheKey = GenerateCacheKeyFromId(workflowId);
            IServerCache cache = TypeKernel.Get<IServerCache>();
            using (new ReadLock(statsCacheLock))
            {
                CacheItem item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    // Read locks are shared, so several threads can reach UpdateRunningTime on the
                    // same stats object at the same time.
                    return ((RunningTimeStats)item.Value).UpdateRunningTime(duration);
                }
            }

            using (new WriteLock(statsCacheLock))
            {
                CacheItem item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).UpdateRunningTime(duration);
                }

                // Here, unlike the read path, the item returned by InitializeStats is updated
                // directly.
                item = InitializeStats(cache, cacheKey, workflowId, transaction);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).UpdateRunningTime(duration);
                }
            }

            return TimeSpan.Zero;
        }

        private CacheItem InitializeStats(IServerCache cache, string cacheKey, int workflowId
            , BusinessProcessTransaction transaction)
        {
            RunningTimeStats stats = null;
            // Without a transaction, a short-lived accessor is opened and disposed around the
            // load; with one, the transaction's accessor is used and the transaction is passed
            // along.
            if (transaction == null)
            {
                using (var accessor = TypeKernel.Get<IBusinessProcessDBAccessor>())
                {
                    stats = accessor.GetEntityStats(workflowId);
                }
            }
            else
            {
                stats = transaction.Accessor.GetEntityStats(workflowId, transaction);
            }
            var item = new CacheItem(cacheKey, stats);
            // Stores the loaded stats under the key with a policy built by CreatePolicy, then
            // hands the same item back to the caller.
            cache.SetCacheItem(item, this.CreatePolicy());
            return item;
        }
    }
}
