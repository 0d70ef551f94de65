/*
 * Holds deleted repository contexts for a grace period before disposing them. On every DoWork call
 * it forces two full garbage collections, records each context that the subscriber reports as
 * deleted together with the current UTC time, and disposes at most one of them, and only once 30
 * seconds have passed since its entry.
 */
using System;
using System.Runtime;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// This class cleans up deleted repository contexts
    /// </summary>
    class CleanupHandler : ISubscriberHandler
    {
        Obnevio.Collections.PriorityQueueCollection<DateTime, RepositoryContext> disposalQueue = new Obnevio.Collections.PriorityQueueCollection<DateTime,RepositoryContext>();
        #region ISubscriberHandler Members

        public void DoWork(ObnevioSubscriber82 subscriber)
        {
            // Two consecutive full collections are requested on each call.
            GC.Collect(GC.MaxGeneration);
            GC.Collect(GC.MaxGeneration);

            foreach (RepositoryContext target in subscriber.GetDeletedContexts())
            {
                // Each context is stamped with the time it was queued; that stamp is what the
                // 30-second check below measures.
                disposalQueue.Add(new Obnevio.Collections.PriorityQueueItem<DateTime,RepositoryContext>( DateTime.UtcNow, target));
            }
           
            if (disposalQueue.Count > 0)
            {
                try
                {
                    DateTime oldestItem = disposalQueue[0].Priority;

                    // Example: a context queued at 12:00:00 is left alone by calls up to 12:00:30
                    // and disposed by the first call after that. Only one context is popped per
                    // call, so a backlog drains one item at a time.
                    if (DateTime.UtcNow - oldestItem > TimeSpan.FromSeconds(30))
                    {
                        RepositoryContext disposeItem = disposalQueue.Pop();
                        ((IDisposable)disposeItem).Dispose();
                    }
                }
                catch { }
            }
        }
        #endregion
    }
}
