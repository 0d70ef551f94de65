/*
 * Keeps a cached flag saying whether any wait conditions exist, along with the time it was last
 * set, both protected by a reader-writer lock. UpdateHasWaitConditions asks the database,
 * CheckIfThereAreWaitConditions decides between the cache and the database, and
 * NotifyOfWaitCondition sets the flag when the service creates a condition. Caching is used only
 * when the DebugDatabase option is on.
 */
using Obnevio.Workflow.Runtime.Systems;
using System;
using System.Threading;
using System.Transactions;

namespace Obnevio.Workflow.Runtime
{
    public class SubscriberConditionSystem : Subsystem
    {
        DateTime lastCheckTime = DateTime.MinValue;
        ReaderWriterLockSlim waitConditionLock = new ReaderWriterLockSlim();
        bool hasWaitConditions = false;
        TimeSpan recheckTime = TimeSpan.Zero;

        /// <summary>
        /// Check the database for existing wait conditions
        /// </summary>
        /// <remarks>If transaction is successful, the value will be cached in the server instance</remarks>
        /// <returns>If there are entries in the wait condition database</returns>
        public bool UpdateHasWaitConditions()
        {
            // The time is taken before the query. A query result that is older than the last write
            // is discarded below.
            DateTime checkTime = DateTime.UtcNow;
            bool value;
            using (SubscriberConditionHelper helper = new SubscriberConditionHelper())
            {
                value = helper.HasWaitConditions();
            }

            using (new WriteLock(this.waitConditionLock))
            {
                // Example: while the query runs and returns false, NotifyOfWaitCondition stores
                // true with a later time. The stale false is then not saved, and the cached true
                // is returned.
                if (lastCheckTime < checkTime)
                {
                    hasWaitConditions = value;
                    lastCheckTime = DateTime.UtcNow;
                }
                else
                {
                    value = hasWaitConditions;
                }
            }

            return value;
        }

        public bool CheckIfThereAreWaitConditions()
        {
            bool checkDatabase = true;

            OptionsSystem options = ServerApplication.GetOptions();

            // With this option off the method returns true, so callers always go to the database.
            if ((bool)options.GetServerOption(ComponentModel.WorkflowServerOptionType.DebugDatabase))
            {
                // The recheck interval comes from the DebugRuntime option, in seconds. For
                // example, 30 means the database is queried again once 30 seconds have passed
                // since the last update.
                recheckTime = TimeSpan.FromSeconds((int)options.GetServerOption(ComponentModel.WorkflowServerOptionType.DebugRuntime));

                if ((DateTime.UtcNow - lastCheckTime) > recheckTime)
                {
                    return UpdateHasWaitConditions();
                }

                // small timer, use cached value
                if (waitConditionLock.TryEnterReadLock(1))
                {
                    checkDatabase = hasWaitConditions;
                    waitConditionLock.ExitReadLock();
                }
            }

            return checkDatabase;
        }

        public void NotifyOfWaitCondition()
        {
            using (new WriteLock(waitConditionLock))
            {
                // The time is updated together with the flag, so an older query result cannot
                // overwrite it.
                hasWaitConditions = true;
                lastCheckTime = DateTime.UtcNow;
            }
        }
    }
}
