/*
 * Cache handler contract for average step durations keyed by reporting id.
 */
namespace Obnevio.Workflow.Runtime.Caching
{
    using System;

    using Obnevio.Workflow.Database;
    using Obnevio.Workflow.Runtime;

    public interface IEntityStepStatsCacheHandler : ICacheHandler
    {
        /// <summary>
        /// Only here may the transaction be omitted; it then defaults to null.
        /// </summary>
        TimeSpan GetStepAverage(string reportingId, BusinessProcessTransaction transaction = null);

        TimeSpan? GetStepAverageNullable(string reportingId, BusinessProcessTransaction transaction);

        TimeSpan UpdateStepAverage(string reportingId, TimeSpan duration, BusinessProcessTransaction transaction);
    }
}
