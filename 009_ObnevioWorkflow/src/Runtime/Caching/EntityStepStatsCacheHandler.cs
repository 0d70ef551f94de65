/*
 * Caches running-time statistics per workflow step, keyed by its reporting id string, in the
 * shared server cache and loads them from the database on first use. Reading the average and
 * recording a new duration both try a shared read lock first. On a miss they retake the lock
 * exclusively, re-check the cache, and only then load and store the stats, so the database is hit
 * once per key however many threads miss together.
 */
using System;
using System.Runtime.Caching;
using System.Threading;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime.Caching
{
    internal class EntityStepStatsCacheHandler : CacheHandlerBase, IEntityStepStatsCacheHandler
    {
        /// <summary>
        /// Serializes only the populate step for this handler's keys; updates to a cached
        /// RunningTimeStats run under the shared lock.
        /// </summary>
        private ReaderWriterLockSlim statsCacheLock = new ReaderWriterLockSlim();

        public EntityStepStatsCacheHandler()
        {
            // Entries stored by this handler get a thirty-minute expiration.
            this.Expiration = TimeSpan.FromMinutes(30);
        }

        public override CacheHandlerType ItemType
        {
            get { return CacheHandlerType.EntityStep; }
        }

        public TimeSpan GetStepAverage(string reportingId, BusinessProcessTransaction transaction)
        {
            var result = GetStepAverageNullable(reportingId, transaction);
            // A null from the nullable variant becomes TimeSpan.Zero.
            return result.HasValue ? result.GetValueOrDefault() : TimeSpan.Zero;
        }

        public TimeSpan? GetStepAverageNullable(string reportingId, BusinessProcessTransaction transaction)
        {
            IServerCache cache = TypeKernel.Get<IServerCache>();
            string cacheKey = GenerateCacheKeyFromId(reportingId);

            using (new ReadLock(statsCacheLock))
            {
                CacheItem item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).AverageRunningTimeUnsafe;
                }
            }

            // The second lookup under the write lock catches an entry stored by another thread
            // between the two locks; dropping it would replace stats that already hold updates
            // with a fresh load.
            using (new WriteLock(statsCacheLock))
            {
                CacheItem item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).AverageRunningTimeUnsafe;
                }

                // The read path also uses the returned item here.
                item = InitializeStats(cache, cacheKey, reportingId, transaction);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).AverageRunningTimeUnsafe;
                }
            }

            return null;
        }

        public TimeSpan UpdateStepAverage(string reportingId, TimeSpan duration, BusinessProcessTransaction transaction = null)
        {
            // A null reporting id returns TimeSpan.Zero without a cache key or database read; an
            // empty string is not treated specially.
            if (reportingId == null)
            {
                return TimeSpan.Zero;
            }

            string cacheKey = GenerateCacheKeyFromId(reportingId);
            IServerCache cache = TypeKernel.Get<IServerCache>();
            using (new ReadLock(statsCacheLock))
            {
                CacheItem item = cache.GetCacheItem(cacheKey);
                if (item != null)
                {
                    // Several threads can reach UpdateRunningTime together here, since read locks
                    // are shared.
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

                item = InitializeStats(cache, cacheKey, reportingId, transaction);
                if (item != null)
                {
                    return ((RunningTimeStats)item.Value).UpdateRunningTime(duration);
                }
            }

            return TimeSpan.Zero;
        }

        private CacheItem InitializeStats(IServerCache cache, string cacheKey, string reportingId
            , BusinessProcessTransaction transaction)
        {
            RunningTimeStats stats = null;
            // With no transaction, a short-lived accessor is opened and disposed for the load;
            // otherwise the transaction's own accessor runs it with that transaction.
            if (transaction == null)
            {
                using (var accessor = TypeKernel.Get<IBusinessProcessDBAccessor>())
                {
                    stats = accessor.GetEntityStepStats(reportingId);
                }
            }
            else
            {
                stats = transaction.Accessor.GetEntityStepStats(reportingId, transaction);
            }
            var item = new CacheItem(cacheKey, stats);
            // Stores the loaded stats with a policy from CreatePolicy and returns the same item so
            // callers can use it without another lookup.
            cache.SetCacheItem(item, this.CreatePolicy());
            return item;
        }
    }
}
