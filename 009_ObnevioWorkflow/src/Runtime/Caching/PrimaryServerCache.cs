using System;
using System.Runtime.Caching;

namespace Obnevio.Workflow.Runtime.Caching
{
    /// <summary>
    /// The cache the server's handlers keep their items in.
    /// </summary>
    public interface IServerCache
    {
        /// <summary>The item of the key, or null.</summary>
        CacheItem GetCacheItem(string key);

        void SetCacheItem(CacheItem item, CacheItemPolicy policy);
    }

    /// <summary>
    /// The server cache in memory.
    /// </summary>
    public class PrimaryServerCache : IServerCache, IDisposable
    {
        private readonly MemoryCache cache = new MemoryCache("Obnevio.Workflow.Server");

        public CacheItem GetCacheItem(string key)
        {
            return this.cache.GetCacheItem(key);
        }

        public void SetCacheItem(CacheItem item, CacheItemPolicy policy)
        {
            this.cache.Set(item, policy);
        }

        public void Dispose()
        {
            this.cache.Dispose();
        }
    }
}
