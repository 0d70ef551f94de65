using System;
using System.Runtime.Caching;

namespace Obnevio.Workflow.Runtime.Caching
{
    /// <summary>
    /// What a cache handler keeps in the server cache.
    /// </summary>
    public enum CacheHandlerType
    {
        Entity,
        EntityStep,
        WorkflowVersion,
        WorkflowAssembly
    }

    /// <summary>
    /// Keeps one kind of item in the server cache.
    /// </summary>
    public interface ICacheHandler
    {
        CacheHandlerType ItemType { get; }
    }

    /// <summary>
    /// Base of the cache handlers: the keys of their items and how long an unused item stays.
    /// </summary>
    public abstract class CacheHandlerBase : ICacheHandler
    {
        protected CacheHandlerBase()
        {
            this.Expiration = TimeSpan.FromMinutes(30);
        }

        /// <summary>How long an item stays after it was last used.</summary>
        public TimeSpan Expiration { get; set; }

        public abstract CacheHandlerType ItemType { get; }

        /// <summary>The key of the item of the id, unique among all handlers.</summary>
        protected string GenerateCacheKeyFromId(object id)
        {
            return this.ItemType + ":" + id;
        }

        protected CacheItemPolicy CreatePolicy()
        {
            return new CacheItemPolicy { SlidingExpiration = this.Expiration };
        }
    }
}
