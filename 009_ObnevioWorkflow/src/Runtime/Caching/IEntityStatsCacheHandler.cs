/*
 * Cache handler contract for per-workflow average running times, read as a plain or nullable
 * TimeSpan and updated with a new duration, each call taking a business process transaction.
 */
namespace Obnevio.Workflow.Runtime.Caching
{
    using System;

    using Obnevio.Workflow.Database;
    using Obnevio.Workflow.Runtime;

    public interface IEntityStatsCacheHandler : ICacheHandler
    {
        TimeSpan GetEntityAverage(int workflowId, BusinessProcessTransaction transaction);

        TimeSpan? GetEntityAverageNullable(int workflowId, BusinessProcessTransaction transaction);

        TimeSpan UpdateEntityAverage(int workflowId, TimeSpan duration, BusinessProcessTransaction transaction);
    }
}
