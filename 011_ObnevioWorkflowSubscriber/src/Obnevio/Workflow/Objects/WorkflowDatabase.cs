using System;
using System.Collections.Generic;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// The workflow database of a server as a client reads it over a connection.
    /// </summary>
    public class WorkflowDatabase
    {
        internal WorkflowDatabase(WorkflowConnection connection)
        {
            Connection = connection;
        }

        public WorkflowConnection Connection { get; private set; }

        /// <summary>When the published workflows' starting rules last changed.</summary>
        public PublishingStats PublishingStats
        {
            get
            {
                List<DateTime> times = Connection.TransferItems<DateTime>(new ItemData(KnownTransfer.PublishingStats));
                return times.Count == 0 ? null : new PublishingStats(times[0]);
            }
        }
    }

    public class PublishingStats
    {
        public PublishingStats(DateTime rulesLastModifiedUtc)
        {
            RulesLastModifedUTC = rulesLastModifiedUtc;
        }

        public DateTime RulesLastModifedUTC { get; private set; }
    }
}
