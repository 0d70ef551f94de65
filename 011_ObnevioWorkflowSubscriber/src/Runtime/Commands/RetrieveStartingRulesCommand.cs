/*
 * Checks whether the starting rules on the workflow server have changed since a given refresh time
 * and, only if they have, downloads them. Run first reconnects when the connection has no
 * database, then compares the server's last-modified stamp with the refresh time. If the rules are
 * newer, it fills StartingRules and sets RetrievedNewRules. The stamp itself is kept in
 * LastRulesModifiedUTC.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Subscriber;

namespace Obnevio.Workflow.Subscriber.Runtime.Commands
{
    /// <summary>
    /// This command queries the server for rule modification time
    /// </summary>
    public class RetrieveStartingRulesCommand : WorkflowManagerCommand
    {
        List<ConditionStartingRule> startingRules = new List<ConditionStartingRule>();
        DateTime ruleRefreshTime;
        bool retrievedNewRules;

        /// <summary>
        /// Constructs a RetrieveStartingRulesCommand
        /// </summary>
        /// <param name="ruleRefreshTime">
        /// The time of last rule refresh
        /// </param>
        public RetrieveStartingRulesCommand(DateTime ruleRefreshTime)
        {
            this.ruleRefreshTime = ruleRefreshTime;
        }

        /// <summary>
        /// Gets a list of conditions that contains data for starting rules
        /// </summary>
        /// <value>
        /// A <see cref="System.Collections.Generic.List"/> containing all conditions with their starting rule data.
        /// </value>
        /// <seealso cref="ConditionStartingRule">
        /// For more information.
        /// </seealso>
        public List<ConditionStartingRule> StartingRules
        {
            get { return startingRules; }
        }

        /// <summary>
        /// Gets whether new rules were retrieved by the RetrieveStartingRulesCommand
        /// </summary>
        /// <value>
        /// A <see cref="System.Boolean"/> indicating whether new starting rules were retrieved.
        /// </value>
        /// <seealso cref="ConditionStartingRule">
        /// For more information.
        /// </seealso>
        public bool RetrievedNewRules
        {
            get { return retrievedNewRules; }
        }

        /// <summary>
        /// Holds the server's last-modified time after Run; it stays at its default when the server
        /// returns no publishing stats.
        /// </summary>
        public DateTime LastRulesModifiedUTC { get; set; }

        protected internal override void Run(WorkflowConnection connection, WorkflowSubscriber subscriber)
        {
            WfLog.Trace("Retrieving last rule modified time...");

            try
            {
                // A connection without a database is reset by disconnecting and connecting again
                // before the stats are read.
                if (connection.Database == null)
                {
                    connection.Disconnect();
                    connection.Connect();
                }
            }
            catch
            {
                throw;
            }

            {
                // get the date the rules were last modified...
                PublishingStats pubStats = connection.Database.PublishingStats;

                if (pubStats != null)
                {
                    //save the date the rules were last modified...
                    this.LastRulesModifiedUTC = pubStats.RulesLastModifedUTC;

                    // The comparison is strict: with refresh time 10:00 and last modification
                    // 10:05 the rules are fetched, while equal times leave them unfetched.
                    bool rulesOutOfSync = ruleRefreshTime < LastRulesModifiedUTC;

                    WfLog.Trace("Rules last modified: {0}, Last Refresh Time: {1}, Rules Out Of Date: {2}", LastRulesModifiedUTC, ruleRefreshTime, rulesOutOfSync);
                    if (rulesOutOfSync)
                    {
                        WfLog.Trace("Retrieving new rules...");

                        // Rules are appended, so running the same instance twice would hold both
                        // result sets.
                        startingRules.AddRange(subscriber.GetSubscriberRules(null));
                        WfLog.Trace("{0} rules retrieved", startingRules.Count);                      

                        retrievedNewRules = true;
                    }
                }
            }
        }
    }
}
