/*
 * Runs a loop that regularly gathers the statistics of every registered SubscriberUsageTracker and
 * publishes them. Each pass takes a snapshot of the trackers. It keys notification stats by
 * repository and groups evaluator stats into per-repository lists. It copies MSMQ queue counter
 * values into each notification stat, then passes the whole SubscriberStatData to
 * UpdateUsageStatsCommand. Passes repeat at the configured usage update interval until a stop is
 * requested. An exception in a pass is logged, and the loop goes on.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.Subscriber.Runtime.Commands;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    //	This thread will update statistics it has gathered on each repository
    //	that the server is subscribing against
    internal sealed class UsageThread : ThreadBase
    {
        public UsageThread()
            : base()
        {
            // StartTime is set once here and kept in the shared stats object for every later pass.
            stats.StartTime = DateTime.UtcNow;
            this.Name = "Stats thread";
            this.IsBackground = true;
        }

        protected override void Run(Object state)
        {
            while (!StopRequested)
            {
                if (!this.StopRequested)
                {
                    try
                    {
                        Dictionary<string, NotificationStatData> notificationStats = new Dictionary<string, NotificationStatData>();
                        Dictionary<string, List<SubscriberEvaluatorStatData>> evaluatorStats = new Dictionary<string, List<SubscriberEvaluatorStatData>>();

                        SubscriberStatData sc = this.stats;
                        foreach (SubscriberUsageTracker tracker in SubscriberUsageTracker.Trackers)
                        {
                            String repo = tracker.Repository;
                            // Trackers without a repository are left out, including evaluator
                            // trackers whose repository was never set.
                            if (String.IsNullOrEmpty(repo))
                            {
                                continue;
                            }

                            if (tracker.Notifications != null)
                            {
                                // Keyed by repository, so when two notification trackers share a
                                // repository, the later one in the snapshot wins.
                                notificationStats[tracker.Repository] = tracker.Notifications;
                                this.SetQueueCounters(tracker);
                            }
                            else if (tracker.Evaluators != null)
                            {
                                List<SubscriberEvaluatorStatData> evaluators;
                                if (!evaluatorStats.TryGetValue(repo, out evaluators))
                                {
                                    evaluators = new List<SubscriberEvaluatorStatData>();
                                    evaluatorStats[repo] = evaluators;
                                }
                                evaluators.Add(tracker.Evaluators);
                            }
                        }

                        // Update repository statistics
                        sc.UpdateTime = DateTime.UtcNow;
						// New dictionaries are assigned on each pass, replacing the previous
						// pass's data rather than merging into it.
						sc.NotificationStats = notificationStats;
                        sc.EvaluatorStats = evaluatorStats;

                        UpdateUsageStatsCommand command = new UpdateUsageStatsCommand(sc);
                        command.Execute();
                    }
                    catch (Exception e)
                    {
                        // Display all exception information.
                        Obnevio.ExceptionHandler.DiagnosticException(e);
                    }
                    // Waits the configured interval between passes, including after a failed one.
                    WaitForStopEvent(ObnevioSubscriber82.Configuration.UsageUpdateTimespan, false);
                }
            }
        }

        private void SetQueueCounters(SubscriberUsageTracker tracker)
        {
            NotificationStatData notificationStats = tracker.Notifications;
            if (notificationStats != null)
            {
                foreach (var item in tracker.GetCounterValues())
                {
                    // Float counter values become decimals; existing keys are overwritten, so each
                    // pass refreshes the same entries.
                    notificationStats.PerformanceCounters[item.Key] = Convert.ToDecimal(item.Value);
                }
            }
        }

        /// <summary>
        /// Reused across passes; each pass replaces only the update time and the two dictionaries.
        /// </summary>
        private SubscriberStatData stats = new SubscriberStatData();
    }
}
