using System;
using System.Collections.Generic;
using Obnevio.Connection.Lfso;
namespace Obnevio.Connection.Utilities
{
    /// <summary>
    /// LfqlQueryUtil contains utility methods that run LFQL queries.
    /// </summary>
    public static class LfqlQueryUtil
    {
        /// <summary>
        /// Runs the given single column query and yields the resulting strings one at a time. This method
        /// guarantees that the LFQueryResult will be disposed.
        /// </summary>
        /// <param name="repository">The LFDatabase in which to evaluate the guery</param>
        /// <param name="query">The query to run.</param>
        /// <returns>The single column query results.</returns>
        public static IEnumerable<string> RunSingleColumnQuery(LFDatabase repository, string query)
        {
            // The arguments are checked only when enumeration starts, because an iterator method
            // runs none of its body before the first MoveNext.
            if (repository == null)
                throw new ArgumentNullException("repository");
            if (query == null)
                throw new ArgumentNullException("query");

            // The result is disposed when enumeration finishes or the caller disposes the
            // enumerator early; a sequence that is never enumerated never runs the query.
            using (LFQueryResult queryResult = repository.RunQuery(query))
            {
                while (queryResult.MoveNext())
                    yield return queryResult.GetColumnByIndexAsString(1);
            }
        }
    }
}
